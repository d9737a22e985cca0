/*
 * Parses JSON into tokens and converts them, reporting failure through a bool instead of an
 * exception.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Common
{
    public static class JTokenExtension
    {
        public static bool TryParse(string json, out JToken token)
        {
            try
            {
                // Any parse error, including null input, is caught and gives false with a null
                // token.
                token = JToken.Parse(json);
                return true;
            }
            catch (Exception)
            {
                token = null;
                return false;
            }
        }

        public static bool TryGetStrings(this JToken token, out string[] strings)
        {
            // Only a JSON array qualifies; an object or a scalar gives false. String items come
            // out without quotes, other scalars as their text, and nested objects as their JSON
            // text; for example ["a",1] gives "a" and "1".
            if (token is JArray jarray)
            {
                strings = jarray.Select(item => item.ToString()).ToArray();
                return true;
            }
            strings = null;
            return false;
        }

        /// <summary>
        /// Chains TryParse and TryGetStrings, so both invalid JSON and valid non-array JSON give
        /// false with a null array.
        /// </summary>
        public static bool TryParseStrings(string json, out string[] strings)
        {
            if (TryParse(json, out JToken token))
                return token.TryGetStrings(out strings);
            strings = null;
            return false;
        }

        public static bool TryToObject<T>(this JToken token, out T result)
        {
            try
            {
                // A conversion failure leaves result at the default of T and returns false.
                result = token.ToObject<T>();
                return true;
            }
            catch (Exception)
            {
                result = default;
                return false;
            }
        }
    }
}
