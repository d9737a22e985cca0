using Common.Client;
using System;
using System.Text;

namespace Common.Client.Messages
{
    /// <summary>
    /// A SharerConnection Message
    /// holds information of the client initially connecting
    /// </summary>
    public class SharerConnection : Message
    {
		public const string DefaultEnglishLanguageName = "English";
        public string RoomId { get; private set; }
        public string DisplayName { get; private set; }
        public int UserId { get; private set; }
        public int SessionId { get; private set; }
        public string MachineUsername { get; private set; }
        public string MachineFingerprint { get; private set; }
        public bool IsUnattended { get; private set; }
		public string EnglishLanguageNameUsed
		{
			get { return englishLanguageNameUsed; }
			private set { englishLanguageNameUsed = value; }
		}
		public Guid CustomizationId { get; private set; } = Guid.Empty;

		private string englishLanguageNameUsed = lang.bl.뇋놃();

		public SharerConnection(string roomId, string displayName, int userId,
            bool isUnattended, string machineUsername, string machineFingerprint, 
            int sessionId, string detectedEnglishName, Guid customizationId = new Guid())
        {
            RoomId = roomId;
            DisplayName = displayName;
            UserId = userId;
            IsUnattended = isUnattended;
            MachineUsername = machineUsername;
            MachineFingerprint = machineFingerprint;
            SessionId = sessionId;
            EnglishLanguageNameUsed = detectedEnglishName;
            CustomizationId = customizationId;
        }

        public override MessageType Type { get { return MessageType.SharerConnection; } }
        /// <summary>
        /// MESSAGE:
        /// ---------------------------
        /// TYPE            = 1;
        /// IS_REQUEST      = 2;
        /// FLAGS           = 1 == UNATTENDED, 0 == NOT_UNATTENDED;
        /// DISPLAY_NAME_LENGTH = DISPLAY NAME LENGTH;
        /// ROOM_ID_LENGTH     = ROOM ID LENGTH;
        /// MACHINE_UN_LENGTH  = MACHINE USERNAME LENGTH;
        /// MACHINE_FI_LENGTH  = MACHINE FINGERPRINT LENGTH;
        /// SESSION_ID      = INTEGER;
        /// DISPLAY_NAME    = DISPLAY NAME;
        /// ROOM_ID         = ROOM ID;
        /// MACHINE_USERNAME = MACHINE USERNAME;
        /// MACHINE_FINGERPRINT = MACHINE FINGERPRINT;
        /// USER_ID         = USER ID
        /// ENGLISH NAME LENGTH (2 BYTES)
        /// ENGLISH NAME
        /// CUSTOMIZATION_ID = UUID (16 BYTES LONG)
        /// ---
        /// 20 + DISPLAY_NAME_LENGTH + 
        /// ROOM_ID_LENGTH + MACHINE_UN_LENGTH + 
        /// MACHINE_FI_LENGTH + 4 + 2 + LENGTH + 16
        /// ---------------------------
        /// </summary>
        public override byte[] Serialize()
        {
            byte[] displayName = Encoding.UTF8.GetBytes(DisplayName);
            byte[] roomId = Encoding.UTF8.GetBytes(RoomId);
            byte[] machineUsername = Encoding.UTF8.GetBytes(MachineUsername);
            byte[] machineFingerprint = Encoding.UTF8.GetBytes(MachineFingerprint);
            byte[] enLangName = Encoding.UTF8.GetBytes(EnglishLanguageNameUsed);
            /// headerFixedLength = 20; + 4 + 2 + bytesEnglishNameLength
            int messageLength = 20 + displayName.Length + roomId.Length + machineUsername.Length + machineFingerprint.Length + 4 + 2 + enLangName.Length + 16;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.SharerConnection;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            buffer[6] = 2;
            buffer[7] = (byte)(IsUnattended ? 1 : 0);
            buffer[8] = (byte)(displayName.Length / 256);
            buffer[9] = (byte)(displayName.Length % 256);
            buffer[10] = (byte)(roomId.Length / 256);
            buffer[11] = (byte)(roomId.Length % 256);
            buffer[12] = (byte)(machineUsername.Length / 256);
            buffer[13] = (byte)(machineUsername.Length % 256);
            buffer[14] = (byte)(machineFingerprint.Length / 256);
            buffer[15] = (byte)(machineFingerprint.Length % 256);
            int buffOffset = 16;
            Buffer.BlockCopy(BitConverter.GetBytes(SessionId), 0, buffer, buffOffset, 4);
            buffOffset += 4;
            Buffer.BlockCopy(displayName, 0, buffer, buffOffset, displayName.Length);
            buffOffset += displayName.Length;
            Buffer.BlockCopy(roomId, 0, buffer, buffOffset, roomId.Length);
            buffOffset += roomId.Length;
            Buffer.BlockCopy(machineUsername, 0, buffer, buffOffset, machineUsername.Length);
            buffOffset += machineUsername.Length;
            Buffer.BlockCopy(machineFingerprint, 0, buffer, buffOffset, machineFingerprint.Length);
            buffOffset += machineFingerprint.Length;
            Buffer.BlockCopy(BitConverter.GetBytes(UserId), 0, buffer, buffOffset, 4);
            buffOffset += 4;
            buffer[buffOffset] = (byte)(enLangName.Length / 256);
            buffOffset++;
            buffer[buffOffset] = (byte)(enLangName.Length % 256);
            buffOffset++;
            Buffer.BlockCopy(enLangName, 0, buffer, buffOffset, enLangName.Length);
            buffOffset += enLangName.Length;
            Buffer.BlockCopy(CustomizationId.ToByteArray(), 0, buffer, buffOffset, 16);
            return buffer;
        }
        public static Message DeserializeMessage(byte[] data)
        {
            bool unattended = data[7] == 1;
            int displayNameLength = (data[8] * 256) + data[9];
            string displayName = Encoding.UTF8.GetString(data, 20, displayNameLength);
            int roomIdLength = (data[10] * 256) + data[11];
            string roomId = Encoding.UTF8.GetString(data, 20 + displayNameLength, roomIdLength);
            int machineUsernameLength = (data[12] * 256) + data[13];
            string machineUsername = Encoding.UTF8.GetString(data, 20 + displayNameLength + roomIdLength, machineUsernameLength);
            int machineFingerprintLength = (data[14] * 256) + data[15];
            string machineFingerprint = Encoding.UTF8.GetString(data, 20 + displayNameLength + roomIdLength + machineUsernameLength, machineFingerprintLength);
            int sessionId = BitConverter.ToInt32(data, 16);
            int userIdPos = 20 + displayNameLength + roomIdLength + machineUsernameLength + machineFingerprintLength;
            int userId = BitConverter.ToInt32(data, userIdPos);
			int detectedEnLanguagePos = 20 + displayNameLength + roomIdLength + machineUsernameLength + machineFingerprintLength + 4 + 2;
			int detectedEnLanguageLength = data.Length >= detectedEnLanguagePos ? (data[detectedEnLanguagePos - 2] * 256) + data[detectedEnLanguagePos - 1] : 0;
			var detectedEnLanguage = lang.bl.뇋놃();
			if (data.Length > detectedEnLanguagePos)
			{
				detectedEnLanguage = Encoding.UTF8.GetString(data, detectedEnLanguagePos, detectedEnLanguageLength);
			}
			var customizationId = Guid.Empty;
			try
			{
				var customizationIdPos = detectedEnLanguagePos + detectedEnLanguageLength;
                var customizationIdBytes = new byte[16];
				Buffer.BlockCopy(data, customizationIdPos, customizationIdBytes, 0, 16);
                customizationId = new Guid(customizationIdBytes);
			} catch
			{
			}
            return new SharerConnection(roomId, displayName, userId, unattended, machineUsername, 
				machineFingerprint, sessionId, detectedEnLanguage, customizationId);
        }
        public static int GetMessageLength(byte[] data)
        {
            return BitConverter.ToInt32(data, 2);
        }
    }
}
