using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	sealed partial class HmacMd5
	{
		/// <summary>
		/// After a record is decrypted in place: its plaintext (the DATA buffer) is moved to offset,
		/// which then passes it, and the bytes not yet decrypted (the EXTRA buffer) follow; length
		/// ends after them.
		/// </summary>
		internal static unsafe void LocateDataBlocks(byte[] buffer, SecBuffer[] packets, ref int offset, ref int length, int key1, int key2)
		{
			fixed (byte* start = buffer)
			{
				int end = offset;
				for (int i = 1; i < packets.Length; i++)
				{
					if (packets[i].BufferType == 1 && packets[i].cbBuffer > 0)
					{
						NativeMethods.CopyMemory(start + end, packets[i].pvBuffer, packets[i].cbBuffer);
						end += packets[i].cbBuffer;
					}
				}
				int extra = 0;
				for (int i = 1; i < packets.Length; i++)
				{
					if (packets[i].BufferType == 5 && packets[i].cbBuffer > 0)
					{
						extra = packets[i].cbBuffer;
						NativeMethods.CopyMemory(start + end, packets[i].pvBuffer, extra);
					}
				}
				offset = end;
				length = end + extra;
			}
		}
	}
}
