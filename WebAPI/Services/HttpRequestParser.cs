/*
 * Exposes HttpRequestHelper's multipart readers through IHttpRequestParser, with int.MaxValue as
 * the boundary length limit so that no boundary is rejected for its length. The single-file method
 * buffers and allows one file section, while the enumerable method streams each file section in
 * turn.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using Minotor.Boundary.WebAPI.Utils;
using System.IO;

namespace Minotor.Boundary.WebAPI.Services
{
    public class HttpRequestParser : IHttpRequestParser
    {
        public Task<(string FileName, Stream FileStream)> GetMultipartFileStreamAsync(
            HttpRequest request) =>
            HttpRequestHelper.GetMultipartFileStreamAsync(request, int.MaxValue);

        public IAsyncEnumerable<(string FileName, Stream FileStream)> GetMultipartFileStreams(
            HttpRequest request) =>
            HttpRequestHelper.GetMultipartFileStreams(request, int.MaxValue);
    }
}
