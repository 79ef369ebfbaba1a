/*
 * Passes "SHA256" and an optional key to RkX; the parameterless form passes a null key.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class KeyedSha256 : RkX
    {
        public KeyedSha256() : this((byte[]) null)
        {
        }

        public KeyedSha256(byte[] key) : base("SHA256", key)
        {
        }
    }
}
