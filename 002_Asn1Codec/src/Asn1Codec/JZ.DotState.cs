namespace Asn1Codec
{
	internal sealed partial class JZ
	{
		/// <summary>DotStuffedStreamReader's read state: K the read offset into its buffer, m the unread byte count, H true at the start of a line.</summary>
		internal sealed class DotState
		{
			internal int K;
			internal int m;
			internal bool H;
		}
	}
}
