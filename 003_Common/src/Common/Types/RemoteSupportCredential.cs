/*
 * Carries a remote support id, a trial start time and relay locations. NearestRelays is a
 * string-to-int dictionary that the Obsolete messages name as the replacement for the single
 * RelayAddress and RelayPort pair.
 */
using System;
using System.Collections.Generic;

namespace Common.Types
{
    public class RemoteSupportCredential
    {
        private string _remoteSupportId;

        private Dictionary<string, int> _nearestRelays;

        private DateTime _trialStartedAt;

        private string _relayAddress;

        private int _relayPort;

        public string RemoteSupportId { get => _remoteSupportId; set => _remoteSupportId = value; }

        public Dictionary<string, int> NearestRelays { get => _nearestRelays; set => _nearestRelays = value; }

        public DateTime TrialStartedAt { get => _trialStartedAt; set => _trialStartedAt = value; }

        /// <summary>
        /// Obsolete without the error flag still lets callers read and write this property; each
        /// use only raises a warning.
        /// </summary>
        [Obsolete("RelayAddress is deprecated. Use NearestRelays instead")]
        public string RelayAddress { get => _relayAddress; set => _relayAddress = value; }

        [Obsolete("RelayPort is deprecated. Use NearestRelays instead")]
        public int RelayPort { get => _relayPort; set => _relayPort = value; }
    }
}
