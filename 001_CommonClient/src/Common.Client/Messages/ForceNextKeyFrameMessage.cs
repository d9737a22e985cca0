using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ForceNextKeyFrameMessage : Message
    {
        public override MessageType Type => MessageType.ForceNextKeyFrameMessage;

        public ForceNextKeyFrameMessage()
        {
        }

        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.ForceNextKeyFrameMessage;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new ForceNextKeyFrameMessage();
        }
    }
}
