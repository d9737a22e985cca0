/*
 * Holds the result of a chat translation request: the translated text, a status and an error
 * reason.
 */
using CentralizedAPI.Responses;

namespace Common.Types
{
    public class ChatTranslationResponse
    {
        public string TranslatedText { get => _translatedText; set => _translatedText = value; }

        public TranslatedResponseStatus Status { get => _status; set => _status = value; }

        public string ErrorReason { get => _errorReason; set => _errorReason = value; }

        private string _translatedText = string.Empty;

        /// <summary>
        /// Status starts as Error and keeps that value until a caller sets it.
        /// </summary>
        private TranslatedResponseStatus _status = TranslatedResponseStatus.Error;

        private string _errorReason = string.Empty;
    }
}
