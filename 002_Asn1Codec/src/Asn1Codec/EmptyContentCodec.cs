/*
 * Gives AsnPrimitive's coding its own type, adding nothing to it.
 */
namespace Asn1Codec
{
		internal sealed partial class EmptyContentCodec : AsnPrimitive
		{
				public EmptyContentCodec()
				{
				}
		}
}
