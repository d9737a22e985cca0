/*
 * Deserializes JSON with Json.NET and reports success as a bool.
 */
using System;
using Newtonsoft.Json;

namespace Common
{
    public static class Json
    {
        public static bool TryDeserialize<T>(string json, out T result)
        {
            result = default;
            try
            {
                result = JsonConvert.DeserializeObject<T>(json);
                // JSON that deserializes to null, such as the literal null or empty input, counts
                // as failure. A non-nullable value type can never be null, so for one of those any
                // JSON that parses succeeds.
                return result != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same rules as the generic overload, for a type known only at run time.
        /// </summary>
        public static bool TryDeserialize(string json, Type type, out object result)
        {
            result = null;
            try
            {
                result = JsonConvert.DeserializeObject(json, type);
                return result != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
