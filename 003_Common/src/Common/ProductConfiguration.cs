using System;
using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// The product configuration that ConfigLoader reads from its JSON file.
    /// </summary>
    public class ProductConfiguration
    {
        /// <summary>
        /// The date after which the configuration is refused.
        /// </summary>
        [JsonProperty("expiry")]
        public DateTime Expiry { get; set; }

        /// <summary>
        /// True once the configuration was read from its file and accepted; false for the default object.
        /// </summary>
        [JsonIgnore]
        public bool Loaded { get; private set; }

        public void MarkLoaded() => Loaded = true;
    }

    /// <summary>
    /// The status of a key: unlimited, valid with the days left, or expired.
    /// </summary>
    public class KeyStatus
    {
        public bool IsUnlimited { get; set; }
        public bool IsValid { get; set; }
        public int DaysLeft { get; set; }
        public bool IsExpired { get; set; }
    }
}
