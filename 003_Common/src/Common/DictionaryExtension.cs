/*
 * Small helpers for reading a flag from an object dictionary and copying a string dictionary into
 * a NameValueCollection.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Common
{
    public static class DictionaryExtension
    {
        public static bool IsTrue(this IDictionary<string, object> dictionary, string key)
        {
            // Gives false when the key is missing, the value is null or the value is not a bool.
            return dictionary.TryGetValue(key, out object value) && value != null && value is bool && (bool) value;
        }

        /// <summary>
        /// A default NameValueCollection compares keys without case, so dictionary keys differing
        /// only in case end up combined under one key.
        /// </summary>
        public static NameValueCollection ToNameValueCollection(this IDictionary<string, string> dictionary)
        {
            NameValueCollection collection = new NameValueCollection();
            foreach (KeyValuePair<string, string> pair in dictionary)
                collection.Add(pair.Key, pair.Value);
            return collection;
        }
    }
}
