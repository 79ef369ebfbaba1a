using System.Text;

namespace Asn1Codec
{
	internal sealed partial class CronMoment
	{
		/// <summary>Call proxy: bytes decoded in an encoding.</summary>
		internal static string DecodeText(Encoding encoding, byte[] bytes)
		{
			return encoding.GetString(bytes);
		}

		internal static string DecodeText<T0>(T0 encoding, byte[] bytes, int key1, int key2) where T0 : Encoding
		{
			return encoding.GetString(bytes);
		}
	}
}
