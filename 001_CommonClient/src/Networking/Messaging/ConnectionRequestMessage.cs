using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Keep-alive request to a connected peer.
    /// </summary>
    public class ConnectionRequestMessage : RequestMessage
    {
        public override MessageType Type => MessageType.P2PKeepAlive;

        public ConnectionRequestMessage()
        {
        }

        private ConnectionRequestMessage(byte[] data) : base(data)
        {
        }

        public static Message FromArray(byte[] data)
        {
            return new ConnectionRequestMessage(data);
        }
    }
}
