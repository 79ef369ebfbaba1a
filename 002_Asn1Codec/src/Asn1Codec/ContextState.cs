namespace Asn1Codec
{
	/// <summary>
	/// An output stream that collects what is written in memory; O() gives the bytes written
	/// (the pages capture their output in one, the codecs write their results to one).
	/// </summary>
	internal sealed class ContextState : OutputStream
	{
		public ContextState()
		{
		}
	}
}
