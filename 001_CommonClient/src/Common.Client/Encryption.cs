/*
 * Provides a SHA-256 hex helper and two AES-CBC ciphers. SessionCipher encrypts under a key
 * derived from a password made once per process, and decrypts under any password it is given; both
 * directions share one salt, IV and key cache. StringCipher turns text into Base64 under a key
 * built from a fixed secret plus a caller value, and reverses it only with the same value.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Client
{
	internal static class Encryption
	{
		private static SHA256 sha256 = SHA256.Create();

		private static readonly object sha256Lock = new object();

		internal static string ComputeSha256Hex(byte[] data)
		{
			byte[] hash;
			// One SHA256 instance serves every caller, and a hash object must not be used by two
			// threads at once, so ComputeHash runs under the lock.
			lock (sha256Lock)
			{
				hash = sha256.ComputeHash(data);
			}
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// "x2" gives two lowercase hex digits per byte, so the 32-byte digest becomes 64
				// characters.
				builder.Append(hash[i].ToString(a.bl.놙뇡()));
			}
			return builder.ToString();
		}

		internal static class SessionCipher
		{
			private static readonly string sessionPassword = Providers.PasswordGenerator.Generate(64, false, true, true, false, false, false, false, false);

			private static byte[] salt = Encoding.UTF8.GetBytes(a.bl.뇋놅());

			private static byte[] iv = Encoding.UTF8.GetBytes(a.bl.뇋뇓());

			private static int keySize = 256;

			/// <summary>
			/// Holds derived keys by password, so the derivation runs once for each distinct
			/// password rather than on every call.
			/// </summary>
			private static ConcurrentDictionary<string, byte[]> keyCache = new ConcurrentDictionary<string, byte[]>();

			private static Aes encryptAes = null;

			private static Aes decryptAes = null;

			private static Aes aes_encrypt
			{
				get
				{
					if (encryptAes == null)
					{
						encryptAes = Aes.Create();
						encryptAes.Mode = CipherMode.CBC;
						encryptAes.Padding = PaddingMode.PKCS7;
						encryptAes.IV = iv;
					}
					return encryptAes;
				}
			}

			private static Aes aes_decrypt
			{
				get
				{
					if (decryptAes == null)
					{
						decryptAes = Aes.Create();
						decryptAes.Mode = CipherMode.CBC;
						decryptAes.Padding = PaddingMode.PKCS7;
						decryptAes.IV = iv;
					}
					return decryptAes;
				}
			}

			internal static string GetSessionPassword()
			{
				return sessionPassword;
			}

			internal static byte[] Encrypt(byte[] data)
			{
				byte[] key;
				if (!keyCache.TryGetValue(sessionPassword, out key))
				{
					// keySize / 8 gives 32 bytes, an AES-256 key.
					key = new Rfc2898DeriveBytes(sessionPassword, salt).GetBytes(keySize / 8);
					keyCache.TryAdd(sessionPassword, key);
				}
				aes_encrypt.Key = key;
				using (ICryptoTransform encryptor = aes_encrypt.CreateEncryptor(aes_encrypt.Key, aes_encrypt.IV))
				{
					using (MemoryStream output = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
						{
							cryptoStream.Write(data, 0, data.Length);
							// Writes the PKCS7-padded last block; 20 input bytes, for example,
							// come out as 32.
							cryptoStream.FlushFinalBlock();
						}
						return output.ToArray();
					}
				}
			}

			/// <summary>
			/// Decrypts only the first length bytes of data. Output of Encrypt needs the value from
			/// GetSessionPassword as password. Any exception, such as bad padding from a wrong key,
			/// is printed to the console and gives null.
			/// </summary>
			internal static byte[] Decrypt(byte[] data, int length, string password)
			{
				try
				{
					byte[] key;
					if (!keyCache.TryGetValue(password, out key))
					{
						key = new Rfc2898DeriveBytes(password, salt).GetBytes(keySize / 8);
						keyCache.TryAdd(password, key);
					}
					using (ICryptoTransform decryptor = aes_decrypt.CreateDecryptor(key, iv))
					{
						using (MemoryStream input = new MemoryStream(data, 0, length))
						{
							using (CryptoStream cryptoStream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
							{
								using (MemoryStream output = new MemoryStream())
								{
									cryptoStream.CopyTo(output);
									return output.ToArray();
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					System.Console.WriteLine(ex.Message);
					return null;
				}
			}
		}

		internal static class StringCipher
		{
			private static readonly string secret = a.bl.뇋놽();

			private static string Secret => secret;

			/// <summary>
			/// The MD5 hex is 32 lowercase characters, which as UTF-8 are 32 bytes and serve
			/// directly as the AES-256 key. Encrypt and Decrypt must get the same value.
			/// </summary>
			private static string DeriveKey(string value)
			{
				using (MD5 md5 = MD5.Create())
				{
					string key = "";
					byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Secret + value));
					foreach (byte b in hash)
					{
						key += b.ToString(a.bl.놙뇡());
					}
					return key;
				}
			}

			internal static string Encrypt(string value, string plainText)
			{
				if (string.IsNullOrEmpty(plainText))
				{
					return string.Empty;
				}
				// Decrypt builds the identical 16-byte IV, so the Base64 output holds only the
				// ciphertext.
				byte[] iv = new byte[16];
				byte[] encrypted;
				using (Aes aes = Aes.Create())
				{
					string key = DeriveKey(value);
					aes.Key = Encoding.UTF8.GetBytes(key);
					aes.IV = iv;
					ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
					using (MemoryStream output = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
						{
							using (StreamWriter writer = new StreamWriter(cryptoStream))
							{
								writer.Write(plainText);
							}
							// Disposing the StreamWriter also closes the CryptoStream, which
							// flushes the text and the final padded block into output before
							// ToArray.
							encrypted = output.ToArray();
						}
					}
				}
				return System.Convert.ToBase64String(encrypted);
			}

			internal static string Decrypt(string value, string cipherText)
			{
				if (string.IsNullOrEmpty(cipherText))
				{
					return string.Empty;
				}
				byte[] iv = new byte[16];
				// Nothing here catches errors: bad Base64 or a failed decryption reaches the
				// caller.
				byte[] encrypted = System.Convert.FromBase64String(cipherText);
				using (Aes aes = Aes.Create())
				{
					string key = DeriveKey(value);
					aes.Key = Encoding.UTF8.GetBytes(key);
					aes.IV = iv;
					ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
					using (MemoryStream input = new MemoryStream(encrypted))
					{
						using (CryptoStream cryptoStream = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
						{
							using (StreamReader reader = new StreamReader(cryptoStream))
							{
								return reader.ReadToEnd();
							}
						}
					}
				}
			}
		}
	}
}
