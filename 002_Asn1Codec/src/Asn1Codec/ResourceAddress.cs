using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class ResourceAddress
	{
		internal string Origin = "";

		internal string FullAddress = "";

		internal string HostPart = "";

		internal string DomainPart = "";

		internal string PathPart = "";

		internal ResourceAddress(string address)
		{
			Parse(address, "", "");
		}

		internal ResourceAddress(string address, string defaultDomain)
		{
			Parse(address, defaultDomain, "");
		}

		internal ResourceAddress(string address, string defaultDomain, string defaultPath)
		{
			Parse(address, defaultDomain, defaultPath);
		}

		public void ResetFields()
		{
			PathPart = "";
			DomainPart = "";
			HostPart = "";
			FullAddress = "";
			Origin = "";
		}

		public void Parse(string address, string defaultDomain, string defaultPath)
		{
			ResetFields();
			// The first "/" splits off the path, so "a@b/c/d" gives path "c/d" and host "a@b"
			// before the "@" split. With no "/", the default path is used.
			int index = address.IndexOf("/", StringComparison.Ordinal);
			bool found = index >= 0;
			if (!found)
			{
				PathPart = defaultPath;
				HostPart = address;
			}
			else
			{
				PathPart = address.Substring(index + 1);
				HostPart = address.Substring(0, index);
			}
			// The "@" is looked for only in the part before the "/", so an "@" inside the path
			// never splits the domain.
			index = HostPart.IndexOf("@", StringComparison.Ordinal);
			found = index >= 0;
			if (!found)
			{
				DomainPart = defaultDomain;
			}
			else
			{
				DomainPart = HostPart.Substring(index + 1);
				HostPart = HostPart.Substring(0, index);
			}
			bool hasHost = HostPart.Length != 0;
			if (!hasHost)
			{
				// Origin drops the "@" when either side is empty: "b" gives origin "b" with an
				// empty host, and "a@" gives origin "a".
				Origin = DomainPart;
			}
			else
			{
				bool hasDomain = DomainPart.Length != 0;
				if (!hasDomain)
				{
					Origin = HostPart;
				}
				else
				{
					Origin = HostPart + "@" + DomainPart;
				}
			}
			bool hasPath = PathPart.Length != 0;
			if (hasPath)
			{
				FullAddress = Origin + "/" + PathPart;
			}
			else
			{
				FullAddress = Origin;
			}
		}

		public string GetAuthority()
		{
			string authority;
			bool hasHost = HostPart.Length != 0;
			if (!hasHost)
			{
				authority = DomainPart;
			}
			else
			{
				bool hasDomain = DomainPart.Length != 0;
				if (!hasDomain)
				{
					authority = HostPart;
				}
				else
				{
					authority = HostPart + "@" + DomainPart;
				}
			}
			return authority;
		}

		public string GetFullPath()
		{
			string authority = GetAuthority();
			string result;
			bool hasPath = PathPart.Length != 0;
			if (hasPath)
			{
				result = authority + "/" + PathPart;
			}
			else
			{
				result = authority;
			}
			return result;
		}

		/// <summary>
		/// Equality compares only Origin, so addresses that differ only in path are equal, and a
		/// plain string is compared against Origin as well.
		/// </summary>
		public override bool Equals(object other)
		{
			bool equal;
			if (other is ResourceAddress)
			{
				equal = Origin.Equals(((ResourceAddress)other).Origin);
			}
			else if (other is string)
			{
				equal = Origin.Equals((string)other);
			}
			else
			{
				equal = false;
			}
			return equal;
		}

		public override int GetHashCode()
		{
			// The hash comes from Origin, which Equals compares, so equal addresses hash alike.
			return Origin == null ? 0 : Origin.GetHashCode();
		}
	}
}
