using System;
using System.Text;
using Common.Client;

namespace Common.Models
{
    /// <summary>
    /// Announces (Send) or cancels (Cancel) the sending of a file:
    /// HEADER (6), ACTION (1), UPLOAD_ID (4), FILE_LENGTH (8), NAME_LENGTH (2), FILE_NAME (UTF-8).
    /// </summary>
    public class TransferFilePacket : Message
    {
        public UploadAction Action { get; private set; }
        public int UploadId { get; private set; }
        public long Length { get; private set; }
        public string FileName { get; private set; }

        public override MessageType Type => MessageType.UploadCommand;

        public TransferFilePacket(UploadAction action, int uploadId, long length, string fileName)
        {
            Action = action;
            UploadId = uploadId;
            Length = length;
            FileName = fileName;
        }

        public override byte[] ToArray()
        {
            var name = Encoding.UTF8.GetBytes(FileName);
            var data = new byte[HeaderLength + 15 + name.Length];
            data[1] = (byte)MessageType.UploadCommand;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            data[6] = (byte)Action;
            Buffer.BlockCopy(BitConverter.GetBytes(UploadId), 0, data, 7, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Length), 0, data, 11, 8);
            data[19] = (byte)(name.Length / 256);
            data[20] = (byte)(name.Length % 256);
            Buffer.BlockCopy(name, 0, data, 21, name.Length);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var nameLength = (data[19] * 256) + data[20];
            return new TransferFilePacket((UploadAction)data[6], BitConverter.ToInt32(data, 7), BitConverter.ToInt64(data, 11), Encoding.UTF8.GetString(data, 21, nameLength));
        }
    }
}
