using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class CustomizationInfoMessage : Message
    {
        public static int MaxSerializedInfoLength = 65530;

        public string SerializedInfo { get; private set; }

        public CustomizationInfoMessage(string serializedInfo)
        {
            SerializedInfo = serializedInfo;
        }

        public override MessageType Type => MessageType.CustomizationInfo;

        public override byte[] ToArray()
        {
            var serializedInfoBytes = Encoding.UTF8.GetBytes(SerializedInfo);
            var serializedInfoLength = serializedInfoBytes.Length;
            var msgLength = 1 + 1 + 4 + 2 + serializedInfoLength;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CustomizationInfo;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            /* Data Length */
            data[6] = (byte)(serializedInfoLength / 256);
            data[7] = (byte)(serializedInfoLength % 256);

            Buffer.BlockCopy(serializedInfoBytes, 0, data, 8, serializedInfoLength);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var serializedInfoLength = (data[6] * 256) + data[7];

            var serializedInfo = Encoding.UTF8.GetString(data, 8, serializedInfoLength);

            return new CustomizationInfoMessage(serializedInfo);
        }
    }
}
