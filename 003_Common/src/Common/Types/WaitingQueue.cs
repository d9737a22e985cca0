/*
 * Holds an endpoint string, a string-to-string Headers dictionary and an interval in milliseconds.
 * Each starts at null or 0 until assigned.
 */
using System.Collections.Generic;

namespace Common.Types
{
    public class WaitingQueue
    {
        private string _endpoint;

        private Dictionary<string, string> _headers;

        private int _intervalMilliseconds;

        public string Endpoint { get => _endpoint; set => _endpoint = value; }

        public Dictionary<string, string> Headers { get => _headers; set => _headers = value; }

        public int IntervalMilliseconds { get => _intervalMilliseconds; set => _intervalMilliseconds = value; }
    }
}
