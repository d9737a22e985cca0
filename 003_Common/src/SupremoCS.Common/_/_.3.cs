using System.Collections.Generic;

namespace 놆
{
    public class MessageContent
    {
        public string Content { get; set; }
        public List<KeyValuePair<string, byte[]>> Attachments { get; set; }
    }
}
