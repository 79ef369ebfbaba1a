/*
 * Implements StreamCodec by forwarding writes to BufferHelper.F and reads to BufferHelper.Gs, plus
 * static helpers for a LiteralControl's text and an SMIMECryptProv handle.
 */
using System;
using System.Web.UI;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class BufferedCodec : StreamCodec
	{
		public override void WriteBlock(long value, byte[] buffer, int offset, int count)
		{
			BufferHelper.F(value, buffer, offset, count);
		}

		public override long ReadValue(byte[] buffer, int offset, int count)
		{
			return BufferHelper.Gs(buffer, offset, count);
		}

		internal static string ExtractText<T0>(T0 control, char firstKey, char secondKey) where T0 : LiteralControl
		{
			object result = null;
			// Text is read only when the keys XOR to 25; otherwise null is returned.
			if ((secondKey ^ firstKey) - 25 == 0)
			{
				result = control.Text;
			}
			return (string)result;
		}

		internal static IntPtr DerefHandle<T0>(T0 provider, int firstKey, char secondKey) where T0 : SMIMECryptProv
		{
			return provider.Deref();
		}
	}
}
