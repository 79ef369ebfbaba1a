namespace Asn1Codec
{
	internal sealed partial class SafeBag
	{
		internal sealed class ParseState
		{
			internal int Offset;

			internal int Count;
		}
	}
}
