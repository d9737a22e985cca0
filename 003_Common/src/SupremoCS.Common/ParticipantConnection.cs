/*
 * Records one user's connection to a session: its duration and the times it connected and
 * disconnected.
 */
using Newtonsoft.Json;
using System;

namespace SupremoCS.Common
{
    public class ParticipantConnection
    {
        /// <summary>
        /// Newtonsoft skips SessionId when it writes JSON and when it reads it.
        /// </summary>
        [JsonIgnore]
        public int SessionId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }
        public double Duration { get; set; }
        public DateTime ConnectedAt { get; set; }
        public DateTime DisconnectedAt { get; set; }
    }
}
