/*
 * Encrypts and decrypts the body of an OpenPGP symmetrically encrypted data packet in CFB mode,
 * either in one call from a stored body or block by block as a stream. Each path starts with a
 * prefix step, DecryptPrefix or Encrypt. That step builds cipherState.Cipher with a zero IV,
 * handles the blockSize+2 octet prefix, then replaces the cipher with one seeded from the prefix
 * ciphertext, which later calls reuse. The streaming overrides Decompress, Compress and FinishBody
 * share this.Buffer and BufferLength with the base class and pass only whole blocks to
 * TransformBlock before the final call.
 */
namespace Asn1Codec
{
    using System;
    using System.Security.Cryptography;
    using MelmeTro.src;

    internal sealed class SymmetricEncryptedData : BufferedPacketStream
    {
        /// <summary>
        /// Cipher block size in bytes, set by DecryptPrefix or Encrypt; the streaming methods
        /// divide by it, so they must not run before one of those.
        /// </summary>
        private int blockSize;
        /// <summary>
        /// Ciphertext body: filled by ParseBody when reading and by Encrypt and EncryptTo when
        /// writing, and emitted by WriteBody.
        /// </summary>
        private ByteBuffer3 encryptedData;
        /// <summary>
        /// Holds the active cipher plus two byte queues: Input carries the raw prefix bytes, and
        /// Output carries ciphertext still waiting to be decrypted in streaming mode.
        /// </summary>
        private ProviderConstants2.CipherState cipherState;

        public SymmetricEncryptedData()
        {
            this.cipherState = new ProviderConstants2.CipherState();
            this.cipherState.Input = new ByteBuffer3();
            this.cipherState.Output = new ByteBuffer3();
            this.encryptedData = new ByteBuffer3();
            ((OpenPgpPacket) this).SetLength(9);
        }

        public override int GetAlgorithmId()
        {
            return 0;
        }

        public byte[] GetDivFlag()
        {
            this.ReadPacket();
            return this.encryptedData.r();
        }

        public int GetLength()
        {
            this.ReadPacket();
            return this.encryptedData.Q();
        }

        /// <summary>
        /// Checks the key against the packet's prefix and leaves cipherState.Cipher ready for the
        /// rest of the body. With a 128-bit block, blockSize is 16, num (the prefix size) is 18,
        /// and up to 32 bytes are decrypted; fewer than 18 available bytes raise "No enought
        /// data.".
        /// </summary>
        public void DecryptPrefix(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                System.IDisposable disposable = CryptoHelper4.CreateSymmetricAlgorithm(algorithm);
                CryptoHelper4.SetCipherMode(disposable as SymmetricAlgorithm, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode(disposable as SymmetricAlgorithm, PaddingMode.None);
                this.blockSize = CryptoHelper4.GetBlockSize(disposable as SymmetricAlgorithm) / 8;
                SymmetricEncryptedData self = this;
                IDisposable disposable2 = (IDisposable) FeedRequestHandler.DecryptWith(disposable as SymmetricAlgorithm, key, new byte[this.blockSize], 331, 308);
                self.cipherState.Cipher = (ICryptoTransform) disposable2;
                int num = this.blockSize + 2;
                int length = this.blockSize * 2;
                Array array = new byte[length];
                // When GetPassword() is true, the bytes come from the stream through ReadInto and
                // are consumed; otherwise they are copied from the stored body via GetRoot(),
                // which DecryptTo later reads again from offset blockSize+2.
                if (!this.GetPassword())
                {
                    length = CryptoHelper4.Min(length, this.GetLength());
                    CryptoHelper4.CopyBytes(((OpenPgpPacket) this).GetRoot(), 0, (byte[]) array, 0, length);
                }
                else
                {
                    int num2 = 0;
                    num2 = this.ReadInto((byte[]) array, length);
                    length = CryptoHelper4.Min(length, num2);
                }
                if (length < num)
                {
                    throw new OpmlException(130, "No enought data.");
                }
                ByteBuffer3 prefix = new ByteBuffer3();
                Array buf = new byte[length];
                this.cipherState.Cipher.TransformBlock((byte[]) array, 0, length, (byte[]) buf, 0);
                prefix.F((byte[]) buf);
                // OpenPGP quick check: the last two of the num prefix octets must repeat the two
                // before them, and a mismatch means the key or algorithm does not fit this packet.
                if ((prefix.hx((num - 3)) != prefix.hx((num - 1))) || (prefix.hx((num - 4)) != prefix.hx((num - 2))))
                {
                    throw new OpmlException(130, "The key is invalid.");
                }
                SymmetricEncryptedData self2 = this;
                // The second transform gets an IV built from the prefix ciphertext with arguments
                // 2 and blockSize, the CFB resynchronisation of this packet type; the zero-IV
                // transform is not used again.
                IDisposable disposable3 = (IDisposable) FeedRequestHandler.DecryptWith((SymmetricAlgorithm) disposable, key, BufferHelper.F((byte[]) array, 2, this.blockSize), 516, 635);
                self2.cipherState.Cipher = (ICryptoTransform) disposable3;
                // The raw bytes read here go into Input; in streaming mode they move on to Output
                // so that Decompress handles them ahead of any data it reads itself.
                this.cipherState.Input.B((byte[]) array, length);
                this.cipherState.Input.hw(num);
                if (this.GetPassword())
                {
                    this.cipherState.Output.hB(this.cipherState.Input);
                    this.cipherState.Input.l();
                }
            }
            catch (Exception exception)
            {
                // Any failure, including the OpmlException thrown above for short data or a bad
                // key, is wrapped again with code 130, so the specific message survives only as
                // the inner exception.
                System.Exception ex = exception;
                throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Decrypts a stored body in one step: after DecryptPrefix, everything past the prefix goes
        /// through TransformFinalBlock. With a 16-byte block and a 100-byte body, that is offset 18
        /// and 82 bytes.
        /// </summary>
        public void DecryptTo(byte[] key, int keyLength, int algorithm, ByteBuffer3 output)
        {
            try
            {
                this.DecryptPrefix(key, keyLength, algorithm);
                output.F(this.cipherState.Cipher.TransformFinalBlock(((OpenPgpPacket) this).GetRoot(), this.blockSize + 2, (this.GetLength() - this.blockSize) - 2));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Builds the encrypted prefix into encryptedData and leaves cipherState.Cipher
        /// resynchronised for the message bytes, in the layout DecryptPrefix expects when reading.
        /// </summary>
        public void Encrypt(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                IDisposable disposable = CryptoHelper4.CreateSymmetricAlgorithm(algorithm);
                CryptoHelper4.SetCipherMode(disposable as SymmetricAlgorithm, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode(disposable as SymmetricAlgorithm, PaddingMode.None);
                this.blockSize = CryptoHelper4.GetBlockSize(disposable as SymmetricAlgorithm) / 8;
                ByteBuffer3 prefix = new ByteBuffer3();
                // AppendInt fills prefix with blockSize+2 octets; the next two lines copy octets
                // so that the final pair repeats the pair before it, the pattern DecryptPrefix
                // tests.
                CryptoHelper4.AppendInt(prefix, this.blockSize + 2);
                prefix.N(prefix.Q() - 1, prefix.hx(prefix.Q() - 3));
                prefix.N(prefix.Q() - 2, prefix.hx((prefix.Q() - 4)));
                this.cipherState.Input.hB(prefix);
                SymmetricEncryptedData self = this;
                IDisposable disposable2 = (IDisposable) DsaEncodedKey.CreateTransform<SymmetricAlgorithm>(disposable as SymmetricAlgorithm, key, new byte[this.blockSize], 327, 'ė');
                self.cipherState.Cipher = (ICryptoTransform) disposable2;
                // The prefix is encrypted under the zero-IV transform, and its ciphertext then
                // seeds the second transform's IV with arguments 2 and blockSize, mirroring
                // DecryptPrefix.
                this.encryptedData.F(this.cipherState.Cipher.TransformFinalBlock(this.cipherState.Input.r(), 0, this.cipherState.Input.Q()));
                SymmetricEncryptedData self2 = this;
                IDisposable disposable3 = (IDisposable) DsaEncodedKey.CreateTransform<SymmetricAlgorithm>((SymmetricAlgorithm) disposable, key, BufferHelper.F(this.encryptedData.r(), 2, this.blockSize), 691, 'ˣ');
                self2.cipherState.Cipher = (ICryptoTransform) disposable3;
            }
            catch (Exception exception)
            {
                System.Exception ex = exception;
                throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Encrypts a whole message at once: the count bytes of data go through the resynchronised
        /// cipher and are added to encryptedData after the encrypted prefix.
        /// </summary>
        public void EncryptTo(byte[] key, int keyLength, int algorithm, byte[] data, int count)
        {
            try
            {
                this.Encrypt(key, keyLength, algorithm);
                this.encryptedData.h(this.cipherState.Cipher.TransformFinalBlock(data, 0, count));
            }
            catch (Exception exception)
            {
                Exception ex = exception;
                throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Refills this.Buffer from the stream; each call starts with an empty buffer and reads at
        /// most 0x20000 (131072) bytes.
        /// </summary>
        protected internal override void Decompress()
        {
            this.ReadPos = 0;
            this.BufferLength = 0;
            Array array = new byte[0x20000];
            // flag selects the final-block path: it is true unless IsFinished() is true and
            // ClearState() is non-zero.
            bool flag = !this.IsFinished();
            int count = 0;
            count = this.ReadInto((byte[]) array, 0x20000);
            if (!flag && (this.ClearState() == 0))
            {
                flag = true;
            }
            if (count > 0)
            {
                this.cipherState.Output.S((byte[]) array, count);
            }
            if (this.cipherState.Output.Q() > 0)
            {
                try
                {
                    // Whole-block length of the queued ciphertext: 100 queued bytes with 16-byte
                    // blocks give 96, so TransformBlock only ever sees complete blocks.
                    int num2 = (this.cipherState.Output.Q() / this.blockSize) * this.blockSize;
                    object block = new ByteBuffer3();
                    // The final transform runs only when flag is set and the result still fits the
                    // 0x20000 buffer; otherwise only whole blocks are decrypted now and the tail
                    // waits for a later call.
                    if (flag && ((num2 + this.BufferLength) < 0x20000))
                    {
                        ((ByteBuffer3) block).F(this.cipherState.Cipher.TransformFinalBlock(this.cipherState.Output.r(), 0, this.cipherState.Output.Q()));
                        this.cipherState.Output.l();
                        CryptoHelper4.CopyBytes(((ByteBuffer3) block).r(), 0, this.Buffer, this.BufferLength, ((ByteBuffer3) block).Q());
                        this.BufferLength += ((ByteBuffer3) block).Q();
                    }
                    else
                    {
                        this.cipherState.Cipher.TransformBlock(this.cipherState.Output.r(), 0, num2, this.Buffer, this.BufferLength);
                        this.cipherState.Output.hw(num2);
                        this.BufferLength += num2;
                    }
                }
                catch (Exception exception)
                {
                    System.Runtime.Serialization.ISerializable serializable = (System.Runtime.Serialization.ISerializable) exception;
                    throw new OpmlException((Exception) serializable, 130, CryptoHelper4.GetErrorMessage(130));
                }
            }
        }

        /// <summary>
        /// Encrypts and writes every whole block in this.Buffer, then moves the leftover to the
        /// front: with BufferLength 40 and 16-byte blocks, 32 bytes are written and 8 remain.
        /// </summary>
        protected internal override void Compress()
        {
            if (this.cipherState.Input.Q() > 0)
            {
                this.cipherState.Input.l();
            }
            int num = (this.BufferLength / this.blockSize) * this.blockSize;
            if (num > 0)
            {
                object block = new byte[num];
                try
                {
                    this.cipherState.Cipher.TransformBlock(this.Buffer, 0, num, (byte[]) block, 0);
                }
                catch (Exception exception)
                {
                    throw new OpmlException(exception, 0x7b, CryptoHelper4.GetErrorMessage(0x7b));
                }
                this.WriteBytes((byte[]) block, num);
            }
            this.BufferLength -= num;
            CryptoHelper4.CopyBytes(this.Buffer, num, this.Buffer, 0, this.BufferLength);
        }

        /// <summary>
        /// Flushes the partial block Compress left in this.Buffer through TransformFinalBlock and
        /// writes the result; failures here carry code 0x7b rather than 130.
        /// </summary>
        protected internal override void FinishBody()
        {
            object result = new ByteBuffer3();
            try
            {
                object remaining = new ByteBuffer3();
                if (this.BufferLength > 0)
                {
                    ((ByteBuffer3) remaining).S(this.Buffer, this.BufferLength);
                }
                ((ByteBuffer3) result).F(this.cipherState.Cipher.TransformFinalBlock(((ByteBuffer3) remaining).r(), 0, ((ByteBuffer3) remaining).Q()));
            }
            catch (Exception exception)
            {
                System.Exception ex = exception;
                throw new OpmlException(ex, 0x7b, CryptoHelper4.GetErrorMessage(0x7b));
            }
            this.WriteBytes(((ByteBuffer3) result).r(), ((ByteBuffer3) result).Q());
        }

        /// <summary>
        /// Without a downstream stream the body must already hold ciphertext, otherwise error 113
        /// is raised before anything is written.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output)
        {
            if (!this.HasDownstream() && (this.encryptedData.Q() <= 0))
            {
                throw new OpmlException(113, CryptoHelper4.GetErrorMessage(113));
            }
            output.S(this.encryptedData.r(), this.encryptedData.Q());
        }

        /// <summary>
        /// Replaces encryptedData with the bytes ReadBytesTo reads; this packet type has no header
        /// fields of its own to parse first.
        /// </summary>
        protected internal override void ParseBody()
        {
            this.encryptedData.l();
            this.ReadBytesTo(this.encryptedData, -1);
        }

        /// <summary>
        /// In streaming or downstream mode the ciphertext is not held, so only a placeholder is
        /// printed, with ClearState() added in streaming mode.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.Builder.l("\r\n\tEncrypted Data: ");
            if (this.GetPassword() || this.HasDownstream())
            {
                this.Builder.l("[Dynamic Data]");
                if (this.GetPassword())
                {
                    this.Builder.l(", len = ");
                    this.Builder.d(this.ClearState());
                }
            }
            else
            {
                CryptoHelper4.AppendEncodedData(((OpenPgpPacket) this).GetRoot(), this.GetLength(), this.Builder);
            }
    System.Collections.IEnumerable enumerable1 = (System.Collections.IEnumerable) this.Builder.o();
            return (string) enumerable1;
        }
    }
}
