using System.Net;
using System.Security.Authentication;

namespace Common.Client.Abstractions {
    public static class NetworkSecurityProtocols {
        public const SecurityProtocolType Preferred = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Fallback = SecurityProtocolType.Tls11;
        public const SecurityProtocolType SystemDefault = 0;
    }

    public static class SslProtocolVersions {
        public const SslProtocols Preferred = SslProtocols.Tls12;
        public const SslProtocols Fallback = SslProtocols.Tls11;
    }
}
