/*
 * Holds a port number and a resolved flag, plus static helpers that read IPHostEntry.HostName, set
 * a RASENTRYNAME pointer, or call Kerberos.SetProtocol. The helpers do not read their trailing
 * numeric parameters.
 */
using System;
using System.Net;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{

	internal sealed class HostLookup
	{
		internal HostLookup(int port)
		{
			this.Port = port;
		}

		internal static string GetHostName<T0>(T0 entry, int unused, char unused2) where T0 : IPHostEntry
		{
			return entry.HostName;
		}

		internal static void SetEntryPointer<T0>(T0 entry, IntPtr pointer, short unused, short unused2) where T0 : nsoftware.Sys.Internal.Public.RASENTRYNAME
		{
			entry.ptr = pointer;
		}

		internal static void ApplyProtocol<T0, T1>(T0 kerberos, T1 protocol, short unused, short unused2) where T0 : nsoftware.Sys.Internal.Public.Kerberos where T1 : class
		{
			// The cast throws InvalidCastException when protocol is not a string; null passes
			// through.
			kerberos.SetProtocol((string)(object)protocol);
		}

		internal int Port;

		internal bool IsResolved = false;

	}
}
