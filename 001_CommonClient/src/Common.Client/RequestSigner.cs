/*
 * Signs a request with HMAC-SHA256, keyed by the configured signature key. The signed text is the
 * method, a space and the path, then any content, the configured client GUID and the current Unix
 * time in seconds. The Base64 signature and the timestamp come back together.
 */
using System;
using SupremoCS.Common;

namespace Common.Client
{
	public static class RequestSigner
	{
		internal static bool TryCreateSignature(string method, string path, out string signature, out string timestamp, string content = null)
		{
			signature = string.Empty;
			timestamp = string.Empty;
			string key = ClientConfig.SignatureKey;
			Guid clientId = ClientConfig.SignatureGuid;
			// Without a path, a client GUID or a key, no signature is made and both outputs stay
			// empty.
			if (string.IsNullOrEmpty(path) || clientId.Equals(Guid.Empty) || string.IsNullOrEmpty(key))
			{
				return false;
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(method + a.bl.뇥() + path);
			if (!string.IsNullOrEmpty(content))
			{
				builder.Append(content);
			}
			builder.Append(clientId.ToString());
			timestamp = GetUnixTime().ToString();
			builder.Append(timestamp);
			signature = ComputeHmac(builder.ToString(), key);
			return true;
		}

		private static uint GetUnixTime(DateTime? time = null)
		{
			DateTime now = DateTimeProvider.UtcNow;
			if (time.HasValue)
			{
				now = time.Value;
			}
			// Counts seconds since the Unix epoch; the uint cast drops the fraction.
			return (uint)(now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
		}

		public static string ComputeHmac(string message, string key)
		{
			byte[] data = System.Text.Encoding.UTF8.GetBytes(message);
			using System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(System.Text.Encoding.UTF8.GetBytes(key));
			byte[] hash = hmac.ComputeHash(data);
			return System.Convert.ToBase64String(hash);
		}
	}
}
