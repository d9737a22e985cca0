/*
 * Problem record with lowercase property names type, title, status and traceId. Unlike
 * ProblemDetails, status is a plain int, so an unset status reads as 0.
 */
namespace Common.Types
{
    public class ProblemObject
    {
        private string _type;

        private string _title;

        private int _status;

        private string _traceId;

        public string type { get => _type; set => _type = value; }

        public string title { get => _title; set => _title = value; }

        public int status { get => _status; set => _status = value; }

        public string traceId { get => _traceId; set => _traceId = value; }
    }
}
