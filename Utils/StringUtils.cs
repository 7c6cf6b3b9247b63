using System;
using System.Security.Cryptography;
using System.Text;

namespace Minotor.Boundary.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Name-based (version 3, MD5) UUID of the UTF-8 bytes: the same string always gives the
        /// same Guid.
        /// </summary>
        public static Guid ToGuid(this string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var hash = MD5.HashData(Encoding.UTF8.GetBytes(value));
            hash[6] = (byte)((hash[6] & 0x0f) | 0x30);
            hash[8] = (byte)((hash[8] & 0x3f) | 0x80);
            return new Guid(hash, bigEndian: true);
        }
    }
}
