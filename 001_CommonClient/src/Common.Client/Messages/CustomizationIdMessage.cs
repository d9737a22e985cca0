using System;
using System.Text;
using Common.Client.Messages;

namespace Common.Client.Messages
{
    public class CustomizationIdMessage : Message
    {
        public Guid Id { get; private set; } = Guid.Empty;
        public CustomizationIdMessageRole Role { get; set; }

        public CustomizationIdMessage(Guid id, CustomizationIdMessageRole role)
        {
            Id = id;
            Role = role;
        }

        public override MessageType Type => MessageType.CustomizationId;

        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 16 + 1;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CustomizationId;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            Buffer.BlockCopy(Id.ToByteArray(), 0, data, 6, 16);
            data[22] = (byte)Role;

            return data;
        }
        public static Message FromArray(byte[] data)
        {
            var idBytes = new byte[16];
            Buffer.BlockCopy(data, 6, idBytes, 0, 16);
            var id = new Guid(idBytes);
            var role = (CustomizationIdMessageRole)data[22];

            return new CustomizationIdMessage(id, role);
        }
    }
}
