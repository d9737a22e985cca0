/*
 * Lists Ethernet MAC addresses as sorted uppercase hex strings, sends Wake-on-LAN magic packets
 * and converts hex text to bytes. WakeOnLan parses its MAC through HexToBytes, so it needs plain
 * hex without separators, which is the form GetMacAddresses returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace Common.Client
{
	public static class NetworkHelper
	{
		private static readonly ILog log = LogManager.GetLogger(a.bl.놙뇗());

		public static List<string> GetMacAddresses()
		{
			List<string> addresses = new List<string>();
			IEnumerable<NetworkInterface> ethernetInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(networkInterface => networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
			foreach (NetworkInterface ethernetInterface in ethernetInterfaces)
			{
				string address = a.bl.놥();
				byte[] addressBytes = ethernetInterface.GetPhysicalAddress().GetAddressBytes();
				for (int i = 0; i < addressBytes.Length; i++)
				{
					address += string.Format(a.bl.놙놀(), addressBytes[i].ToString(a.bl.놙뇢()));
					if (i != addressBytes.Length - 1)
					{
						address += a.bl.놙놏();
					}
				}
				address = address.ToUpperInvariant();
				// Skips interfaces with no address, plus the all-zero and all-F 12-digit values.
				if (!string.IsNullOrEmpty(address) && !a.bl.놙뇀().Equals(address) && !a.bl.놙놐().Equals(address))
				{
					addresses.Add(address);
				}
			}
			addresses.Sort();
			return addresses;
		}

		public static void WakeOnLan(string broadcastAddress, string macAddress, AddressFamily family = AddressFamily.InterNetwork)
		{
			try
			{
				byte[] macBytes = HexToBytes(macAddress);
				// The packet is six 0xFF bytes followed by the MAC sixteen times: 6 + 16 × 6 = 102
				// bytes for a 6-byte MAC.
				IEnumerable<byte> header = Enumerable.Repeat<byte>(byte.MaxValue, 6);
				IEnumerable<byte> body = Enumerable.Repeat(macBytes, 16).SelectMany(bytes => bytes);
				byte[] packet = header.Concat(body).ToArray();
				using (UdpClient client = new UdpClient(family) { EnableBroadcast = true })
				{
					IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(broadcastAddress), 9);
					// Sends to UDP port 9 three times, one second apart, so the call blocks about
					// three seconds; any error is logged, not thrown.
					for (int attempt = 0; attempt < 3; attempt++)
					{
						Task.Run(() => client.SendAsync(packet, packet.Length, endPoint)).Wait();
						Thread.Sleep(1000);
					}
				}
			}
			catch (Exception exception)
			{
				log.Error(a.bl.놙놔(), exception);
			}
		}

		/// <summary>
		/// Reads two hex digits per byte; "001A" gives {0x00, 0x1A}. Odd-length input throws at its
		/// last digit, and non-hex text throws FormatException.
		/// </summary>
		public static byte[] HexToBytes(string hex)
		{
			int length = hex.Length;
			byte[] bytes = new byte[length / 2];
			for (int i = 0; i < length; i += 2)
			{
				bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}
			return bytes;
		}
	}
}
