/*
 * Decrypts and authenticates a password-protected AES section read from an inner stream. The
 * constructor consumes the salt and a two-byte password verifier, derives keys through KeyHeader,
 * and rejects a wrong password before any data is read. Each read then goes through Fill, which
 * pulls ciphertext into a 16000-byte buffer, feeds it to the hash held in Hmac, and only then
 * decrypts it in place with the counter-mode keystream. StreamLength counts the salt, verifier,
 * data and a 10-byte footer; when a fill reaches the end of the data, the footer is read and
 * compared with the first bytes of the finished hash.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class AesDecryptStream : BufferedStreamBase
    {
        /// <summary>
        /// Length of the trailing authentication code; Fill and ReadByte subtract it from
        /// StreamLength to find where the data ends, written there as the literal 10.
        /// </summary>
        internal const int FooterSize = 10;
        internal BufferedStreamBase InnerStream;
        internal byte[] SaltBytes = null;
        internal byte[] VerifierBytes = new byte[2];
        internal byte[] AesKey = null;
        internal byte[] MacKey = null;
        internal CtrKeystream Cipher = null;
        internal AesKeyStrength Parameters = null;
        /// <summary>
        /// Holds decrypted bytes from BufferPosition up to BufferLength2; bytes before
        /// BufferPosition have already been handed out. 16000 is a multiple of the 16-byte block,
        /// so filling it to the end keeps chunks aligned.
        /// </summary>
        internal byte[] Buffer3 = new byte[16000];
        internal int BufferPosition = 0;
        internal int BufferLength2 = 0;
        /// <summary>
        /// Set once the final chunk and its footer have been read; after that, Fill never reads
        /// from InnerStream again.
        /// </summary>
        internal bool ReachedEnd = false;
        internal long StreamLength = 0L;
        /// <summary>
        /// Counts bytes of the section consumed so far, starting with the salt and verifier, and is
        /// compared against StreamLength to find where the footer begins.
        /// </summary>
        internal long BytesRead = 0L;
        internal byte[] Footer = null;
        internal ByteCodes Hmac = null;

        public AesDecryptStream(BufferedStreamBase inner, byte[] password, int strength, long length, KeyHeader keyHeader)
        {
            try
            {
                this.InnerStream = inner;
                this.Footer = new byte[10];
                this.Parameters = new AesKeyStrength(strength);
                this.SaltBytes = new byte[this.Parameters.GetKeyBytes()];
                // The salt length equals the key byte count of the chosen strength, and the
                // verifier follows it directly; both must be read before keys can be derived.
                inner.ReadRange(this.SaltBytes, 0, this.Parameters.GetKeyBytes());
                inner.ReadRange(this.VerifierBytes, 0, 2);
                keyHeader.DeriveKeys(password, this.SaltBytes, this.Parameters);
                this.AesKey = keyHeader.GetAesKey();
                this.MacKey = keyHeader.GetMacKey();
                object verifier = keyHeader.GetPasswordVerifier();
                // A mismatch means the password is wrong; this PgpException is not a
                // CryptographicException, so it passes through the catch below unchanged.
                if (!TextCodec3.BytesEqual((byte[]) verifier, this.VerifierBytes))
                {
                    throw new PgpException(0x69, "The password is missing or incorrect.");
                }
                this.Cipher = new CtrKeystream(this.AesKey);
                this.Hmac = new ByteCodes(this.MacKey);
                HashInitializer.InitializeHash<HashAlgorithm>(this.Hmac, 933, 985);
            }
            catch (CryptographicException)
            {
                throw new PgpException(199, "Error creating keys.");
            }
            this.StreamLength = length;
            // The header already read counts toward StreamLength; with a 16-byte salt, BytesRead
            // starts at 18.
            this.BytesRead = this.SaltBytes.Length + 2;
        }

        /// <summary>
        /// Rounds value up to the next multiple of blockSize; for example, value 100 and blockSize
        /// 16 give (100 + 15) / 16 * 16 = 112.
        /// </summary>
        private int RoundUp(int value, int blockSize)
        {
            int result = ((value + (blockSize - 1)) / blockSize) * blockSize;
            return result;
        }

        /// <summary>
        /// Makes up to count decrypted bytes available at BufferPosition and returns how many,
        /// possibly fewer than count, or -1 once the data is exhausted. It never moves
        /// BufferPosition; ReadByte and ReadRange advance it after copying.
        /// </summary>
        private int Fill(int count)
        {
            int isLast;
            int toRead;
            int index;
            int result;
            // Only a fully consumed buffer is recycled; a full buffer with bytes still unread
            // takes no new input and returns just what is left.
            if (this.BufferPosition == this.Buffer3.Length)
            {
                this.BufferPosition = 0;
                this.BufferLength2 = 0;
            }
            int start = this.BufferLength2;
            int available = this.BufferLength2 - this.BufferPosition;
            if (available >= count)
            {
                result = count;
            }
            else if (this.ReachedEnd)
            {
                if (available <= 0)
                {
                    result = -1;
                }
                else
                {
                    result = available;
                }
            }
            else
            {
                toRead = 0;
                isLast = 0;
                if (this.BufferLength2 < this.Buffer3.Length)
                {
                    // Reads at least 1024 bytes, or enough whole blocks to satisfy count, capped
                    // by the free space left in the buffer.
                    toRead = 0x400;
                    if (count > (toRead + available))
                    {
                        toRead = this.RoundUp(count - available, this.Cipher.GetBlockSize());
                    }
                    if (toRead > (this.Buffer3.Length - this.BufferLength2))
                    {
                        toRead = this.Buffer3.Length - this.BufferLength2;
                    }
                    // Stops short of the 10-byte footer: with BytesRead 18, nothing buffered and
                    // StreamLength 128, toRead becomes 128 - 0 - 10 - 18 = 100, and this becomes
                    // the last chunk.
                    if ((((this.BytesRead + available) + 10L) + toRead) >= this.StreamLength)
                    {
                        toRead = (int) (((this.StreamLength - available) - 10L) - this.BytesRead);
                        isLast = 1;
                    }
                }
                // InnerStream may return fewer bytes than asked for, so reading loops until the
                // chunk is complete.
                while (toRead > 0)
                {
                    if ((index = this.InnerStream.ReadRange(this.Buffer3, this.BufferLength2, toRead)) == -1)
                    {
                        throw new IOException("Unexpected EOF; AES footer not found.");
                    }
                    toRead -= index;
                    this.BufferLength2 += index;
                }
                int decryptLength = this.BufferLength2 - start;
                if (isLast != 0)
                {
                    this.ReachedEnd = true;
                    // EncryptData only accepts whole blocks, so a final chunk of 100 bytes is
                    // decrypted as 112; the extra bytes lie beyond BufferLength2 and are never
                    // returned.
                    decryptLength = this.RoundUp(decryptLength, this.Cipher.GetBlockSize());
                    // The footer is read straight from InnerStream after the last data byte, so it
                    // never enters Buffer3 or the hash.
                    for (index = 0; index < FooterSize; index++)
                    {
                        int value = this.InnerStream.ReadByte();
                        if (value == -1)
                        {
                            throw new IOException("Unexpected end of AES data: could not read footer.");
                        }
                        this.Footer[index] = (byte) value;
                    }
                }
                try
                {
                    // The hash covers the ciphertext exactly as read, before decryption and
                    // without the rounding used for decryption.
                    CbcCipher.TransformHashBlock<HashAlgorithm>(this.Hmac, this.Buffer3, start, this.BufferLength2 - start, this.Buffer3, start, '˧', 663);
                    if (isLast != 0)
                    {
                        // Finishing the hash with an empty final block yields the value whose
                        // first 10 bytes must equal the footer.
                        ReadWriteBuffer.TransformData<HashAlgorithm>(this.Hmac, BufferDefaults.EmptyBytes, 0, 0, 765, 716);
                        Array hash = CryptoBridge.GetHashValue(this.Hmac);
                        for (index = 0; index < this.Footer.Length; index++)
                        {
                            if (this.Footer[index] != ((byte[]) hash)[index])
                            {
                                throw new IOException("Authentication code mismatch in AES block.");
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    throw new IOException(PgpException.GetMessage(exception));
                }
                // Counter-mode XOR is its own inverse, so this encryption call decrypts; it must
                // see chunks in order, because each 16-byte block consumes the next counter value.
                this.Cipher.EncryptData(this.Buffer3, start, decryptLength);
                available = this.BufferLength2 - this.BufferPosition;
                if (available >= count)
                {
                    result = count;
                }
                else
                {
                    result = available;
                }
            }
            return result;
        }

        public override int ReadByte()
        {
            int result;
            if (this.Fill(1) == -1)
            {
                result = -1;
            }
            else if ((this.BytesRead + 10L) == this.StreamLength)
            {
                result = -1;
            }
            else
            {
                this.BytesRead++;
                byte[] buffer = this.Buffer3;
                int position;
                this.BufferPosition = (position = this.BufferPosition) + 1;
                result = buffer[position];
            }
            return result;
        }

        public override int ReadRange(byte[] buffer, int offset, int count)
        {
            int read;
            int result;
            if (count == 0)
            {
                result = 0;
            }
            else if ((read = this.Fill(count)) == -1)
            {
                result = -1;
            }
            else
            {
                ArrayCopier.Copy(this.Buffer3, this.BufferPosition, buffer, offset, read);
                this.BufferPosition += read;
                this.BytesRead += read;
                result = read;
            }
            return result;
        }

        internal sealed class HashHolder
        {
            internal HashAlgorithm Hash;

            internal HashHolder()
            {
            }
        }
    }
}
