/*
 * Pairs a signature GUID with a signature key string. They start as Guid.Empty and an empty string
 * until assigned.
 */
using System;

namespace Common.Types
{
    public class TrialTokenSignature
    {
        public Guid SignatureGuid { get => _signatureGuid; set => _signatureGuid = value; }

        public string SignatureKey { get => _signatureKey; set => _signatureKey = value; }

        private Guid _signatureGuid = Guid.Empty;

        private string _signatureKey = string.Empty;

        public TrialTokenSignature()
        {
        }
    }
}
