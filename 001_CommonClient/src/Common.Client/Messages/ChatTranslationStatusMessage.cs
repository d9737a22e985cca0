using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ChatTranslationStatusMessage : Message
    {
        public override MessageType Type => MessageType.ChatTranslationStatusChanged;
        public bool IsTranslationEnabled { get; private set; }

        public ChatTranslationStatusMessage(bool isTranslationEnabled)
        {
            IsTranslationEnabled = isTranslationEnabled;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 1;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.ChatTranslationStatusChanged;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            /* IsTranslationEnabled */
            data[6] = IsTranslationEnabled ? (byte)1 : (byte)0;

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new ChatTranslationStatusMessage(data[6] == 1);
        }
    }
}
