/*
 * Picks which stored admin password form goes into device config. When the password version is
 * MD5, the V1 value is used. Otherwise the V2 value is reformatted into lowercase hex salt and
 * hash. The version can come from an AutoMapper resolution context's items under
 * "PasswordVersion". It falls back to MD5 when that item is absent or not a PasswordVersion.
 */
using Minotor.Boundary.Domain;
using AutoMapper;

namespace Minotor.Boundary.DeviceConfig.Helpers
{
    public static class PasswordFieldSelector
    {
        private static readonly string NotSet = "not-set";

        public static string SelectPasswordField(ResolutionContext context, string passwordV1, string passwordV2)
        {
            var algorithm = GetHashingAlgorithm(context);
            return SelectPasswordField(algorithm, passwordV1, passwordV2);
        }

        public static string SelectPasswordField(PasswordVersion algorithm, string passwordV1, string passwordV2)
        {
            // For a non-MD5 version with a V1 password but no V2, the "not-set" marker is
            // returned; when both are blank, formatting returns an empty string instead.
            if (algorithm != PasswordVersion.MD5 && !string.IsNullOrWhiteSpace(passwordV1) && string.IsNullOrWhiteSpace(passwordV2))
            {
                return NotSet;
            }

            return algorithm == PasswordVersion.MD5
                ? passwordV1
                : PasswordV2Formatter.FormatV2Password(passwordV2);
        }

        private static PasswordVersion GetHashingAlgorithm(ResolutionContext context)
        {
            return context.TryGetItems(out var items) && items.TryGetValue("PasswordVersion", out var version) && version is PasswordVersion passwordVersion
                ? passwordVersion
                : PasswordVersion.MD5;
        }
    }

    internal static class PasswordV2Formatter
    {
        public static string FormatV2Password(string passwordV2)
        {
            if (string.IsNullOrWhiteSpace(passwordV2))
                return string.Empty;

            // Exactly five colon-separated parts are required; only the fourth (salt) and fifth
            // (hash) are used, each base64-decoded and hex-encoded, e.g. "AQI=" becomes "0102".
            string[] parts = passwordV2.Split(':');
            if (parts.Length != 5)
            {
                throw new ArgumentException("Invalid passwordV2 format. Expected 5 colon-separated parts, but got " + parts.Length + ".", nameof(passwordV2));
            }

            string saltHexString = GetHexStringFromBase64(parts[3]);
            string hashHexString = GetHexStringFromBase64(parts[4]);
            return saltHexString + ":" + hashHexString;
        }

        private static string GetHexStringFromBase64(string data)
        {
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(data);
            }
            catch (FormatException ex)
            {
                // Bad base64 is rethrown as ArgumentException, matching the wrong-part-count
                // error.
                throw new ArgumentException("Invalid base64 encoding in passwordV2.", ex);
            }
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
