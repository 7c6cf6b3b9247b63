/*
 * Derives a revision string by serializing the config to JSON and hashing its UTF-8 bytes with
 * SHA-256; the 32-byte digest encodes as a 44-character Base64 string.
 */
using Minotor.Boundary.Serialization;
using System.Security.Cryptography;
using System.Text;
using System;

namespace Minotor.Boundary.DeviceConfig
{
	public class DeviceConfigRevisionGenerator : IDeviceConfigRevisionGenerator
	{
		private readonly IJsonSerializer _jsonSerializer;

		public DeviceConfigRevisionGenerator(IJsonSerializer jsonSerializer)
		{
			_jsonSerializer = jsonSerializer;
		}

		public string Generate(DeviceConfig deviceConfig)
		{
			var jsonString = _jsonSerializer.Serialize(deviceConfig);

			using (var sha = SHA256.Create())
			{
				var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(jsonString));
				return Convert.ToBase64String(hash);
			}
		}
	}
}
