using static Common.Client.Models.ConnectionStatus;

namespace Common.Client.Models
{
    public class ConnectionResult
    {
        public ConnectionStatus Status { get; private set; }
        public string ErrorMessage { get; private set; }

        public ConnectionResult(ConnectionStatus status, string errorMessage = null)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }
    }
}
