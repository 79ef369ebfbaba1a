/*
 * Declares a sealed TarHeader subclass that adds no members; each constructor passes its arguments
 * unchanged to the matching base constructor.
 */
namespace Asn1Codec
{
    internal sealed class NamedKey : TarHeader
    {
        public NamedKey()
        {
        }

        public NamedKey(string p) : base(p)
        {
        }

        public NamedKey(string p, string ac) : base(p, ac)
        {
        }

        public NamedKey(string p, StreamAdapter ac) : base(p, ac)
        {
        }
    }
}
