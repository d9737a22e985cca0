using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xunit;

namespace Common.Client.Tests
{
    public class NetworkTests
    {
        [Fact]
        public async Task WakeOnLanSendsThreeMagicPacketsToABroadcastAddress()
        {
            List<string> macs = NetworkHelper.GetMacAddresses();
            string mac = macs.FirstOrDefault() ?? "0011223344AB";
            byte[] macBytes = NetworkHelper.HexToBytes(mac);
            byte[] expected = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(macBytes, 16).SelectMany(b => b)).ToArray();

            using var listener = new UdpClient(new IPEndPoint(IPAddress.Any, 9));
            Task sending = Task.Run(() => NetworkHelper.WakeOnLan("127.255.255.255", mac));
            for (int i = 0; i < 3; i++)
            {
                UdpReceiveResult received = await listener.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
                Assert.Equal(expected, received.Buffer);
            }
            await sending.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x10, 0xAB }, NetworkHelper.HexToBytes("00ff10AB"));
        }

        [Fact]
        public void GetMacAddressesListsTheEthernetAddressesAsPlainHex()
        {
            var ethernet = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .Select(n => n.GetPhysicalAddress().GetAddressBytes()).ToList();

            List<string> macs = NetworkHelper.GetMacAddresses();
            Assert.All(macs, mac =>
            {
                Assert.Matches("^[0-9A-F]{12}$", mac);
                Assert.Contains(ethernet, bytes => bytes.SequenceEqual(NetworkHelper.HexToBytes(mac)));
            });
        }

        [Theory]
        [InlineData("192.168.1.10", "255.255.255.0", "192.168.1.255", "192.168.1.0", "192.168.1.200", "192.168.2.10")]
        [InlineData("fd00::1:2", "ffff:ffff:ffff:ffff::", "fd00::ffff:ffff:ffff:ffff", "fd00::", "fd00::9", "fd01::1")]
        public void BroadcastNetworkAndSubnetFollowTheMask(string address, string mask, string broadcast, string network, string sameSubnet, string otherSubnet)
        {
            IPAddress ip = IPAddress.Parse(address), subnetMask = IPAddress.Parse(mask);
            Assert.Equal(IPAddress.Parse(broadcast), ip.GetBroadcastAddress(subnetMask));
            Assert.Equal(IPAddress.Parse(network), ip.GetNetworkAddress(subnetMask));
            Assert.True(IPAddress.Parse(sameSubnet).IsInSameSubnet(ip, subnetMask));
            Assert.False(IPAddress.Parse(otherSubnet).IsInSameSubnet(ip, subnetMask));
        }

        [Fact]
        public void AnIPv4AddressWithAnIPv6MaskIsRefused()
        {
            IPAddress ip = IPAddress.Parse("192.168.1.10"), mask = IPAddress.Parse("ffff:ffff::");
            Assert.Throws<ArgumentException>(() => ip.GetBroadcastAddress(mask));
            Assert.Throws<ArgumentException>(() => ip.GetNetworkAddress(mask));
            Assert.Throws<ArgumentException>(() => ip.IsInSameSubnet(IPAddress.Parse("192.168.1.11"), mask));
        }
    }
}
