/*
 * Wraps HttpClient calls so that any thrown exception comes back as the error side of a Result
 * instead of escaping to the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using SupremoCS.Common;

namespace Common
{
    public static class HttpClientExtension
    {
        /// <summary>
        /// The response and the caught exception both convert implicitly into Result. A response
        /// with an error status code does not throw, so it comes back on the success side and the
        /// caller still has to check its status.
        /// </summary>
        public static async Task<Result<HttpResponseMessage, Exception>> TryPostAsync(
            this HttpClient client,
            string url,
            HttpContent content)
        {
            try
            {
                return await client.PostAsync(url, content);
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Timeouts and cancellations surface as exceptions here too, so they end up on the error
        /// side.
        /// </summary>
        public static async Task<Result<HttpResponseMessage, Exception>> TryGetAsync(this HttpClient client, string url)
        {
            try
            {
                return await client.GetAsync(url);
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// The request message is passed through as given; the catch covers both sending and any
        /// failure while awaiting the response.
        /// </summary>
        public static async Task<Result<HttpResponseMessage, Exception>> TrySendAsync(
            this HttpClient client,
            HttpRequestMessage request)
        {
            try
            {
                return await client.SendAsync(request);
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
