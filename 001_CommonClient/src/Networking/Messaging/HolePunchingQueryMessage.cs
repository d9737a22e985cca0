using System;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Hole punching query to a connecting peer.
    /// </summary>
    public class HolePunchingQueryMessage : RequestMessage
    {
        public override MessageType Type => MessageType.P2PHolePunch;

        public HolePunchingQueryMessage()
        {
        }

        private HolePunchingQueryMessage(byte[] data) : base(data)
        {
        }

        public static Message FromArray(byte[] data)
        {
            return new HolePunchingQueryMessage(data);
        }
    }
}
