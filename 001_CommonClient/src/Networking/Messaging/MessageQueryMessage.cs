using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Asks a peer to send a fragment again: HEADER (6), FRAGMENT_HASH_CODE (4).
    /// </summary>
    public class MessageQueryMessage : Message
    {
        public int FragmentHashCode { get; private set; }

        public override MessageType Type => MessageType.P2PFragmentRequest;

        public MessageQueryMessage(int fragmentHashCode)
        {
            FragmentHashCode = fragmentHashCode;
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + 4];
            data[1] = (byte)MessageType.P2PFragmentRequest;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FragmentHashCode), 0, data, HeaderLength, 4);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new MessageQueryMessage(BitConverter.ToInt32(data, HeaderLength));
        }
    }
}
