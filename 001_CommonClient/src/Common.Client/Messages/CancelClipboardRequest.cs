using System;
using System.Buffers.Binary;
using Common.Client;
using System.Text;

namespace Common.Client.Messages
{
    public class CancelClipboardRequest : Message
    {
        public Guid RequestId { get; private set; } = Guid.Empty;
        public override MessageType Type => MessageType.CancelClipboardRequest;

        public CancelClipboardRequest(Guid requestId)
        {
            RequestId = requestId;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 16;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CancelClipboardRequest;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            Buffer.BlockCopy(RequestId.ToByteArray(), 0, data, 6, 16);

            return data;
        }
        public static Message FromArray(byte[] data)
        {
            var requestIdBytes = new byte[16];
            Buffer.BlockCopy(data, 6, requestIdBytes, 0, 16);
            var requestId = new Guid(requestIdBytes);

            return new CancelClipboardRequest(requestId);
        }
    }
}
