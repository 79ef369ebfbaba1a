using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class SlidingWindow
	{
		/// <summary>
		/// MailSession's state: M is its SmtpMailer engine, x the listener its events go to
		/// (may be null).
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct G
		{
			internal SmtpMailer M;
			internal IRecordReader x;
		}
	}
}
