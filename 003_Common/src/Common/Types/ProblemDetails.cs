/*
 * Maps a problem-details JSON body through Newtonsoft.Json. The lowercase keys type, title,
 * status, detail and instance bind to the named properties, and any other members go into
 * Extensions.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Common.Types
{
    public class ProblemDetails
    {
        private string _type;

        private string _title;

        private int? _status;

        private string _detail;

        private string _instance;

        private IDictionary<string, object> _extensions;

        [JsonProperty(PropertyName = "type")]
        public string Type { get => _type; set => _type = value; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get => _title; set => _title = value; }

        /// <summary>
        /// Status is nullable, so a body with no status key leaves it null instead of 0.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int? Status { get => _status; set => _status = value; }

        [JsonProperty(PropertyName = "detail")]
        public string Detail { get => _detail; set => _detail = value; }

        [JsonProperty(PropertyName = "instance")]
        public string Instance { get => _instance; set => _instance = value; }

        /// <summary>
        /// On read, JsonExtensionData collects every JSON member that no named property matched
        /// into this dictionary. On write, each of its entries is emitted as a top-level member.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> Extensions { get => _extensions; set => _extensions = value; }
    }
}
