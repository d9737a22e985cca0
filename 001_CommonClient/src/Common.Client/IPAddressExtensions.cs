/*
 * Derives subnet addresses by masking each byte. Broadcast ORs the address with the inverted mask,
 * and network ANDs it with the mask. Two addresses share a subnet when their network addresses are
 * equal. Both operands must have the same byte length, so mixing IPv4 and IPv6 throws
 * ArgumentException.
 */
using System;
using System.Net;

namespace Common.Client
{
	public static class IPAddressExtensions
	{
		public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
		{
			byte[] addressBytes = address.GetAddressBytes();
			byte[] maskBytes = subnetMask.GetAddressBytes();
			if (addressBytes.Length != maskBytes.Length)
			{
				throw new ArgumentException(a.bl.놙놟());
			}
			byte[] broadcastBytes = new byte[addressBytes.Length];
			for (int i = 0; i < broadcastBytes.Length; i++)
			{
				broadcastBytes[i] = (byte)(addressBytes[i] | (maskBytes[i] ^ 0xFF));
			}
			return new IPAddress(broadcastBytes);
		}

		public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
		{
			byte[] addressBytes = address.GetAddressBytes();
			byte[] maskBytes = subnetMask.GetAddressBytes();
			if (addressBytes.Length != maskBytes.Length)
			{
				throw new ArgumentException(a.bl.놙놟());
			}
			byte[] networkBytes = new byte[addressBytes.Length];
			for (int i = 0; i < networkBytes.Length; i++)
			{
				networkBytes[i] = (byte)(addressBytes[i] & maskBytes[i]);
			}
			return new IPAddress(networkBytes);
		}

		public static bool IsInSameSubnet(this IPAddress address, IPAddress otherAddress, IPAddress subnetMask)
		{
			IPAddress network1 = otherAddress.GetNetworkAddress(subnetMask);
			IPAddress network2 = address.GetNetworkAddress(subnetMask);
			return network1.Equals(network2);
		}
	}
}
