using System;

namespace Asn1Codec
{
	internal sealed partial class StoreEntry
	{
        internal static string GetMemberName<T0>(T0 c, int d, char e)
        where T0 : System.Reflection.MemberInfo
        {
            if (((d ^ e) - 30) == 0)
            {
                return c.Name;
            }
            return null;
        }

		/// <summary>Call proxy: writes one byte to the stream.</summary>
		internal static void WriteByteTo<T0>(T0 stream, byte value, int key1, int key2) where T0 : System.IO.Stream
		{
			stream.WriteByte(value);
		}
	}
}
