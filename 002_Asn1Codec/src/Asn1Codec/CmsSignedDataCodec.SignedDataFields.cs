namespace Asn1Codec
{
	internal sealed partial class CmsSignedDataCodec
	{
		internal sealed class SignedDataFields
		{
			internal string Thumbprint;
			internal string Subject;
			internal string Issuer;
			internal string Serial;
			internal string Signature;
			internal SessionHandler Key;
			internal bool IsValid;
			internal int Depth;
			internal string Label;
			internal int Mode;
			internal string Alias;
			internal string Description;
			internal int Offset;
			internal int Position;
			internal int Revision;
			internal int Limit;
			internal EntryList LeftNode;
			internal EntryList RightNode;
			internal string Cache;
			internal string Source;
			internal string Target;
			internal string Extra;
			internal string Format;
			internal string Tag;
			internal string Identifier;
			internal StringList Resolver;
		}
	}
}
