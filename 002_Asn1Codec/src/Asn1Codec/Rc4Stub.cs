/*
 * Every RC4 entry point here throws a plain Exception saying RC4 needs UseCryptoAPI, without
 * touching its arguments. Callers get that exception instead of a result, whichever of the five
 * methods they call.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class Rc4Stub
    {
        public static byte[] EncryptRc4(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static byte[] DecryptRc4(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static void EncryptRc4Stream(byte[] prefix, OutputStream input, OutputStream output, byte[] key, HashAlgorithm[] hashes)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static void DecryptRc4Stream(OutputStream input, OutputStream output, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }

        public static int GetRc4KeyLength(byte[] data, byte[] key)
        {
            throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
        }
    }
}
