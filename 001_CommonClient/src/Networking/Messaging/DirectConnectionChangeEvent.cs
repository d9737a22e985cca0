using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>A change of a peer's direct connection and its reason.</summary>
    public class DirectConnectionChangeEvent
    {
        public PeerInfo PeerInfo { get; set; }
        public DirectConnectionStatus ConnectionStatus { get; set; }
        public DirectConnectionStatusChangeReason Reason { get; set; }
    }
}
