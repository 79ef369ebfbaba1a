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
	}
}
