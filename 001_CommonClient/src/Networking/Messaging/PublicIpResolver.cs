using System.Net;
using System.Threading.Tasks;
using Common.Client;

namespace Common.Client.Networking.Messaging
{
    /// <summary>This machine's public address as the API server sees it; IPAddress.None when it cannot be learnt.</summary>
    public static class PublicIpResolver
    {
        public static async Task<IPAddress> GetPublicIpAddressAsync()
        {
            return await ServerClient.GetPublicAddressAsync() ?? IPAddress.None;
        }
    }
}
