using System;
using System.Security.Cryptography;
using System.Text;
using Serilog;

namespace Common.Client.Mac
{
	public class HashHelper : HashHelperBase
	{
		private const int MaxValueLength = 256;

		/// <summary>
		/// Initializes a new instance of the <see cref="Common.Client.Mac.HashHelper"/> class.
		/// </summary>
		public HashHelper()
		{
		}

		/// <summary>
		/// Gets a unique hash ID from the system details.
		/// http://stackoverflow.com/questions/11225501/monotouch-unique-hardware-device-id
		public string GetUniqueHash(bool includeUserName)
		{
			// Stays empty if building the source value throws.
			var value = string.Empty;
			try
			{
				value = GenerateHash(GetHashIdSourceValue(includeUserName));

				Log.Debug( "Unique Hash Value: " + value );
			}
			catch( Exception exception )
			{
				Log.Error( "Unique Hash Could not be retrieved! Falling back on standard Hash!", exception );
			}

			// truncate unique ID to max value for Hash
			if( value.Length > MaxValueLength )
			{
				return value.Substring(0, MaxValueLength );
			}
			return value;
		}

		private static string GetHashIdSourceValue(bool includeUserName)
		{
			var service = new EnvironmentService();
			var machineName = service.GetComputerName();

			// Example: "host::UUID" or "host::UUID::user". An empty UUID still yields "host::",
			// which gets hashed.
			return $"{machineName}::{service.GetProductUuid()}{(includeUserName ? $"::{service.GetUserName()}":"")}";
		}


		/// <summary>
		/// Generates a SHA256 hash of the input string.
		/// </summary>
		/// <returns>The hash.</returns>
		/// <param name="inputString">Input string.</param>
		private static string GenerateHash(string inputString)
		{
			// Null or empty input is returned unchanged rather than hashed.
			if (string.IsNullOrEmpty(inputString))
			{
				return inputString;
			}

			var hash = string.Empty;
			try
			{
				var bytes = Encoding.UTF8.GetBytes(inputString);

				using (var crypto = new SHA256CryptoServiceProvider())
				{
					var hashBytes = crypto.ComputeHash(bytes);

					// Two lowercase hex digits per byte: 32 SHA-256 bytes give 64 characters.
					foreach (var hashByte in hashBytes)
					{
						hash += $"{hashByte:x2}";
					}
				}
			}
			catch (Exception e)
			{
				Log.Error("Error while generating hash", e);
			}

			// Empty if hashing threw before the loop.
			return hash;
		}
	}
}
