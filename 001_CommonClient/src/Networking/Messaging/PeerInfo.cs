using System;
using System.Net;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// What a peer needs to reach another one directly: its addresses and ports, the key its messages are
    /// encrypted with and the client id the relay assigned to it.
    /// </summary>
    public class PeerInfo
    {
        public IPAddress PublicIpAddress { get; set; }
        public int PublicPort { get; set; }
        public IPAddress LocalIpAddress { get; set; }
        public int LocalPort { get; set; }
        public string PublicKey { get; set; }
        public Guid ClientId { get; set; }

        public PeerInfo(IPAddress publicIpAddress, int publicPort, IPAddress localIpAddress, int localPort, string publicKey, Guid? clientId)
        {
            PublicIpAddress = publicIpAddress;
            PublicPort = publicPort;
            LocalIpAddress = localIpAddress;
            LocalPort = localPort;
            PublicKey = publicKey;
            ClientId = clientId ?? Guid.Empty;
        }

        public override string ToString()
        {
            return $"{ClientId} (public {PublicIpAddress}:{PublicPort}, local {LocalIpAddress}:{LocalPort})";
        }
    }
}
