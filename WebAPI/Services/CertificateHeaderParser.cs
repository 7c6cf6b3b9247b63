/*
 * Builds an X509Certificate2 from certificate header text. The value is percent-decoded first,
 * then read as PEM when the raw header starts with dashes, as a PEM armour line does, and
 * otherwise as base64-encoded certificate bytes.
 */
using System;
using System.Net.Http;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Services
{
    public static class CertificateHeaderParser
    {
        public static X509Certificate2 Parse(string headerContent)
        {
            var unescapedContent = Uri.UnescapeDataString(headerContent);
            if (headerContent.StartsWith("--"))
            {
                return X509Certificate2.CreateFromPem(unescapedContent);
            }
            return new X509Certificate2(Convert.FromBase64String(unescapedContent));
        }
    }
}
