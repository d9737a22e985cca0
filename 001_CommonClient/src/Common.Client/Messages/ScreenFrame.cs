using Common.Client;
using System;

namespace Common.Client.Messages
{
    public class ScreenFrame : Message
    {
        public int FrameLength { get; private set; }
        public DateTime SentTime { get; private set; }
        public byte[] Data { get; private set; }
        public bool IsKeyFrame { get; private set; }
        public Int64 KeyFrameId { get; set; }
        public Int64 FrameId { get; set; }
        public bool IsSameAsPrevious { get; private set; }

        public ScreenFrame(
            int frameLength, 
            Int64 frameId, 
            bool isKeyFrame, 
            Int64 keyFrameId, 
            DateTime sentTime, 
            byte[] data, 
            bool isSameAsPrevious)
        {
            FrameLength = frameLength;
            FrameId = frameId;
            IsKeyFrame = isKeyFrame;
            KeyFrameId = keyFrameId;
            SentTime = sentTime;
            Data = data;
            IsSameAsPrevious = isSameAsPrevious;
        }

        public override MessageType Type { get { return MessageType.ScreenFrame; } }
        public override byte[] Serialize()
        {
            byte[] sentTimeBytes = BitConverter.GetBytes(SentTime.Ticks);

            /// messageHeaderLength = 32;
            int messageLength = 32 + FrameLength;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.ScreenFrame;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(FrameId), 0, buffer, 6, 8);
            buffer[14] = IsKeyFrame ? (byte)1 : (byte)0;
            Buffer.BlockCopy(BitConverter.GetBytes(KeyFrameId), 0, buffer, 15, 8);
            Buffer.BlockCopy(sentTimeBytes, 0, buffer, 23, 8);
            buffer[31] = IsSameAsPrevious ? (byte)1 : (byte)0;
            Buffer.BlockCopy(Data, 0, buffer, 32, FrameLength);
            return buffer;
        }

        public static int GetMessageLength(byte[] data)
        {
            // headerFixedLength 32
            return BitConverter.ToInt32(data, 2) - 32;
        }

        public static Message DeserializeMessage(byte[] data)
        {
            int payloadLength = GetMessageLength(data);
            if (payloadLength < 0 || payloadLength > data.Length - 32)
                throw new ArgumentOutOfRangeException(nameof(data));
            byte[] payloadData = new byte[payloadLength];
            var frameId = BitConverter.ToInt64(data, 6);
            var isKeyFrame = data[14] == 1;
            var keyFrameId = BitConverter.ToInt64(data, 15);
            var sentTicks = BitConverter.ToInt64(data, 23);
            var isSameAsPrevious = data[31] == 1;
            Buffer.BlockCopy(data, 32, payloadData, 0, payloadLength);
            var sentTime = new DateTime(sentTicks);
            return new ScreenFrame(payloadLength, frameId, isKeyFrame, keyFrameId, sentTime, payloadData, isSameAsPrevious);
        }
    }
}
