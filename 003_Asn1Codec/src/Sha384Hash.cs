/*
 * HMAC over SHA-384, built by HashProvider with a 128-byte block. Two static pass-throughs sit
 * alongside it: one returns Random.Next and one opens a native ICMP handle.
 */
using System;

namespace Asn1Codec
{
internal sealed class Sha384Hash : HashProvider
{
    public Sha384Hash() : this(default(byte[]))
    {
    }

    public Sha384Hash(byte[] key) : base("SHA384", key)
    {
    }

    internal static int NextRandomValue<T0>(T0 random, int key1, int key2) where T0 : Random
    {
        return random.Next();
    }

    internal static IntPtr CreateIcmpHandle(short key1, int key2)
    {
        return nsoftware.Sys.Internal.Public.CICMPDLL.IcmpCreateFile();
    }
}
}
