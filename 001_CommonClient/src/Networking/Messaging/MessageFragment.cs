using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// One piece of a message's bytes, small enough for one datagram:
    /// HEADER (6), MESSAGE_ID (8), INDEX (4), COUNT (4), PAYLOAD.
    /// </summary>
    public class MessageFragment : Message
    {
        public const int MaxPayloadLength = 1200;
        private const int FragmentHeaderLength = HeaderLength + 16;

        public long MessageId { get; private set; }
        public int Index { get; private set; }
        public int Count { get; private set; }
        public byte[] Payload { get; private set; }

        public override MessageType Type => MessageType.Fragment;

        public MessageFragment(long messageId, int index, int count, byte[] payload)
        {
            MessageId = messageId;
            Index = index;
            Count = count;
            Payload = payload;
        }

        /// <summary>The id by which peers name a fragment: the same on both ends (message id and index).</summary>
        public static int ComputeHashCode(long messageId, int index)
        {
            return unchecked((int)(messageId << 16) + index);
        }

        public override int GetHashCode()
        {
            return ComputeHashCode(MessageId, Index);
        }

        public override byte[] ToArray()
        {
            var data = new byte[FragmentHeaderLength + Payload.Length];
            data[1] = (byte)MessageType.Fragment;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(MessageId), 0, data, 6, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(Index), 0, data, 14, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Count), 0, data, 18, 4);
            Buffer.BlockCopy(Payload, 0, data, FragmentHeaderLength, Payload.Length);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            int length = BitConverter.ToInt32(data, 2);
            var payload = new byte[length - FragmentHeaderLength];
            Buffer.BlockCopy(data, FragmentHeaderLength, payload, 0, payload.Length);
            return new MessageFragment(BitConverter.ToInt64(data, 6), BitConverter.ToInt32(data, 14), BitConverter.ToInt32(data, 18), payload);
        }
    }
}
