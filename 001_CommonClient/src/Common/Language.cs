namespace Common
{
    /// <summary>
    /// English texts of the connection, command-line, file-sending and sign-in messages
    /// (some are the beginnings or ends of messages the code completes).
    /// </summary>
    public static class Language
    {
        public const string ConnectionInfoConnectionRoleSet = "Connection role set to ";
        public const string ConnectionInfoConnectionStringFound = "Connection string found: ";
        public const string ConnectionInfoFrom = " from ";
        public const string ConnectionInfoDisplayNameInvalid = "The display name is not valid.";
        public const string ConnectionInfoDisplayNameSetTo = "Display name set to ";
        public const string ConnectionInfoDisplayRoomIdSetTo = "Displayed room id set to ";
        public const string ConnectionInfoException = "Cannot parse the connection string.";
        public const string ConnectionInfoInvalidLengthPath = "Invalid connection string: wrong number of path segments: ";
        public const string ConnectionInfoInvalidNoHost = "Invalid connection string: no host.";
        public const string ConnectionInfoInvalidNoRole = "Invalid connection string: no role.";
        public const string ConnectionInfoInvalidNoRoom = "Invalid connection string: no room.";
        public const string ConnectionInfoInvalidPassword = "Invalid connection string: no password.";
        public const string ConnectionInfoInvalidRelay = "Invalid connection string: the relay must be ";
        public const string ConnectionInfoInvalidRelayEnd = ".";
        public const string ConnectionInfoInvalidRole = "Invalid connection string: the role {0} is not supported.";
        public const string ConnectionInfoPortSetTo = "Port set to ";
        public const string ConnectionInfoRelay = "Relay: ";
        public const string ConnectionInfoRelayNotFound = "No relay was given.";
        public const string ConnectionInfoRoomIDNotProvided = "No room id was given.";
        public const string ConnectionInfoRoomIDSetTo = "Room id set to ";
        public const string ConnectionInfoServerSetTo = "Relay set to ";
        public const string ConnectionInfoSharerViewerHost = "Viewer host: ";
        public const string ConnectionInfoUnattendedSharerComputerNameSessionId = "{0} (session {1})";
        public const string ConnectionInfoUserIdSetTo = "User id set to ";
        public const string DownloadHelperErrorSending = "Cannot send the file {0}: {1}";
        public const string DownloadHelperExceededLimit = " (limit exceeded).";
        public const string DownloadHelperFileHasBeenCanceled = "Sending canceled: ";
        public const string DownloadHelperFileNameError = "Cannot send the file ";
        public const string DownloadHelperFileNotFound = "File not found: ";
        public const string DownloadHelperFileSizeTooBig = ": its size is over the limit by ";
        public const string DownloadHelperTotalFileSizeTooBig = ": the total size of the files is over ";
        public const string DownloadHelperSend = "Sent: ";
        public const string DownloadHelperSendingFile = "Sending: ";
        public const string StringParsingArgumentNotParsed = "Command-line argument not recognized: ";
        public const string WebHandlerConstructor = "The sign-in callback lacks the parameter ";
    }
}
