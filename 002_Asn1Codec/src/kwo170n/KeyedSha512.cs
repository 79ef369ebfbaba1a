/*
 * Passes "SHA512" and an optional key to RkX; the parameterless form passes a null key.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class KeyedSha512 : RkX
    {
        public KeyedSha512() : this((byte[]) null)
        {
        }

        public KeyedSha512(byte[] key) : base("SHA512", key)
        {
        }
    }
}
