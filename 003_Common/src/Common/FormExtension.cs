/*
 * Merges extra parameters into the query string of a URL.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Common
{
    public static class FormExtension
    {
        public static string AddQuery(string url, NameValueCollection parameters)
        {
            UriBuilder builder = new UriBuilder(url);
            // Existing parameters are kept; a parameter given again replaces the old value instead
            // of adding a second one. query.ToString() re-encodes the values when the URL is
            // rebuilt.
            NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);
            foreach (string key in parameters.AllKeys)
                query[key] = parameters[key];
            builder.Query = query.ToString();
            return builder.ToString();
        }
    }
}
