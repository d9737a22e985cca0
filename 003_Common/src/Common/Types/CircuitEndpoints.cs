/*
 * Plain holder for a remote support id with a host name and port; the strings start null and the
 * port starts at 0.
 */
namespace Common.Types
{
    public class CircuitEndpoints
    {
        public string RemoteSupportId { get => _remoteSupportId; set => _remoteSupportId = value; }

        public string Hostname { get => _hostname; set => _hostname = value; }

        public int Port { get => _port; set => _port = value; }

        private string _remoteSupportId;

        private string _hostname;

        private int _port;
    }
}
