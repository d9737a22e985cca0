using Common.Client;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class RerunAsAdmin : Message
    {
        public enum Statuses : byte
        {
            Pending = 1,
            Success,
            InvalidCredentials,
            SharerIsNotConnected,
            UserIsNotAnAdmin
        }

        public Guid SenderId { get; set; } = Guid.Empty;
        public bool IsRequest { get; set; }
        public Statuses Status { get; set; } = Statuses.Pending;
        public string AdminUsername { get; set; }
        public string AdminPassword { get; set; }

        public RerunAsAdmin() { }
        public RerunAsAdmin(string adminUsername, string adminPassword, Guid senderId, bool isRequest, Statuses status)
        {
            AdminUsername = adminUsername;
            AdminPassword = adminPassword;
            SenderId = senderId;
            IsRequest = isRequest;
            Status = status;
        }

        public override MessageType Type { get { return MessageType.RerunAsAdmin; } }

        /// <summary>
        /// MESSAGE:
        /// ---------------------------
        /// TYPE           = 27;
        /// FLAGS          = 1 == REQUEST, 0 == RESPONSE;
        /// STATUS         = 1 == PENDING, 2 == SUCCESS, 3 == INVALID_CREDENTIALS, 4 == SHARER_IS_NOT_CONNECTED, 5 == USER_IS_NOT_AN_ADMIN;
        /// USERNAME_LENGTH = USERNAME LENGTH;
        /// PASSWORD_LENGTH = PASSWORD LENGTH;
        /// SENDER_ID      = UUID (16 BYTES LONG);
        /// USERNAME       = USERNAME;
        /// PASSWORD       = PASSWORD;
        /// ---
        /// 28 + USERNAME_LENGTH + PASSWORD_LENGTH
        /// ---------------------------
        /// </summary>
        public override byte[] Serialize()
        {
            byte[] username = Encoding.UTF8.GetBytes(AdminUsername);
            byte[] password = Encoding.UTF8.GetBytes(AdminPassword);
            /// headerFixedLength = 28;
            int messageLength = 28 + username.Length + password.Length;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.RerunAsAdmin;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            buffer[6] = IsRequest ? (byte)1 : (byte)0;
            buffer[7] = (byte)Status;
            buffer[8] = (byte)(username.Length / 256);
            buffer[9] = (byte)(username.Length % 256);
            buffer[10] = (byte)(password.Length / 256);
            buffer[11] = (byte)(password.Length % 256);
            Buffer.BlockCopy(SenderId.ToByteArray(), 0, buffer, 12, 16);
            Buffer.BlockCopy(username, 0, buffer, 28, username.Length);
            Buffer.BlockCopy(password, 0, buffer, 28 + username.Length, password.Length);
            return buffer;
        }
        public static Message DeserializeMessage(byte[] data)
        {
            var isRequest = data[6] == 1;
            var status = (Statuses)data[7];
            var usernameLength = (data[8] * 256) + data[9];
            var adminUsername = Encoding.UTF8.GetString(data, 28, usernameLength);
            var passwordLength = (data[10] * 256) + data[11];
            var adminPassword = Encoding.UTF8.GetString(data, 28 + usernameLength, passwordLength);
            byte[] senderIdBytes = new byte[16];
            Buffer.BlockCopy(data, 12, senderIdBytes, 0, 16);
            var senderId = new Guid(senderIdBytes);
            return new RerunAsAdmin(adminUsername, adminPassword, senderId, isRequest, status);
        }

        public string GetInformativeMessage()
        {
            string message = lang.bl.놥();
            switch (Status)
            {
                case Statuses.InvalidCredentials:
                    message = TextManager.Get(lang.bl.놙놹(), lang.bl.뇋놜());
                    break;
                case Statuses.SharerIsNotConnected:
                    message = TextManager.Get(lang.bl.놙뇆(), lang.bl.뇋놻());
                    break;
                case Statuses.UserIsNotAnAdmin:
                    message = TextManager.Get(lang.bl.놙놹(), lang.bl.뇋놤());
                    break;
            }

            return message;
        }
    }
}
