using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class CurrentSharedMonitor : Message
    {
        public override MessageType Type => MessageType.CurrentSharedMonitor;
        public int MonitorCount { get; private set; }
        public int Index { get; private set; }


        public CurrentSharedMonitor(int monitorCount, int index)
        {
            MonitorCount = monitorCount;
            Index = index;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 4 + 4;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CurrentSharedMonitor;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            Buffer.BlockCopy(BitConverter.GetBytes(MonitorCount), 0, data, 6, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(Index), 0, data, 10, 4);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var monitorCount = BitConverter.ToInt32(data, 6);
            var index = BitConverter.ToInt32(data, 10);

            return new CurrentSharedMonitor(monitorCount, index);
        }
    }
}
