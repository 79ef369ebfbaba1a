/*
 * Holds one private-key bag read from a PKCS#12 store: its local key ID, friendly name and
 * encrypted key.
 */
using System.Runtime.InteropServices;

namespace Ciphers
{
	internal sealed class KeyEntry
	{
		internal string Alias = "";
		
		internal string FriendlyName = "";
		
		internal SystemInfoHelper PrivateKey = null;

		public KeyEntry()
		{
		}
		
		[StructLayout(LayoutKind.Auto)]
		internal struct KeyBlob
		{
			internal byte[] Bytes;
		}
	}
}
