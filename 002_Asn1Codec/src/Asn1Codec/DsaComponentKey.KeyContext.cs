namespace Asn1Codec
{
	internal sealed partial class DsaComponentKey
	{
		internal sealed class KeyContext
		{
			internal PathNode2 Context;
			internal FormatParser Primary;
			internal FormatParser Secondary;
			internal string Name;
			internal string Tag;
		}
	}
}
