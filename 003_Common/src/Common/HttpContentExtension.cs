/*
 * Reads HTTP content as text without letting an exception reach the caller.
 */
using System;
using System.Net.Http;

namespace Common
{
    public static class HttpContentExtension
    {
        public static bool TryReadAsString(this HttpContent content, out string text)
        {
            text = null;
            try
            {
                // Blocks the calling thread until the async read finishes; any failure leaves text
                // null and returns false.
                text = content.ReadAsStringAsync().GetAwaiter().GetResult();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
