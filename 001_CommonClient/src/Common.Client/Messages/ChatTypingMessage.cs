using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ChatTypingMessage : Message
    {
        public override MessageType Type => MessageType.ChatTyping;
        public string Username { get; private set; }

        public ChatTypingMessage(string username)
        {
            Username = username;
        }

        public override byte[] ToArray()
        {
            var usernameBytes = Encoding.UTF8.GetBytes(Username);
            var msgLength = 8 + usernameBytes.Length;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.ChatTyping;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            /* Username Length */
            data[6] = (byte)(usernameBytes.Length / 256);
            data[7] = (byte)(usernameBytes.Length % 256);

            Buffer.BlockCopy(usernameBytes, 0, data, 8, usernameBytes.Length);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var userLength = (data[6] * 256) + data[7];
            var username = Encoding.UTF8.GetString(data, 8, userLength);

            return new ChatTypingMessage(username);
        }
    }
}
