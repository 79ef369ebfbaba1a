using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// IP_OPTION_INFORMATION of ipexport.h, the options of an echo request.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ip_option_information
	{
		public byte Ttl;
		public byte Tos;
		public byte Flags;
		public byte OptionsSize;
		public IntPtr OptionsData;
	}

	/// <summary>
	/// ICMP_ECHO_REPLY of ipexport.h, one entry of the reply buffer IcmpSendEcho fills.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct icmp_echo_reply
	{
		public int Address;
		public int Status;
		public int RoundTripTime;
		public short DataSize;
		public short Reserved;
		public IntPtr Data;
		public ip_option_information Options;
	}
}
