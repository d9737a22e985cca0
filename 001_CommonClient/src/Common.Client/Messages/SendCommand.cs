using Common.Client;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class SendCommand : Message
    {
        public CommandName Command { get; private set; }
        public WindowsKeys? Key { get; private set; }
        public string Input { get; private set; }

        public SendCommand(CommandName command) 
        {
            Command = command;
        }
        public SendCommand(CommandName command, WindowsKeys key, string input)
        {
            Command = command;
            Key = key;
            Input = input;
        }

        public override MessageType Type { get { return MessageType.SendCommand; } }
        public override byte[] Serialize()
        {
            /// messageLength = 7 (fixed)
            int messageLength = 7;
            byte[] input = Encoding.UTF8.GetBytes(Input ?? string.Empty);
            if (Key.HasValue)
                messageLength += 4 + input.Length;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.SendCommand;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            buffer[6] = (byte)Command;
            if (Key.HasValue) 
            {
                Buffer.BlockCopy(BitConverter.GetBytes((int)Key.Value), 0, buffer, 7, 4);
                Buffer.BlockCopy(input, 0, buffer, 11, input.Length);
            }
            return buffer;
        }
        public static Message DeserializeMessage(byte[] data)
        {
            CommandName command = (CommandName)data[6];
            if (data.Length > 7)
            {
                WindowsKeys key = (WindowsKeys)BitConverter.ToInt32(data, 7);
                string input = Encoding.UTF8.GetString(data, 11, data.Length - 11);
                return new SendCommand(command, key, input);
            }
            return new SendCommand(command);
        }
    }
}
