/*
 * Decrypts one AES-protected entry laid out as salt, a 2-byte password check, ciphertext, then a
 * 10-byte authentication code. The constructor reads the salt and check, derives the keys through
 * PasswordKeyDeriver, and rejects a wrong password before creating the counter cipher and
 * HMAC-SHA1. FillBuffer reads ciphertext into Buffer2 in chunks. It feeds each chunk to the MAC
 * first and then decrypts it in place. On the last chunk it also reads the footer and checks it
 * against the MAC. ReadByte and ReadBlock hand out decrypted bytes from Buffer2. Position2 and
 * TotalLength both count the whole entry, header and footer included.
 */
namespace Asn1Codec
{
    internal sealed class AesDecryptStream : StreamAdapter
    {
        /// <summary>
        /// Footer length; it is compared with the first 10 bytes of the HMAC value.
        /// </summary>
        internal const int AuthCodeLength = 10;
        internal StreamAdapter InnerStream2;
        internal byte[] Salt = null;
        internal byte[] PasswordCheck = new byte[2];
        internal byte[] EncryptionKey = null;
        internal byte[] AuthKey = null;
        internal AesCounterCipher Cipher = null;
        internal AesKeyStrength Strength = null;
        /// <summary>
        /// 16000 is a multiple of the 16-byte block. Every chunk except the last is block-sized, so
        /// rounding up the final partial block still fits inside the array.
        /// </summary>
        internal byte[] Buffer2 = new byte[16000];
        internal int BufferPosition2 = 0;
        internal int BufferEnd = 0;
        internal bool FinalBlock = false;
        internal long TotalLength = 0;
        internal long Position2 = 0;
        internal byte[] Footer = null;
        internal HmacSha1 Mac = null;

        public AesDecryptStream(StreamAdapter input, byte[] password, int strength, long length, PasswordKeyDeriver keys)
        {
            try
            {
                InnerStream2 = input;
                Footer = new byte[AesDecryptStream.AuthCodeLength];
                Strength = new AesKeyStrength(strength);
                Salt = new byte[Strength.SaltLength()];
                input.ReadBlock(Salt, 0, Strength.SaltLength());
                input.ReadBlock(PasswordCheck, 0, 2);
                keys.DeriveKeys(password, Salt, Strength);
                this.EncryptionKey = keys.GetEncryptionKey();
                AuthKey = keys.GetAuthKey();
                byte[] verifier = keys.GetPasswordVerifier();
                if (!BufferHelper.c(verifier, PasswordCheck))
                {
                    throw new OpmlException(105, "The password is missing or incorrect.");
                }
                this.Cipher = new AesCounterCipher(this.EncryptionKey);
                Mac = new HmacSha1(AuthKey);
                HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(Mac, 440, 'ǥ');
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                throw new OpmlException(199, "Error creating keys.");
            }
            TotalLength = length;
            // Header bytes already read count toward Position2. For example, strength 3 has a
            // 16-byte salt, so Position2 starts at 18.
            Position2 = Salt.Length + 2;
        }

        private int RoundUp(int value, int multiple)
        {
            // Rounds up to a multiple. For example, RoundUp(20, 16) = (20 + 15) / 16 * 16 = 32.
            return (value + (multiple - 1)) / multiple * multiple;
        }

        private int FillBuffer(int count)
        {
            // The buffer is reset only once every byte in it has been handed out.
            if (BufferPosition2 == Buffer2.Length)
            {
                BufferPosition2 = 0;
                BufferEnd = 0;
            }
            int start = BufferEnd;
            int available = BufferEnd - BufferPosition2;
            // Enough decrypted bytes are already waiting, so nothing is read.
            if (available >= count)
            {
                return count;
            }
            // After the final chunk, any leftover bytes are returned and then -1 signals the end.
            if (this.FinalBlock)
            {
                if (available > 0)
                {
                    return available;
                }
                return -1;
            }
            int toRead = 0;
            bool last = false;
            // If BufferEnd has reached the array end but bytes remain unread, toRead stays 0. The
            // call then returns only the bytes already waiting.
            if (BufferEnd < Buffer2.Length)
            {
                // Reads default to 1024 bytes but grow to cover a larger request, rounded to whole
                // blocks. For example, count 3000 with 100 available gives RoundUp(2900, 16) =
                // 2912.
                toRead = 1024;
                if (count > toRead + available)
                {
                    toRead = RoundUp(count - available, this.Cipher.GetBlockSize());
                }
                if (toRead > Buffer2.Length - BufferEnd)
                {
                    toRead = Buffer2.Length - BufferEnd;
                }
                // The read is clipped so the footer is never read as ciphertext. For example, with
                // TotalLength 1000, Position2 18 and nothing available, toRead becomes 1000 - 0 -
                // 10 - 18 = 972 and this is the last chunk.
                if (Position2 + available + AuthCodeLength + toRead >= TotalLength)
                {
                    toRead = (int)(TotalLength - available - AuthCodeLength - Position2);
                    last = true;
                }
            }
            while (toRead > 0)
            {
                // The inner stream may return fewer bytes than asked for, so reads repeat until
                // the chunk is complete.
                int read = InnerStream2.ReadBlock(Buffer2, BufferEnd, toRead);
                if (read == -1)
                {
                    throw new System.IO.IOException("Unexpected EOF; AES footer not found.");
                }
                toRead -= read;
                BufferEnd += read;
            }
            int decryptLength = BufferEnd - start;
            if (last)
            {
                this.FinalBlock = true;
                // The final chunk may end mid-block, so it is rounded up and its last partial
                // block still gets keystream. The xor then also touches buffer bytes past
                // BufferEnd, which are never handed out.
                decryptLength = RoundUp(decryptLength, this.Cipher.GetBlockSize());
                for (int i = 0; i < AesDecryptStream.AuthCodeLength; i++)
                {
                    int value = InnerStream2.ReadByte();
                    if (value == -1)
                    {
                        throw new System.IO.IOException("Unexpected end of AES data: could not read footer.");
                    }
                    Footer[i] = (byte)value;
                }
            }
            try
            {
                // The MAC covers the ciphertext, so it must see each chunk before the in-place
                // decryption below overwrites it.
                CacheEntry4.TransformBlocks<System.Security.Cryptography.HashAlgorithm>(Mac, Buffer2, start, BufferEnd - start, Buffer2, start, '\u0011', 98);
                if (last)
                {
                    // The MAC is finished with empty input and the footer is checked against the
                    // leading bytes of its value. A mismatch throws before the last chunk is
                    // decrypted.
                    MelmeTro.Formatters.nchar.TransformFinal<System.Security.Cryptography.HashAlgorithm>(Mac, SessionBase.EmptyBytes, 0, 0, 417, 467);
                    byte[] expected = CryptoHelper.GetHashValue(Mac);
                    for (int i = 0; i < Footer.Length; i++)
                    {
                        if (Footer[i] != expected[i])
                        {
                            throw new System.IO.IOException("Authentication code mismatch in AES block.");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure here, including a mismatched code, reaches the caller as an
                // IOException carrying the error text.
                throw new System.IO.IOException(OpmlException.GetErrorText(ex));
            }
            // EncryptData xors the keystream, which decrypts the chunk in place.
            this.Cipher.EncryptData(Buffer2, start, decryptLength);
            // Returns the smaller of the bytes now waiting and the bytes asked for.
            available = BufferEnd - BufferPosition2;
            if (available < count)
            {
                return available;
            }
            return count;
        }

        public override int ReadByte()
        {
            if (FillBuffer(1) == -1)
            {
                return -1;
            }
            // When only the footer's 10 bytes remain in the entry, there is no data left to
            // return.
            if (Position2 + AuthCodeLength == TotalLength)
            {
                return -1;
            }
            Position2++;
            return Buffer2[BufferPosition2++];
        }

        /// <summary>
        /// Returns how many bytes were copied, which can be fewer than count. It returns 0 for a
        /// zero count and -1 at the end of the data.
        /// </summary>
        public override int ReadBlock(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }
            int available = FillBuffer(count);
            if (available == -1)
            {
                return -1;
            }
            ArrayCopier2.CopyArray(Buffer2, BufferPosition2, buffer, offset, available);
            BufferPosition2 += available;
            Position2 += available;
            return available;
        }
    }
}
