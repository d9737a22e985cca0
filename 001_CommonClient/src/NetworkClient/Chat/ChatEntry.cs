using System.Collections.Concurrent;
using Common.Client.Messages;

namespace SupremoCS.Common
{
    public class ChatEntry
    {
        private ChatMessage chatMessage = null;

        public ChatMessage ChatMessage
        {
            get => chatMessage;
            set => chatMessage = value;
        }

        private bool isBold = false;

        public bool IsBold
        {
            get => isBold;
            set => isBold = value;
        }

        private ConcurrentDictionary<string, string> translatedText = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Translations of the <see cref="ChatMessage"/><br/>
        /// - Key: <see cref="TranslatedChatText.EnglishLanguageName"/><br/>
        /// - Value:<see cref="TranslatedChatText.Text"/>
        /// </summary>
        public ConcurrentDictionary<string, string> TranslatedText
        {
            get => translatedText;
            set => translatedText = value;
        }
    }
}
