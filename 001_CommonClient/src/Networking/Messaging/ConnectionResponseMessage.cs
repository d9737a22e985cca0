using System;
using System.Text;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Answer to a request: HEADER (6), SHA256_LENGTH (2), SHA256 (hex of the request's bytes, UTF-8).
    /// </summary>
    public class ConnectionResponseMessage : Message
    {
        public string Sha256 { get; private set; }

        public override MessageType Type => MessageType.P2PAck;

        public ConnectionResponseMessage(string sha256)
        {
            Sha256 = sha256;
        }

        public override byte[] ToArray()
        {
            var hash = Encoding.UTF8.GetBytes(Sha256);
            var data = new byte[HeaderLength + 2 + hash.Length];
            data[1] = (byte)MessageType.P2PAck;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            data[6] = (byte)(hash.Length / 256);
            data[7] = (byte)(hash.Length % 256);
            Buffer.BlockCopy(hash, 0, data, 8, hash.Length);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var hashLength = (data[6] * 256) + data[7];
            return new ConnectionResponseMessage(Encoding.UTF8.GetString(data, 8, hashLength));
        }
    }
}
