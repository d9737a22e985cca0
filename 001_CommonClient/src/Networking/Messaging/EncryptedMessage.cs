using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// A message encrypted with this process's session key: HEADER (6), ENCRYPTED MESSAGE BYTES.
    /// The receiver decrypts it with the sender's key (its PeerInfo.PublicKey).
    /// </summary>
    public class EncryptedMessage : Message
    {
        public byte[] EncryptedData { get; private set; }

        public override MessageType Type => MessageType.Encrypted;

        public EncryptedMessage(Message message)
        {
            EncryptedData = Encryption.SessionCipher.Encrypt(message.GetBytes());
        }

        private EncryptedMessage(byte[] encryptedData)
        {
            EncryptedData = encryptedData;
        }

        public bool TryDecrypt(string senderPublicKey, out Message message)
        {
            message = null;
            byte[] data = Encryption.SessionCipher.Decrypt(EncryptedData, EncryptedData.Length, senderPublicKey);
            return data != null && TryParse(data, out message);
        }

        public override byte[] ToArray()
        {
            var data = new byte[HeaderLength + EncryptedData.Length];
            data[1] = (byte)MessageType.Encrypted;
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, data, 2, 4);
            Buffer.BlockCopy(EncryptedData, 0, data, HeaderLength, EncryptedData.Length);
            return data;
        }

        public static Message FromArray(byte[] data)
        {
            var encryptedData = new byte[BitConverter.ToInt32(data, 2) - HeaderLength];
            Buffer.BlockCopy(data, HeaderLength, encryptedData, 0, encryptedData.Length);
            return new EncryptedMessage(encryptedData);
        }
    }
}
