/*
 * Message text plus attachments held as string-keyed byte arrays; duplicate keys are allowed.
 */
using System.Collections.Generic;

namespace SupremoCS.Common
{
    public class MessageContent
    {
        public string Content { get; set; }
        public List<KeyValuePair<string, byte[]>> Attachments { get; set; }
    }
}
