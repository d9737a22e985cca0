using System;
using Common.Client;

namespace Common.Models.Command
{
    /// <summary>
    /// One part of a file being sent (also named TransferFilePacketResponse):
    /// HEADER (6), UPLOAD_ID (4), SEQUENCE_NUMBER (4, from 1), PART_LENGTH (4), PART_DATA.
    /// </summary>
    public class FilePartResponse : Message
    {
        public int UploadId { get; private set; }
        public int SequenceNumber { get; private set; }
        public byte[] FilePartData { get; private set; }
        public int FilePartLength { get; private set; }

        public override MessageType Type => MessageType.UploadFile;

        public FilePartResponse(int uploadId, int sequenceNumber, byte[] filePartData, int filePartLength)
        {
            UploadId = uploadId;
            SequenceNumber = sequenceNumber;
            FilePartData = filePartData;
            FilePartLength = filePartLength;
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + 12 + FilePartLength];
            data[1] = (byte)MessageType.UploadFile;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(UploadId), 0, data, 6, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(SequenceNumber), 0, data, 10, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FilePartLength), 0, data, 14, 4);
            Buffer.BlockCopy(FilePartData, 0, data, 18, FilePartLength);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var length = BitConverter.ToInt32(data, 14);
            var part = new byte[length];
            Buffer.BlockCopy(data, 18, part, 0, length);
            return new FilePartResponse(BitConverter.ToInt32(data, 6), BitConverter.ToInt32(data, 10), part, length);
        }
    }
}
