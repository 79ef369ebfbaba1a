/*
 * Binds the keyed hash base to "SHA224", with an optional key that is null by default.
 */
namespace Ciphers
{
    internal sealed class Sha224Hash : KeyedHashBase
    {
        public Sha224Hash() : this(null) { }

        public Sha224Hash(byte[] b) : base("SHA224", b) { }
    }
}
