using System;
using System.Buffers.Binary;
using Common.Client;
using System.Text;

namespace Common.Client.Messages
{
    public class AskForClipboard : Message
    {
        public Guid RequestId { get; private set; } = Guid.Empty;
        public Guid SenderId { get; set; } = Guid.Empty;
        public Guid ContentId { get; private set; }
        public override MessageType Type => MessageType.AskForClipboard;
        public Guid ClipboardOwnerId { get; set; } = Guid.Empty;

        public AskForClipboard(Guid requestId, Guid contentId)
        {
            RequestId = requestId;
            ContentId = contentId;
        }
        public AskForClipboard(Guid requestId, Guid senderId, Guid contentId)
        {
            RequestId = requestId;
            SenderId = senderId;
            ContentId = contentId;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 16 + 16 + 16;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.AskForClipboard;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            var offset = 6;

            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, offset, 16);
            offset += 16;

            Buffer.BlockCopy(SenderId.ToByteArray(), 0, data, offset, 16);
            offset += 16;

            Buffer.BlockCopy(ContentId.ToByteArray(), 0, data, offset, 16);

            return data;
        }
        public static Message FromArray(byte[] data)
        {
            var offset = 6;
            var requestIdBytes = new byte[16];

            Buffer.BlockCopy(data, offset, requestIdBytes, 0, 16);

            var requestId = new Guid(requestIdBytes);

            offset += 16;

            var senderIdBytes = new byte[16];
            Buffer.BlockCopy(data, offset, senderIdBytes, 0, 16);
            var senderId = new Guid(senderIdBytes);
            offset += 16;
            var contentIdBytes = new byte[16];
            Buffer.BlockCopy(data, offset, contentIdBytes, 0, 16);
            var contentId = new Guid(contentIdBytes);

            return new AskForClipboard(requestId, senderId, contentId);
        }
    }
}
