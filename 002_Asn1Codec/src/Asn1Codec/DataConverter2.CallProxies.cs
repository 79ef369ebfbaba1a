using System;
using System.Collections;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public partial class DataConverter2
	{
		/// <summary>Call proxy: the number of entries in a table.</summary>
		internal static int CountEntries<T0>(T0 table, int key1, int key2) where T0 : Hashtable
		{
			return table.Count;
		}

		/// <summary>Call proxy: the TrustStatus of a CERT_CHAIN_CONTEXT, which follows its cbSize.</summary>
		internal static CERT_TRUST_STATUS ReadTrustStatus(IntPtr chainContext, char key1, int key2)
		{
			return (CERT_TRUST_STATUS)Marshal.PtrToStructure(new IntPtr(chainContext.ToInt64() + 4), typeof(CERT_TRUST_STATUS));
		}
	}
}
