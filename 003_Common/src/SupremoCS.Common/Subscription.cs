/*
 * Subscription key, expiry time, user count and deleted flag; the key starts empty.
 */
using System;

namespace SupremoCS.Common
{
    public class Subscription
    {
        public string Key { get; set; } = string.Empty;
        public DateTime Expiration { get; set; }
        public int Users { get; set; }
        public bool IsDeleted { get; set; }
    }
}
