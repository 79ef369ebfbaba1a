/*
 * A CipherEngine that passes listener and owner to its base constructor, with the fixed value 4.
 */
namespace Asn1Codec
{
	internal sealed class HashWriter : CipherEngine
	{
		public HashWriter(object listener, object owner) : base(listener, owner, 4)
		{
		}
	}
}
