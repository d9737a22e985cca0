using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// A request to a peer: HEADER (6), REQUEST_ID (16). The id makes the bytes, and so their hash, unique.
    /// </summary>
    public abstract class RequestMessage : Message
    {
        public Guid RequestId { get; private set; } = Guid.NewGuid();

        protected RequestMessage()
        {
        }

        protected RequestMessage(byte[] data)
        {
            RequestId = new Guid(new ReadOnlySpan<byte>(data, HeaderLength, 16));
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + 16];
            data[1] = (byte)Type;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, HeaderLength, 16);
            return data;
        }
    }
}
