/*
 * Decrypts an AES-CBC encrypted stream whose header holds a salt, a wrapped key and a verification
 * block. The constructor reads the header fields in order from the input. It hashes the password
 * and expands the hash with DeriveKey, then uses the result to unwrap the key. The data key is
 * derived from the salt and the unwrapped key. Read and ReadByte then serve plaintext from a
 * buffer that FillBuffer refills in 64 KiB ciphertext chunks. FillBuffer switches to the
 * final-block transform once its byte count reaches the ciphertext length worked out from the
 * header.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class AesDecryptStream2 : OutputStream
    {
        /// <summary>
        /// c is the encrypted input and d the password bytes. p is a total length; the header sizes
        /// are subtracted from it to get the ciphertext length that FillBuffer waits for.
        /// </summary>
        public AesDecryptStream2(OutputStream c, byte[] d, long p)
        {
            this.session = new Keccak256Hash.CipherSession();
            this.session.Algorithm = null;
            this.transform = null;
            long x = 0L;
            this.session.Offset = x;
            this.L = 0;
            this.E = 0;
            this.session.Count = 0;
            this.S = null;
            // Every exception raised in this block comes out as error 199, including the 702
            // exception for an unset flag bit.
            try
            {
                this.session.Key = c;
                this.session.Offset = p;
                // This first field sizes salt, which is later passed to DecryptWith and used as
                // the IV for CreateDecryptor.
                int iterations = this.ReadUInt16();
                byte[] salt = new byte[iterations];
                c.Read(salt, 0, salt.Length);

                int IdentityLen = this.ReadInt32();
                // Offset becomes p minus the 2-byte and 4-byte length fields, the salt and the
                // IdentityLen block. Example: p = 1000 with a 16-byte salt and IdentityLen 50
                // leaves 1000 - 72 = 928 ciphertext bytes.
                this.session.Offset -= (long)(6 + iterations + IdentityLen);
                int headerField = this.ReadUInt16();
                int MacIVLen = this.ReadUInt16();
                // EncKeyLength is a bit count; EncKeyLength / 8 bytes of each derived key are
                // kept, so 256 keeps 32.
                int EncKeyLength = this.ReadUInt16();
                int flags = this.ReadUInt16();
                // Only headers with bit 0 of flags set are accepted.
                bool cre = (flags & 1) == 1;
                if (!cre)
                {
                    throw new MimeCodecException(702, "Not implemented.");
                }
                int encryptedEncryptionKeyLength = this.ReadUInt16();
                byte[] encryptedEncryptionKey = new byte[encryptedEncryptionKeyLength];
                c.Read(encryptedEncryptionKey, 0, encryptedEncryptionKey.Length);
                byte[] IdentityHeader = new byte[4];
                c.Read(IdentityHeader, 0, IdentityHeader.Length);
                int HmacLength = this.ReadUInt16();
                byte[] HmacHash = new byte[HmacLength];
                c.Read(HmacHash, 0, HmacHash.Length);

                // The password is hashed into passwordHash and expanded by DeriveKey. The leading
                // bytes of the result build a CBC decryptor, which unwraps encryptedEncryptionKey
                // in one final-block call.
                this.session.Algorithm = (SymmetricAlgorithm)CryptoHelper3.CreateSymmetricAlgorithm("aes");
                CryptoHelper3.SetCipherMode(this.session.Algorithm, CipherMode.CBC);
                FeedIdHasher ius = new FeedIdHasher();
                HashDigestField.InitializeHash<HashAlgorithm>(ius, 917, 'ψ');
                MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(ius, d, 0, d.Length, 921, 1003);

                byte[] passwordHash = CacheEntry3.ComputeHash<HashAlgorithm>(ius, 'ɣ', 512);
                byte[] k = PemEncodingHelper.CopyRange(this.DeriveKey(passwordHash), 0, EncKeyLength / 8);
                this.transform = FeedRequestHandler.DecryptWith(this.session.Algorithm, k, salt, 885, 778);
                byte[] bytes = this.transform.TransformFinalBlock(encryptedEncryptionKey, 0, encryptedEncryptionKey.Length);
                // The data key comes from hashing salt followed by the unwrapped key minus its
                // last 16 bytes, then expanding that hash the same way.
                HashDigestField.InitializeHash<HashAlgorithm>(ius, 187, 'æ');
                CacheEntry4.TransformBlocks<HashAlgorithm>(ius, salt, 0, salt.Length, salt, 0, '*', 89);
                MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(ius, bytes, 0, bytes.Length - 16, 113, 3);

                byte[] keyHash = CacheEntry3.ComputeHash<HashAlgorithm>(ius, 'ȓ', 624);
                byte[] x2 = PemEncodingHelper.CopyRange(this.DeriveKey(keyHash), 0, EncKeyLength / 8);
                // The data transform keeps its CBC state between calls. Decrypting HmacHash in
                // place here therefore advances the chain before FillBuffer decrypts the first
                // data chunk.
                this.transform = this.session.Algorithm.CreateDecryptor(x2, salt);
                this.transform.TransformBlock(HmacHash, 0, HmacHash.Length, HmacHash, 0);
            }
            catch (Exception)
            {
                throw new MimeCodecException(199, "Error creating keys.");
            }
        }

        /// <summary>
        /// Builds two digests and writes them back to back: one of a 64-byte block of 54s with c
        /// XORed in, and one of a block of 92s with c XORed in. Only the first 64 bytes of c are
        /// mixed in. The result is 2 × c.Length bytes, so each digest must be no longer than c. A
        /// longer digest overruns the array and surfaces as error 199. Example: a 20-byte c yields
        /// 40 bytes, and a 128-bit EncKeyLength takes the first 16.
        /// </summary>
        private byte[] DeriveKey(byte[] c)
        {
            byte[] array = new byte[c.Length * 2];
            try
            {
                byte[] array2 = new byte[64];
                for (int i = 0; i < array2.Length; ++i)
                {
                    array2[i] = 54;
                    if (i < c.Length)
                    {
                        array2[i] ^= c[i];
                    }
                }
                FeedIdHasher ius = new FeedIdHasher();
                byte[] x = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(ius, array2, 694, 700);
                for (int k = 0; k < x.Length; ++k)
                {
                    array[k] = x[k];
                }
                array2 = new byte[64];
                for (int j = 0; j < array2.Length; ++j)
                {
                    array2[j] = 92;
                    if (j < c.Length)
                    {
                        array2[j] ^= c[j];
                    }
                }
                byte[] c2 = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(ius, array2, 165, 175);
                for (int l = 0; l < c2.Length; ++l)
                {
                    array[x.Length + l] = c2[l];
                }
            }
            catch (Exception)
            {
                throw new MimeCodecException(199, "Error creating keys.");
            }
            byte[] array3 = array;
            return array3;
        }

        private int ReadUInt16()
        {
            int num = this.ReadLittleEndian(2);
            int result = num;
            return result;
        }

        private int ReadInt32()
        {
            int num = this.ReadLittleEndian(4);
            int result = num;
            return result;
        }

        /// <summary>
        /// Reads c bytes one at a time and combines them least significant first. End of stream
        /// raises IOException, which the constructor turns into error 199.
        /// </summary>
        private int ReadLittleEndian(int c)
        {
            byte[] array = new byte[c];
            for (int i = 0; i < c; i++)
            {
                int num = this.session.Key.ReadByte();
                if (num == -1)
                {
                    throw new IOException("Could not read from underlying input stream.");
                }
                array[i] = (byte)num;
            }
            int result = this.ToInt32LittleEndian(array, 0, c);
            return result;
        }

        /// <summary>
        /// Folds p bytes starting at offset d, working from the last byte down. Example: bytes 0x10
        /// 0x01 give 0x0110 = 272. Four bytes with the top bit set come out negative.
        /// </summary>
        private int ToInt32LittleEndian(byte[] c, int d, int p)
        {
            int num = 0;
            for (int i = p - 1; i >= 0; i--)
            {
                num = (num << 8) + ((int)c[d + i] & 255);
            }
            int result = num;
            return result;
        }

        /// <summary>
        /// Copies bytes from ReadByte until p bytes are copied or the plaintext ends, and returns
        /// the count; 0 means end of stream.
        /// </summary>
        public override int Read(byte[] c, int d, int p)
        {
            int i;
            for (i = 0; i < p; i++)
            {
                int num = this.ReadByte();
                if (num == -1)
                {
                    break;
                }
                c[d + i] = (byte)num;
            }
            int result = i;
            return result;
        }

        /// <summary>
        /// E is the next position in S and L the number of valid bytes there. When E reaches L,
        /// FillBuffer is asked for more, and -1 is returned if it has none.
        /// </summary>
        public override int ReadByte()
        {
            int result;
            if (this.E >= this.L)
            {
                this.E = 0;
                if (!this.FillBuffer())
                {
                    result = -1;
                    return result;
                }
            }
            byte[] s = this.S;
            int e = this.E;
            this.E = e + 1;
            result = ((int)s[e] & 255);
            return result;
        }

        /// <summary>
        /// Reads up to 65536 ciphertext bytes and decrypts them into S. Count totals the bytes read
        /// after the header. The chunk that makes Count equal Offset goes through
        /// TransformFinalBlock; every other chunk goes through TransformBlock. Returns false only
        /// when the input read returns 0 or less.
        /// </summary>
        private bool FillBuffer()
        {
            byte[] c = new byte[65536];
            int num = this.session.Key.Read(c, 0, c.Length);
            bool result;
            if (num <= 0)
            {
                result = false;
            }
            else
            {
                this.session.Count += num;
                if (this.session.Count == this.session.Offset)
                {
                    try
                    {
                        this.S = this.transform.TransformFinalBlock(c, 0, num);
                    }
                    catch (Exception)
                    {
                        throw new MimeCodecException(199, "Error decrypting data.");
                    }
                    this.L = this.S.Length;
                }
                else
                {
                    // 16 bytes larger than a chunk, so one extra cipher block of output still
                    // fits.
                    this.S = new byte[65552];
                    try
                    {
                        this.L = this.transform.TransformBlock(c, 0, num, this.S, 0);
                    }
                    catch (Exception)
                    {
                        throw new MimeCodecException(199, "Error decrypting data.");
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Decryptor built from the second derived key; FillBuffer reuses it for every chunk.
        /// </summary>
        private ICryptoTransform transform;

        /// <summary>
        /// Key holds the input stream, Offset the ciphertext length after the header, Count the
        /// bytes FillBuffer has read, and Algorithm the AES instance.
        /// </summary>
        private Keccak256Hash.CipherSession session;
    }
}
