using System;

namespace SupremoCS.Common
{
    /// <summary>
    /// The text of a chat message (<see cref="Id"/>) translated into the language named <see cref="EnglishLanguageName"/>.
    /// </summary>
    public class TranslatedChatText
    {
        public Guid Id { get; set; }
        public string Text { get; set; }
        public string EnglishLanguageName { get; set; }
    }
}
