using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// The JWE content encryption (RFC 7516, RFC 7518 section 5) of JweWriter: the content
    /// encryption key and the protected header of the BufferSet give the IV, ciphertext and tag
    /// (A128CBC-HS256, A192CBC-HS384, A256CBC-HS512, A128GCM, A192GCM, A256GCM); "zip":"DEF"
    /// deflates the plaintext first.
    /// </summary>
    internal sealed class ContentCipher
    {
        public void Encrypt(byte[] key, byte[] plaintext, BufferSet set)
        {
            CheckKey(key, set);
            if (set.Header.GetCompression() == "DEF")
            {
                plaintext = Deflate(plaintext);
            }
            byte[] aad = HeaderBytes(set);
            int enc = set.Header.GetContentEncryption();
            if (enc >= 3)
            {
                byte[] iv = CryptoHelper.GenerateRandomBytes(12);
                GcmBlockCipher gcm = new GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
                gcm.Init(true, new AeadParameters(new KeyParameter(key), 128, iv, aad));
                byte[] output = new byte[gcm.GetOutputSize(plaintext.Length)];
                int length = gcm.ProcessBytes(plaintext, 0, plaintext.Length, output, 0);
                length += gcm.DoFinal(output, length);
                set.Iv.SetData(iv);
                set.Payload.SetData(output, length - 16);
                set.Tag.SetData(gcm.GetMac());
            }
            else
            {
                byte[] iv = CryptoHelper.GenerateRandomBytes(16);
                byte[] cipher;
                using (Aes aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    cipher = aes.CreateEncryptor(EncryptionKey(key), iv).TransformFinalBlock(plaintext, 0, plaintext.Length);
                }
                set.Iv.SetData(iv);
                set.Payload.SetData(cipher);
                set.Tag.SetData(ComputeTag(key, aad, iv, cipher));
            }
        }

        public byte[] Decrypt(byte[] key, BufferSet set)
        {
            CheckKey(key, set);
            byte[] aad = HeaderBytes(set);
            byte[] iv = set.Iv.ToArray();
            byte[] cipher = set.Payload.ToArray();
            byte[] tag = set.Tag.ToArray();
            byte[] plaintext;
            int enc = set.Header.GetContentEncryption();
            if (enc >= 3)
            {
                GcmBlockCipher gcm = new GcmBlockCipher(new Org.BouncyCastle.Crypto.Engines.AesEngine());
                try
                {
                    gcm.Init(false, new AeadParameters(new KeyParameter(key), 128, iv, aad));
                    byte[] input = new byte[cipher.Length + tag.Length];
                    Buffer.BlockCopy(cipher, 0, input, 0, cipher.Length);
                    Buffer.BlockCopy(tag, 0, input, cipher.Length, tag.Length);
                    plaintext = new byte[gcm.GetOutputSize(input.Length)];
                    int length = gcm.ProcessBytes(input, 0, input.Length, plaintext, 0);
                    gcm.DoFinal(plaintext, length);
                }
                catch (Exception ex)
                {
                    throw new OpmlException(ex, 115, "Error decrypting: Authentication tag does not match.");
                }
            }
            else
            {
                byte[] expected = ComputeTag(key, aad, iv, cipher);
                int diff = expected.Length ^ tag.Length;
                for (int i = 0; i < expected.Length && i < tag.Length; i++)
                {
                    diff |= expected[i] ^ tag[i];
                }
                if (diff != 0)
                {
                    throw new OpmlException(115, "Error decrypting: Authentication tag does not match.");
                }
                try
                {
                    using (Aes aes = Aes.Create())
                    {
                        aes.Mode = CipherMode.CBC;
                        aes.Padding = PaddingMode.PKCS7;
                        plaintext = aes.CreateDecryptor(EncryptionKey(key), iv).TransformFinalBlock(cipher, 0, cipher.Length);
                    }
                }
                catch (CryptographicException ex)
                {
                    throw new OpmlException(ex, 115, "Error decrypting: " + ex.Message);
                }
            }
            if (set.Header.GetCompression() == "DEF")
            {
                plaintext = Inflate(plaintext);
            }
            return plaintext;
        }

        private static void CheckKey(byte[] key, BufferSet set)
        {
            if (key == null || key.Length != set.Header.GetKeyLength())
            {
                throw new OpmlException(106, "Invalid key size.");
            }
        }

        // The additional authenticated data: the ASCII of the encoded protected header.
        private static byte[] HeaderBytes(BufferSet set)
        {
            ByteBuffer3 header = new ByteBuffer3();
            set.Header.CopyTo(header);
            return header.ToArray();
        }

        // For the CBC-HMAC forms the first half of the key is the MAC key, the second the AES key.
        private static byte[] EncryptionKey(byte[] key)
        {
            byte[] result = new byte[key.Length / 2];
            Buffer.BlockCopy(key, key.Length / 2, result, 0, result.Length);
            return result;
        }

        private static byte[] ComputeTag(byte[] key, byte[] aad, byte[] iv, byte[] cipher)
        {
            int half = key.Length / 2;
            byte[] macKey = new byte[half];
            Buffer.BlockCopy(key, 0, macKey, 0, half);
            HMAC hmac = half == 16 ? (HMAC)new HMACSHA256(macKey) : half == 24 ? (HMAC)new HMACSHA384(macKey) : new HMACSHA512(macKey);
            long bits = (long)aad.Length * 8;
            byte[] length = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                length[i] = (byte)(bits >> (56 - 8 * i));
            }
            using (hmac)
            {
                hmac.TransformBlock(aad, 0, aad.Length, null, 0);
                hmac.TransformBlock(iv, 0, iv.Length, null, 0);
                hmac.TransformBlock(cipher, 0, cipher.Length, null, 0);
                hmac.TransformFinalBlock(length, 0, length.Length);
                byte[] tag = new byte[half];
                Buffer.BlockCopy(hmac.Hash, 0, tag, 0, half);
                return tag;
            }
        }

        private static byte[] Deflate(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        private static byte[] Inflate(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                inflate.CopyTo(output);
            }
            return output.ToArray();
        }
    }
}
