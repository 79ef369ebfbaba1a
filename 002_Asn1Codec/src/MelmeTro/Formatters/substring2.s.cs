namespace MelmeTro.Formatters
{
	internal static partial class substring2
	{
		/// <summary>
		/// An inflating stream's scratch state (Asn1Codec.InflaterStream): the one-byte buffer of
		/// its single-byte read (M) and whether the end of the input has been marked (U).
		/// </summary>
		internal sealed class s
		{
			internal byte[] M;
			internal bool U;
		}
	}
}
