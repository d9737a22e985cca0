using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Keys of the direct connection: this process's session password is the key that peers decrypt its messages with.
    /// </summary>
    public class CryptoHelper
    {
        public static CryptoHelper Instance { get; } = new CryptoHelper();

        public string GetPublicKey()
        {
            return Encryption.SessionCipher.GetSessionPassword();
        }

        public static string ComputeHash(byte[] data)
        {
            return Encryption.ComputeSha256Hex(data);
        }
    }
}
