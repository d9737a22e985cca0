using System;
using System.Collections.Concurrent;
using Common.Client.Messages;
using bl = a.bl;

namespace SupremoCS.Common
{
    public class ChatHistory
    {
        private Action<string> logAction = null;
        public ConcurrentDictionary<Guid, ChatEntry> Entries = new ConcurrentDictionary<Guid, ChatEntry>();
        public Guid HistoryId = Guid.NewGuid();
        public ChatHistory(Action<string> action)
        {
            logAction = action;
        }
        public bool Add(ChatMessage chatMsg, bool bold)
        {
            var entry = new ChatEntry
            {
                ChatMessage = chatMsg,
                IsBold = bold,
            };

            return Entries.TryAdd(chatMsg.Id, entry);
        }
        /// <summary>
        /// Try to Add the text value to a dictionarie, where the the key: is EnglishLanguageName, Value is a translated Text
        /// This method is thread safe
        /// </summary>
        public bool AddTranslation(TranslatedChatText source)
        {
            if (!Entries.TryGetValue(source.Id, out ChatEntry entry))
            {
                logAction?.Invoke(string.Format(bl.녳놰(), source.Text, source.Id));
                return false;
            }
            return entry.TranslatedText.TryAdd(source.EnglishLanguageName, source.Text);
        }

        public void Clear()
        {
            Entries.Clear();
            HistoryId = Guid.NewGuid();
        }
    }
}
