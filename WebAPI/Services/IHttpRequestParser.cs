/*
 * Reads files from a multipart HTTP request as name and stream pairs, either a single file or an
 * async sequence of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Minotor.Boundary.WebAPI.Services
{
    public interface IHttpRequestParser
    {
        Task<(string FileName, Stream FileStream)> GetMultipartFileStreamAsync(HttpRequest request);

        IAsyncEnumerable<(string FileName, Stream FileStream)> GetMultipartFileStreams(HttpRequest request);
    }
}
