namespace Asn1Codec
{
	public partial class JsonDocumentWriter
	{
		internal sealed class ScopeEntry
		{
			internal BigNumber Parent;

			internal bool IsRoot;
		}
	}
}
