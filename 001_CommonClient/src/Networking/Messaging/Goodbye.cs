using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// A peer leaves the direct connection: HEADER (6) only.
    /// </summary>
    public class Goodbye : Message
    {
        public override MessageType Type => MessageType.P2PWillDisconnect;

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength];
            data[1] = (byte)MessageType.P2PWillDisconnect;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new Goodbye();
        }
    }
}
