namespace Asn1Codec
{
	public partial class XPathTreeBuilder
	{
		internal sealed class PathSegment
		{
			internal int Position;
			internal string Label;
			internal TypedList<SchemaCache> Children;

			internal PathSegment()
			{
			}
		}
	}
}
