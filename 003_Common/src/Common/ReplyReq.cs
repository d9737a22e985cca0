using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// Reply payload with nullable flags, so each flag can be sent as true, false or null.
    /// </summary>
    internal class ReplyReq
    {
        private string body;
        private string[] notifyEmails;
        private long? userId;
        private object[] attachments;

        /// <summary>
        /// Optional Message Text
        /// </summary>
        [JsonProperty("body")]
        public string Body { get => body; set => body = value; }

        /// <summary>
        /// Is Incoming?
        /// </summary>
        [JsonProperty("incoming")]
        public bool? Incoming { get => incoming; set => incoming = value; }

        /// <summary>
        /// Send Email for Reply? (0 or more email addresses).
        /// </summary>
        [JsonProperty("notify_emails")]
        public string[] NotifyEmails { get => notifyEmails; set => notifyEmails = value; }

        /// <summary>
        /// Is Private (Default true)?
        /// </summary>
        [JsonProperty("private")]
        public bool? Private { get => isPrivate; set => isPrivate = value; }

        /// <summary>
        /// UserId Who has Replied.
        /// </summary>
        [JsonProperty("user_id")]
        public long? UserId { get => userId; set => userId = value; }

        /// <summary>
        /// Document Attachments (Optional).
        /// </summary>
        [JsonProperty("attachments")]
        public object[] Attachments { get => attachments; set => attachments = value; }

        /// <summary>
        /// Defaults apply to every new instance: incoming false, private true. Set a flag to null
        /// to send it as null.
        /// </summary>
        private bool? incoming = false;
        private bool? isPrivate = true;
    }
}
