using System;
using System.Collections.Generic;
using Common.Types;

namespace SupremoCS.Common
{
    public class Session : IIdentifiable
    {
        public int Id { get; set; }
        public int SuffixId { get; set; }
        public string RemoteSupportId { get; set; }
        public double Duration { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime EndedAt { get; set; }
        public string Comment { get; set; }
        public List<ParticipantConnection> ParticipantConnections { get; set; } = new List<ParticipantConnection>();
        public string ParticipantNames { get; set; }
    }
}
