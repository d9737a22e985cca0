using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class ChatMessage : Message
    {
        public override MessageType Type => MessageType.Chat;
        public string Username { get; private set; }
        public string Text { get; private set; }
        public Guid Id { get; private set; } = Guid.NewGuid();
        public DateTime SentTime { get; private set; } = DateTimeProvider.UtcNow;

        public static int MaxNameLength = 1024;
        public static int MaxMessageLength = 65536 - MaxNameLength - 2 - 4 - 2 - 2 - 8 - 16;

        public ChatMessage(string username, string text, DateTime? sentTime = default)
        {
            Username = username;
            Text = text;
            if (sentTime.HasValue)
            {
                SentTime = sentTime.Value;
            }
        }
        public ChatMessage(string username, string text, Guid id, DateTime? sentTime = default)
        {
            Username = username;
            Text = text;
            Id = id;
            if (sentTime.HasValue)
            {
                SentTime = sentTime.Value;
            }
        }

        public override byte[] ToArray()
        {
            var usernameBytes = Encoding.UTF8.GetBytes(Username);
            var usernameLength = usernameBytes.Length > MaxNameLength ? MaxNameLength : usernameBytes.Length;

            var textBytes = Encoding.UTF8.GetBytes(Text);
            var textLength = textBytes.Length > MaxMessageLength ? MaxMessageLength : textBytes.Length;

            var sentTimeArray = BitConverter.GetBytes(SentTime.Ticks);
            // Msg lenght = 2 (Type) + 4 (msg lenght) + 2 + 2 + lenght(usernameBytes) + lenght(textBytes) + 16 (id) + 8 (sentTime)
            var msgLength = 10 + usernameLength + textLength + 16 + 8;

            var data = new byte[msgLength];

            data[1] = (byte)MessageType.Chat;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            /* Username Length */
            data[6] = (byte)(usernameLength / 256);
            data[7] = (byte)(usernameLength % 256);

            /* Text Length */
            data[8] = (byte)(textLength / 256);
            data[9] = (byte)(textLength % 256);

            Buffer.BlockCopy(usernameBytes, 0, data, 10, usernameLength);
            Buffer.BlockCopy(textBytes, 0, data, 10 + usernameLength, textLength);
            Buffer.BlockCopy(Id.ToByteArray(), 0, data, 10 + usernameLength + textLength, 16);
            Buffer.BlockCopy(sentTimeArray, 0, data, 10 + usernameLength + textLength + 16, 8);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var userLength = (data[6] * 256) + data[7];
            var textLength = (data[8] * 256) + data[9];

            var username = Encoding.UTF8.GetString(data, 10, userLength);
            var text = Encoding.UTF8.GetString(data, 10 + userLength, textLength);
            var id = Guid.Empty;
            if (data.Length >= 10 + userLength + textLength + 16)
            {
                var idBytes = new byte[16];
                Buffer.BlockCopy(data, 10 + userLength + textLength, idBytes, 0, 16);
                id = new Guid(idBytes);
            }

            var sentTime = DateTime.MinValue;
            if (data.Length >= 10 + userLength + textLength + 16 + 8)
            {
                var ticks = BitConverter.ToInt64(data, 10 + userLength + textLength + 16);
                sentTime = new DateTime(ticks, DateTimeKind.Utc);
            }

            var result = new ChatMessage(username, text, id, sentTime);
            result.HandleCommands();

            return result;
        }

        private void HandleCommands()
        {
            if (Username.Equals(TextId.ChatMessageHasBeenEditedCommand))
            {
                if (Text.EndsWith(TextId.ChatMessageHasBeenDeletedCommand))
                {
                    var id = Text.Substring(0, Text.Length - TextId.ChatMessageHasBeenDeletedCommand.Length);
                    if (id != null && id.Length > 0)
                    {
                        Username = TextManager.Get(TextId.TitleGlobalInformation, TextId.TitleInformation);
                        Text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ChatMessageHasBeenEdited).Replace(TextId.KeywordMessageId, id);
                    }
                }
                else if (Text.EndsWith(TextId.ChatMessageHasNewTextCommand))
                {
                    var id = Text.Substring(0, Text.Length - TextId.ChatMessageHasNewTextCommand.Length);
                    if (id != null && id.Length > 0)
                    {
                        Username = TextManager.Get(TextId.TitleGlobalInformation, TextId.TitleInformation);
                        Text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ChatMessageHasBeenModified).Replace(TextId.KeywordMessageId, id);
                    }
                }
            }
        }

    }
}
