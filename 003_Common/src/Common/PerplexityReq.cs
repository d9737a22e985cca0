/*
 * Request body with short JSON property names x, l and c for the challenge text, the language and
 * the customization id.
 */
using System;
using Newtonsoft.Json;

namespace Common
{
    public class PerplexityReq
    {
        private string challenge;
        private string language;
        /// <summary>
        /// Left at Guid.Empty unless set; it is written out as a Guid string.
        /// </summary>
        private Guid customizationGuid;

        [JsonProperty("x")]
        public string Challenge { get => challenge; set => challenge = value; }

        [JsonProperty("l")]
        public string Language { get => language; set => language = value; }

        [JsonProperty("c")]
        public Guid CustomizationGuid { get => customizationGuid; set => customizationGuid = value; }
    }
}
