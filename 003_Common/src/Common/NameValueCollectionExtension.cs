/*
 * Helpers for copying entries between NameValueCollections and removing one entry while reading
 * it.
 */
using System.Collections.Specialized;

namespace Common
{
    public static class NameValueCollectionExtension
    {
        public static void SetAll(this NameValueCollection target, NameValueCollection source)
        {
            // Overwrites matching keys in target; a source key holding several values arrives as
            // one comma-joined string.
            foreach (string key in source.AllKeys)
                target[key] = source[key];
        }

        /// <summary>
        /// Returns null when the key is absent, and the key is removed only when it held a value.
        /// </summary>
        public static string Take(this NameValueCollection collection, string key)
        {
            string value = collection[key];
            if (value != null)
                collection.Remove(key);
            return value;
        }
    }
}
