/*
 * Request-body helpers: one reads the whole body as text, and two read multipart/form-data
 * uploads. Both multipart readers check the content type, take the boundary from the Content-Type
 * header and walk the sections with a MultipartReader. Only sections whose Content-Disposition is
 * form-data with a file name are accepted. The single-file reader buffers its one section, while
 * the enumerable reader hands out each section's live body stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;

namespace Minotor.Boundary.WebAPI.Utils
{
    public static class HttpRequestHelper
    {
        /// <summary>
        /// 64 KiB, or 65536 bytes, is used both as the multipart reader's buffer and as the
        /// in-memory threshold of FileBufferingReadStream, which spills larger bodies to a
        /// temporary file.
        /// </summary>
        private const int DefaultBufferSize = 1024 * 64;

        public static async Task<string> GetRawBodyStringAsync(
            this HttpRequest request,
            Encoding encoding = null)
        {
            // Reads from the current body position to the end, so the body is consumed afterwards.
            // UTF-8 is used when no encoding is given.
            using var reader = new StreamReader(request.Body, encoding ?? Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// Get the file name and stream for the multipart file currently being received. Does not support nesting.
        /// </summary>
        /// <param name="request">The HTTP request</param>
        /// <param name="maxBoundaryLength">The maximum boundary length since we expect no boundary is longer than this.
        /// Defaults to <see cref="int.MaxValue" />.</param>
        public static async Task<(string FileName, Stream FileStream)> GetMultipartFileStreamAsync(
            HttpRequest request,
            int maxBoundaryLength = int.MaxValue)
        {
            // Only a content type that is present and not multipart is rejected here.
            if (request.ContentType != null && !IsMultipartContentType(request.ContentType))
            {
                throw new BadHttpRequestException("Request content type is not multipart");
            }

            var boundary = GetBoundary(MediaTypeHeaderValue.Parse(request.ContentType), maxBoundaryLength);
            var reader = new MultipartReader(boundary, request.Body, DefaultBufferSize);

            var section = await reader.ReadNextSectionAsync();
            string fileName = null;
            Stream stream = null;
            // Sections whose Content-Disposition cannot be parsed are skipped and leave fileName
            // null. For example, an unparsable section followed by one file section is accepted,
            // but two file sections throw when the second is reached.
            while (section != null)
            {
                // This API is for receiving a single file only - prevent arbitrary length
                if (fileName != null)
                {
                    throw new BadHttpRequestException("Request contains multiple sections");
                }

                if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition))
                {
                    if (!HasFileContentDisposition(contentDisposition))
                    {
                        throw new BadHttpRequestException("Request does not specify content disposition");
                    }

                    // FileNameStar names the file when FileName is absent, as the check above allows.
                    fileName = contentDisposition.FileName.Value ?? contentDisposition.FileNameStar.Value;
                    // Reading the next section drains this one, so its body is buffered first.
                    stream = new FileBufferingReadStream(section.Body, DefaultBufferSize);
                    // Reads the whole section into the buffer and stops if the client aborts the
                    // request. Rewinding to position 0 lets the caller read the file from its
                    // start.
                    await stream.DrainAsync(request.HttpContext.RequestAborted);
                    stream.Position = 0;
                }

                section = await reader.ReadNextSectionAsync();
            }

            // Reached when the body had no sections, or only sections without a parsable
            // disposition.
            if (fileName == null || stream == null)
            {
                throw new BadHttpRequestException("Request contains no sections");
            }

            return (fileName, stream);
        }

        /// <summary>
        /// Streaming variant with no single-file limit. Each yielded stream is the section's live
        /// body, so the caller must read it before moving on, because the next ReadNextSectionAsync
        /// skips the rest of the current section.
        /// </summary>
        public static async IAsyncEnumerable<(string FileName, Stream FileStream)> GetMultipartFileStreams(
            HttpRequest request,
            int maxBoundaryLength = int.MaxValue)
        {
            if (request.ContentType != null && !IsMultipartContentType(request.ContentType))
            {
                throw new BadHttpRequestException("Request content type is not multipart");
            }

            var boundary = GetBoundary(MediaTypeHeaderValue.Parse(request.ContentType), maxBoundaryLength);
            var reader = new MultipartReader(boundary, request.Body, DefaultBufferSize);

            var section = await reader.ReadNextSectionAsync();
            while (section != null)
            {
                if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var contentDisposition))
                {
                    if (!HasFileContentDisposition(contentDisposition))
                    {
                        throw new BadHttpRequestException("Request does not specify content disposition");
                    }

                    yield return (contentDisposition.FileName.Value ?? contentDisposition.FileNameStar.Value, section.Body);
                }

                section = await reader.ReadNextSectionAsync();
            }
        }

        /// <summary>
        /// Retrieve boundary in this form: --------WebKitFormBoundaryFbvCU0yqA09BvZAg
        /// </summary>
        /// From https://learn.microsoft.com/en-us/aspnet/core/mvc/models/file-uploads#upload-large-files-with-streaming
        private static string GetBoundary(
            MediaTypeHeaderValue contentType,
            int lengthLimit)
        {
            // Strips surrounding quotes, so boundary="abc" gives abc.
            var boundary = HeaderUtilities.RemoveQuotes(contentType.Boundary).Value;

            if (string.IsNullOrWhiteSpace(boundary))
            {
                throw new InvalidDataException("Missing content-type boundary.");
            }

            // The callers in this code pass int.MaxValue, so in practice only a missing or blank
            // boundary is rejected.
            if (boundary.Length > lengthLimit)
            {
                throw new InvalidDataException(
                    $"Multipart boundary length limit {lengthLimit} exceeded.");
            }

            return boundary;
        }

        /// <summary>
        /// A case-insensitive substring test, so "Multipart/form-data; boundary=x" passes, and so
        /// does "multipart/mixed".
        /// </summary>
        private static bool IsMultipartContentType(string contentType)
        {
            return !string.IsNullOrEmpty(contentType)
                   && contentType.Contains(
                       "multipart/",
                       StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requires the disposition type to be exactly form-data and a non-empty filename or
        /// filename* parameter. For example, form-data; name="f" with no file name fails, and the
        /// callers then throw.
        /// </summary>
        private static bool HasFileContentDisposition(
            ContentDispositionHeaderValue contentDisposition)
        {
            return contentDisposition != null
                   && contentDisposition.DispositionType.Equals("form-data")
                   && (!string.IsNullOrEmpty(contentDisposition.FileName.Value)
                       || !string.IsNullOrEmpty(contentDisposition.FileNameStar.Value));
        }
    }
}
