using Common.Client;
using System;

namespace Common.Client.Messages
{
    public class ScreenFrameRequest : Message
    {
        public Int64 FrameId { get; set; }
        public ScreenFrameRequest(Int64 frameId)
        {
            FrameId = frameId;
        }
        public override MessageType Type { get { return MessageType.ScreenFrameRequest; } }
        public override byte[] Serialize()
        {
            /// messageLength = 14 (fixed)
            int messageLength = 14;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.ScreenFrameRequest;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FrameId), 0, buffer, 6, 8);
            return buffer;
        }
        public static Message DeserializeMessage(byte[] data)
        {
            var frameId = BitConverter.ToInt64(data, 6);
            return new ScreenFrameRequest(frameId);
        }
    }
}
