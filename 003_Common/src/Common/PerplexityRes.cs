/*
 * Plain data holder for a conversation response: the conversation and message ids, the room, the
 * language's English name and the chat message's sender and text.
 */
using System;

namespace Common
{
    public class PerplexityRes
    {
        /// <summary>
        /// The Guid fields default to Guid.Empty and the strings to null when never set.
        /// </summary>
        private Guid conversationId;
        private string roomId;
        private string languageEnglishName;
        private Guid chatMessageId;
        private string chatMessageUsername;
        private string chatMessageText;

        /// <summary>
        /// No JSON attributes are present, so a serializer that maps by name uses these property
        /// names as they stand.
        /// </summary>
        public Guid ConversationId { get => conversationId; set => conversationId = value; }
        public string RoomId { get => roomId; set => roomId = value; }
        public string LanguageEnglishName { get => languageEnglishName; set => languageEnglishName = value; }
        public Guid ChatMessageId { get => chatMessageId;set => chatMessageId = value; }
        public string ChatMessageUsername { get => chatMessageUsername; set => chatMessageUsername = value; }
        public string ChatMessageText { get => chatMessageText; set => chatMessageText = value; }
    }
}
