using System;
using System.Buffers.Binary;
using Common.Client;
using System.Text;
using Common.Client.Models;

namespace Common.Client.Messages
{
    public class ClipboardFragment : Message
    {
        public Guid RequestId { get; set; } = Guid.Empty;
        public Guid ContentId { get; private set; }
        public int TotalSequenceNumber { get; private set; }
        public ClipboardContentType ContentType { get; private set; }
        public long ContentLength { get; private set; }
        public int SequenceNumber { get; private set; }
        public int ContentTotalSequenceNumber { get; private set; }
        public int SequenceLength { get; private set; }
        public byte[] SequenceData { get; private set; }
        public override MessageType Type => MessageType.ClipboardFragment;

        public ClipboardFragment(
            Guid contentId,
            int totalSequenceNumber,
            ClipboardContentType contentType,
            long contentLength,
            int sequenceNumber,
            int contentTotalSequenceNumber,
            int sequenceLength,
            byte[] sequenceData)
        {
            ContentId = contentId;
            TotalSequenceNumber = totalSequenceNumber;
            ContentType = contentType;
            ContentLength = contentLength;
            SequenceNumber = sequenceNumber;
            ContentTotalSequenceNumber = contentTotalSequenceNumber;
            SequenceLength = sequenceLength;
            SequenceData = sequenceData;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 16 + 16 + 4 + 1 + 8 + 4 + 4 + 4 + SequenceLength;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.ClipboardFragment;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            var offset = 6;

            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, offset, 16);
            offset += 16;

            Buffer.BlockCopy(ContentId.ToByteArray(), 0, data, offset, 16);
            offset += 16;

            Buffer.BlockCopy(BitConverter.GetBytes(TotalSequenceNumber), 0, data, offset, 4);
            offset += 4;

            data[offset] = (byte)ContentType;
            offset += 1;

            Buffer.BlockCopy(BitConverter.GetBytes(ContentLength), 0, data, offset, 8);
            offset += 8;

            Buffer.BlockCopy(BitConverter.GetBytes(SequenceNumber), 0, data, offset, 4);
            offset += 4;

            Buffer.BlockCopy(BitConverter.GetBytes(ContentTotalSequenceNumber), 0, data, offset, 4);
            offset += 4;

            Buffer.BlockCopy(BitConverter.GetBytes(SequenceLength), 0, data, offset, 4);
            offset += 4;

            Buffer.BlockCopy(SequenceData, 0, data, offset, SequenceLength);

            return data;
        }
        public static Message FromArray(byte[] data)
        {
            var offset = 6;

            var requestIdBytes = new byte[16];
            Buffer.BlockCopy(data, offset, requestIdBytes, 0, 16);
            var requestId = new Guid(requestIdBytes);
            offset += 16;
            var contentIdBytes = new byte[16];
            Buffer.BlockCopy(data, offset, contentIdBytes, 0, 16);
            var contentId = new Guid(contentIdBytes);
            offset += 16;
            var totalSequenceNumber = BitConverter.ToInt32(data, offset);
            offset += 4;
            var contentType = (ClipboardContentType)data[offset];
            offset += 1;
            var contentLength = BitConverter.ToInt64(data, offset);
            offset += 8;
            var sequenceNumber = BitConverter.ToInt32(data, offset);
            offset += 4;
            var contentTotalSequenceNumber = BitConverter.ToInt32(data, offset);
            offset += 4;
            var sequenceLength = BitConverter.ToInt32(data, offset);
            offset += 4;
            if (sequenceLength < 0 || sequenceLength > data.Length - offset)
            {
                throw new ArgumentOutOfRangeException(nameof(data), "Sequence length does not match the message data.");
            }
            var sequenceData = new byte[sequenceLength];
            Buffer.BlockCopy(data, offset, sequenceData, 0, sequenceLength);

            return new ClipboardFragment(
                contentId, 
                totalSequenceNumber, 
                contentType, 
                contentLength, 
                sequenceNumber, 
                contentTotalSequenceNumber, 
                sequenceLength, 
                sequenceData) { RequestId = requestId };
        }

        public const int MaxClipboardContentSequenceSize = 65413;
    }
}
