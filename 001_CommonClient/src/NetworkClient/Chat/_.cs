using System.Collections.Concurrent;
using 녳;

namespace 놆
{
    public class ChatEntry
    {
        private 놪 chatMessage = null;

        public 놪 ChatMessage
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
        /// - Key: <see cref="뇀.EnglishLanguageName"/><br/>
        /// - Value:<see cref="뇀.Text"/>
        /// </summary>
        public ConcurrentDictionary<string, string> TranslatedText
        {
            get => translatedText;
            set => translatedText = value;
        }
    }
}
