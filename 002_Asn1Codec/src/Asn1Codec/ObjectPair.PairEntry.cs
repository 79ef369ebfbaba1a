namespace Asn1Codec
{
	internal partial class ObjectPair
	{
		/// <summary>A key, a value and an index: the name, value and direction of a parameter.</summary>
		internal sealed class PairEntry
		{
			internal string Key;
			internal object Value;
			internal int Index;
		}
	}
}
