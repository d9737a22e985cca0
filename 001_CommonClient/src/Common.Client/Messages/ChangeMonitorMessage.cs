using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ChangeMonitorMessage : Message
    {
        public override MessageType Type => MessageType.ChangeMonitor;
        public int Index { get; private set; }

        public ChangeMonitorMessage(int index = 0)
        {
            Index = index;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 4;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.ChangeMonitor;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            Buffer.BlockCopy(BitConverter.GetBytes(Index), 0, data, 6, 4);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new ChangeMonitorMessage(BitConverter.ToInt32(data, 6));
        }
    }
}
