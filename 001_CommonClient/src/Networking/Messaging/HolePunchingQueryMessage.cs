using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Hole punching query to a connecting peer: HEADER (6), REQUEST_ID (16). The id makes the bytes, and so their hash, unique.
    /// </summary>
    public class HolePunchingQueryMessage : Message
    {
        public Guid RequestId { get; private set; } = Guid.NewGuid();

        public override MessageType Type => MessageType.P2PHolePunch;

        public HolePunchingQueryMessage()
        {
        }

        private HolePunchingQueryMessage(Guid requestId)
        {
            RequestId = requestId;
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + 16];
            data[1] = (byte)MessageType.P2PHolePunch;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, HeaderLength, 16);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new HolePunchingQueryMessage(new Guid(new ReadOnlySpan<byte>(data, HeaderLength, 16)));
        }
    }
}
