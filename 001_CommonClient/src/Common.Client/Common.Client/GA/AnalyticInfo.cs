using System;
using System.Net;
using RalvaTia.ClientAmo.Properties;

namespace Common.Client.Function
{
    public class AnalyticInfo
    {
        //Google analytic constants
        public const string GA_METRIC_FPS = "remotesupport.viewer.fps";
        public const string GA_METRIC_DISPLAY_NAME_FPS = "remote support viewer fps";
        public const string GA_METRIC_UNIT_FPS = "1";
        public const string GA_METRIC_LATENCY = "remotesupport.viewer.latency";
        public const string GA_METRIC_DISPLAY_NAME_LATENCY = "remote support viewer latency";
        public const string GA_METRIC_UNIT_LATENCY = "ms";
        public const string GA_METRIC_FRAME_DROPPED = "remotesupport.viewer.framedrop";
        public const string GA_METRIC_DISPLAY_NAME_FRAME_DROPPED = "remote support viewer frame dropped";
        public const string GA_METRIC_UNIT_FRAME_DROPPED = "1";
        public const string GA_METRIC_SESSION = "remotesupport.viewer.session";
        public const string GA_METRIC_DISPLAY_NAME_SESSION = "remote support viewer session count";
        public const string GA_METRIC_UNIT_SESSION = "1";

        //analytic info
        public int fps { get; set; } = 0;
        public int latency { get; set; } = 0;
        public int frameDrop { get; set; } = 0;
        public int session { get; set; } = 1;
        public string relay { get; set; } = Strings.Common_IsEmpty_Query;
        public string relay_address
        {
            get
            {
                if (relay != null && (relay.StartsWith(Strings.RelayPrefix, StringComparison.CurrentCultureIgnoreCase) || relay.StartsWith(Strings.RelayPerStunanyPrefix, StringComparison.CurrentCultureIgnoreCase)))
                {
                    return relay.Substring(2);
                }

                return relay;
            }
        }

        public string relay_ab
        {
            get
            {
                if (relay != null && (relay.StartsWith(Strings.RelayPrefix, StringComparison.CurrentCultureIgnoreCase) || relay.StartsWith(Strings.RelayPerStunanyPrefix, StringComparison.CurrentCultureIgnoreCase)))
                {
                    return relay.Substring(0, 1);
                }

                return relay;
            }
        }
        public string videoquality { get; set; } = Strings.Common_IsEmpty_Query;
        public string resolution { get; set; } = Strings.Common_IsEmpty_Query;
        public bool p2p { get; set; } = false;
        public bool uac { get; set; } = false;
        public string roomId { get; set; } = Strings.Common_IsEmpty_Query;
        public string viewerId { get; set; } = Strings.Common_IsEmpty_Query;
        public IPAddress viewerIp { get; set; } = null;
        public IPAddress roomIp { get; set; } = null;
        public string viewerSubscriptionKey { get; set; } = Strings.Common_IsEmpty_Query;
    }
}
