using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>A peer of the direct connection and the state of its connection.</summary>
    public class Peer
    {
        public PeerInfo Info { get; set; }
        public PeerStatus Status { get; set; } = PeerStatus.Connecting;
        public DateTime HolePunchingStartTime { get; set; } = DateTime.UtcNow;
        public DateTime LastCommunicationTime { get; set; } = DateTime.UtcNow;
        public int ReConnectionTriesCount { get; set; }
    }
}
