/*
 * Gives AsnPrimitive's coding its own type, adding nothing to it.
 */
namespace Asn1Codec
{
		internal sealed class ContentInfoNullCodec : AsnPrimitive
		{
				public ContentInfoNullCodec()
				{
				}
		}
}
