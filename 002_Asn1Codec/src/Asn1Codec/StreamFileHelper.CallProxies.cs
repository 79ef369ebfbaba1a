using System;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Asn1Codec
{
	internal sealed partial class StreamFileHelper
	{
		internal static int ReadBlock<T0>(T0 stream, byte[] buffer, int offset, int count, int first, short second) where T0 : Stream
		{
			return stream.Read(buffer, offset, count);
		}
	}
}
