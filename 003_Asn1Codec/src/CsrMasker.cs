namespace Asn1Codec {
internal sealed class CsrMasker : SmallKeyCipher {
    internal static void XorWithMask(byte[] data, Rc4Generator generator) {

        System.Array mask = new byte[data.Length];
        // The mask comes from the generator's keystream, so the same seeded state reproduces it.
        AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(generator, mask as byte[], (char)333, 379);
        // XOR is its own inverse; masking twice with identically seeded generators restores the
        // data.
        for (int i = 0; i < data.Length; i++)
            data[i] ^= ((byte[])mask)[i];
    }

    internal static void ApplyMask(byte[] data, Rc4Generator generator) {
        XorWithMask(data, generator);
    }

    public CsrMasker() {
    }
}
}
