using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Keep-alive request to a connected peer: HEADER (6), REQUEST_ID (16). The id makes the bytes, and so their hash, unique.
    /// </summary>
    public class ConnectionRequestMessage : Message
    {
        public Guid RequestId { get; private set; } = Guid.NewGuid();

        public override MessageType Type => MessageType.P2PKeepAlive;

        public ConnectionRequestMessage()
        {
        }

        private ConnectionRequestMessage(Guid requestId)
        {
            RequestId = requestId;
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + 16];
            data[1] = (byte)MessageType.P2PKeepAlive;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, HeaderLength, 16);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new ConnectionRequestMessage(new Guid(new ReadOnlySpan<byte>(data, HeaderLength, 16)));
        }
    }
}
