using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class RdnSequence
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct NameValuePair
		{
			internal string Type;

			internal string Value;
		}
	}
}
