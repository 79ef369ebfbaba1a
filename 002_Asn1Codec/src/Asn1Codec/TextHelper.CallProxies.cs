namespace Asn1Codec
{
	internal sealed partial class TextHelper
	{
		internal static int GetCount<T0>(T0 c, char d, int e) where T0 : System.Collections.Specialized.NameObjectCollectionBase
		{
			return c.Count;
		}
	}
}
