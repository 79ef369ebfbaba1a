using MelmeTro.OdataOps;

namespace Asn1Codec
{
	internal sealed partial class Rc4Generator
	{
		internal sealed class Handle
		{
			internal int Position;
			
			internal FormatContext Owner;						
		}
	}
}
