/*
 * Wake-on-LAN options, enabled by default, with IP and MAC addresses.
 */
namespace SupremoCS.Common
{
    public class WakeOnLanSettings
    {
        public bool IsEnabled { get; set; } = true;
        public string IpAddress { get; set; }
        public string MacAddresses { get; set; }
    }
}
