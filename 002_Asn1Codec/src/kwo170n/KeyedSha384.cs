/*
 * Passes "SHA384" and an optional key to RkX; the parameterless form passes a null key.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class KeyedSha384 : RkX
    {
        public KeyedSha384() : this((byte[]) null)
        {
        }

        public KeyedSha384(byte[] key) : base("SHA384", key)
        {
        }
    }
}
