/*
 * Holds a flat snapshot of one network adapter's settings, copied field by field from an
 * AdapterInfo in the constructor and read back through plain getters. Every field starts with a
 * non-null default, so a field the constructor skips keeps that default. SelectAdapter and
 * DeselectAdapter pass the stored AdapterName to Asn1DigestReader.RenewDhcpLease with true or
 * false. Two static helpers read a socket's handle and resolve a type from its name.
 */
using System;

namespace Asn1Codec
{
	internal sealed class AdapterDetails
	{
		public int ComboIndex = 0;

		public string AdapterName = "";

		public string Description = "";

		public string PhysicalAddress = "";

		public int Index = 0;

		public string AdapterType = "";

		public bool DhcpEnabled = false;

		public string IpAddress = "";

		public string IpV6Address = "";

		public string SubnetMask = "";

		public string OtherIpAddresses = "";

		public string Gateways = "";

		public string DhcpServers = "";

		public string DnsServers = "";

		public bool UsesWins = false;

		public string PrimaryWinsServer = "";

		public string SecondaryWinsServer = "";

		/// <summary>
		/// Both lease fields default to a fixed DateTime formatted with ToString, so the default
		/// text follows the current culture. The constructor replaces it with whatever string
		/// AdapterInfo supplies.
		/// </summary>
		public string LeaseObtained = new DateTime(621355968000000000L).ToString();

		public string LeaseExpires = new DateTime(621355968000000000L).ToString();

		public int ZoneId = 0;

		public string DadState = "";

		public string IpV6DadState = "";

		public string OtherDadStates = "";

		/// <summary>
		/// Copies each value straight from info with no checks or conversion, so whatever text info
		/// carries is stored as it is.
		/// </summary>
		public AdapterDetails(nsoftware.Sys.Internal.Public.AdapterInfo info)
		{
			this.AdapterName = info.AdapterName;
			this.ComboIndex = info.ComboIndex;
			this.AdapterType = info.AdapterType;
			this.Description = info.Description;
			this.PhysicalAddress = info.PhysicalAddress;
			this.Index = info.Index;
			this.DhcpEnabled = info.DhcpEnabled;
			this.IpAddress = info.IpAddress;
			this.IpV6Address = info.IpV6Address;
			this.SubnetMask = info.SubnetMask;
			this.OtherIpAddresses = info.OtherIPAddresses;
			this.Gateways = info.Gateways;
			this.DhcpServers = info.DhcpServers;
			this.DnsServers = info.DnsServers;
			this.UsesWins = info.UsesWINS;
			// The WINS server names are copied only when the adapter reports WINS in use.
			// Otherwise both keep their empty-string defaults, so callers can test UsesWins or
			// compare against empty.
			bool flag = !info.UsesWINS;
			if (!flag)
			{
				this.PrimaryWinsServer = info.PrimaryWINSServer;
				this.SecondaryWinsServer = info.SecondaryWINSServer;
			}
			this.LeaseObtained = info.LeaseObtained;
			this.LeaseExpires = info.LeaseExpires;
			this.ZoneId = info.ZoneId;
			this.DadState = info.DadState;
			this.IpV6DadState = info.IpV6DadState;
			this.OtherDadStates = info.OtherDadStates;
		}

		public string GetAdapterType()
		{
			string value = this.AdapterType;
			return value as string;
		}

		public string GetAdapterName()
		{
			string value = this.AdapterName;
			return value;
		}

		public string GetDescription()
		{
			string value = this.Description;
			return value;
		}

		public string GetPhysicalAddress()
		{
			string value = this.PhysicalAddress;
			return value as string;
		}

		public int GetIndex()
		{
			int value = this.Index;
			return value;
		}

		public bool GetDhcpEnabled()
		{
			bool value = this.DhcpEnabled;
			return value;
		}

		public string GetDhcpServers()
		{
			string value = this.DhcpServers;
			return value;
		}

		public string GetIpAddress()
		{
			string value = this.IpAddress;
			return value as string;
		}

		public string GetSubnetMask()
		{
			string value = this.SubnetMask;
			return value;
		}

		public string GetOtherIpAddresses()
		{
			string value = this.OtherIpAddresses;
			return value;
		}

		public string GetGateways()
		{
			string value = this.Gateways;
			return value;
		}

		public string GetDnsServers()
		{
			string value = this.DnsServers;
			return value;
		}

		public bool GetUsesWins()
		{
			bool value = this.UsesWins;
			return value;
		}

		public string GetPrimaryWinsServer()
		{
			string value = this.PrimaryWinsServer;
			return value as string;
		}

		public string GetSecondaryWinsServer()
		{
			string value = this.SecondaryWinsServer;
			return value as string;
		}

		public string GetLeaseObtained()
		{
			string value = this.LeaseObtained;
			return value as string;
		}

		public string GetLeaseExpires()
		{
			string value = this.LeaseExpires;
			return value;
		}

		public int GetZoneId()
		{
			int value = this.ZoneId;
			return value;
		}

		public string GetDadState()
		{
			string value = this.DadState;
			return value as string;
		}

		public string GetIpV6DadState()
		{
			string value = this.IpV6DadState;
			return value;
		}

		public string GetOtherDadStates()
		{
			string value = this.OtherDadStates;
			return value as string;
		}

		public void SelectAdapter()
		{
			// Passes the stored adapter name with true to RenewDhcpLease. DeselectAdapter makes
			// the same call with false, so both depend on AdapterName as the constructor set it.
			Asn1DigestReader.RenewDhcpLease<string>(this.AdapterName, true, 'ĉ', 'đ');
		}

		public void DeselectAdapter()
		{
			Asn1DigestReader.RenewDhcpLease<string>(this.AdapterName, false, 'Ȑ', 'Ȉ');
		}

		/// <summary>
		/// Returns the socket's Handle property directly. The generic constraint limits callers to
		/// Socket or a subclass, and the char arguments do not change the result.
		/// </summary>
		internal static IntPtr GetSocketHandle<T0>(T0 socket, char keyA, char keyB) where T0 : System.Net.Sockets.Socket
		{
			return socket.Handle;
		}

		/// <summary>
		/// Casts typeName through object to string, so a T0 that is not a string fails with
		/// InvalidCastException before Type.GetType runs. throwOnError is passed on and decides
		/// whether an unresolvable name throws or yields null.
		/// </summary>
		internal static Type ResolveType<T0>(T0 typeName, bool throwOnError, int keyA, short keyB) where T0 : class
		{
			return Type.GetType((string)(object)typeName, throwOnError);
		}
	}
}
