/*
 * Encrypts and decrypts an OpenPGP symmetrically encrypted integrity protected data packet. CFB
 * with a zero IV covers a blockSize+2 octet prefix, the data, and a 22-byte trailer made of the
 * octets 0xD3 0x14 and a 20-byte digest. Unlike the plain encrypted data packet, one transform
 * (state.Encryptor) runs through the whole body with no resynchronisation. Hasher takes the
 * prefix, the data and the two trailer octets in that order. DecryptPrefix or InitializeHasher
 * must run first; after decryption through DecryptTo or Decompress, Reset compares the digest,
 * while Decompress holds back the last 22 decrypted bytes so the trailer is never passed on as
 * data.
 */
namespace Asn1Codec
{
    using System;
    using System.Security.Cryptography;
    using System.Runtime.Serialization;
    using MelmeTro.src;

    internal sealed class SymmetricEncryptedIntegrityProtectedData : BufferedPacketStream
    {
        /// <summary>
        /// state holds packet state under its own field names: Index is the version octet,
        /// Remaining the cipher block size in bytes, Encryptor the CFB transform, and Pool the
        /// ciphertext not yet decrypted.
        /// </summary>
        private SecureRandom2.RandomState state;

        private ByteBuffer3 encryptedData;
        /// <summary>
        /// Running hash shared by every step; bytes must reach it in exact stream order, or the
        /// digest written by FinishBody and checked by Reset will differ.
        /// </summary>
        internal HashAlgorithm Hasher;

        public SymmetricEncryptedIntegrityProtectedData()
        {
            this.state = new SecureRandom2.RandomState();
            this.encryptedData = new ByteBuffer3();
            base.Output = new ByteBuffer3();
            this.Staging2 = new ByteBuffer3();
            // Pool is 0x40000 bytes, twice one 0x20000 read, so a full read always fits beside the
            // under-one-block leftover that Decompress keeps.
            Array array1 = new byte[0x40000];
            this.state.Pool = (byte[]) array1;
            ((OpenPgpPacket) this).SetLength(0x12);
            int num = 1;
            // Default version 1, the only value ParseBody accepts.
            this.state.Index = num;
            int num2 = 0;
            this.state.Remaining = num2;
            // Spare counts the bytes waiting at the start of state.Pool.
            this.Spare = 0;
        }

        public int IsCritical()
        {
            this.ReadPacket();
            return this.state.Index;
        }

        public byte[] ContributorUri()
        {
            this.ReadPacket();
            return this.encryptedData.r();
        }

        public int GetLength()
        {
            this.ReadPacket();
            return this.encryptedData.Q();
        }

        public override int GetAlgorithmId()
        {
            return 1;
        }

        /// <summary>
        /// Decrypts and checks the prefix as the plain packet does, but keeps the same transform
        /// afterwards and starts Hasher with the num prefix octets. With a 128-bit block, Remaining
        /// is 16, num is 18, and up to 32 bytes are decrypted.
        /// </summary>
        public void DecryptPrefix(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                System.IDisposable disposable = CryptoHelper4.CreateSymmetricAlgorithm(algorithm);
                CryptoHelper4.SetCipherMode((SymmetricAlgorithm) disposable, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode((SymmetricAlgorithm) disposable, PaddingMode.None);
                this.state.Remaining = CryptoHelper4.GetBlockSize((SymmetricAlgorithm) disposable) / 8;
                SymmetricEncryptedIntegrityProtectedData self = this;
                IDisposable disposable2 = (IDisposable) FeedRequestHandler.DecryptWith((SymmetricAlgorithm) disposable, key, new byte[this.state.Remaining], 623, 528);
                self.state.Encryptor = (ICryptoTransform) disposable2;
                ByteBuffer3 prefix = new ByteBuffer3();
                int num = this.state.Remaining + 2;
                int length = this.state.Remaining * 2;
                Array array = new byte[length];
                // In streaming mode the bytes come from ReadInto and are consumed; otherwise they
                // come from the stored body, which DecryptTo reads again past the part decrypted
                // here.
                if (!this.GetPassword())
                {
                    length = CryptoHelper4.Min(length, this.GetLength());
                    CryptoHelper4.CopyBytes(this.ContributorUri(), 0, ((byte[]) array), 0, length);
                }
                else
                {
                    int num2 = 0;
                    num2 = this.ReadInto(((byte[]) array), length);
                    length = CryptoHelper4.Min(length, num2);
                }
                if (length < num)
                {
                    throw new OpmlException(130, "No enought data.");
                }
                Array buf = new byte[length];
                this.state.Encryptor.TransformBlock(((byte[]) array), 0, length, (byte[]) buf, 0);
                prefix.F((byte[]) buf);
                // Same quick check as the plain packet: the last two prefix octets must repeat the
                // two before them.
                if ((prefix.hx(num - 3) != prefix.hx(num - 1)) || (prefix.hx(num - 4) != prefix.hx(num - 2)))
                {
                    throw new OpmlException(130, "The key is invalid.");
                }
                this.Hasher = CryptoHelper4.CreateHashAlgorithm(2);
                // Only the num prefix octets are hashed here; decrypted bytes beyond them are
                // hashed later along with the rest of the data.
                CryptoHelper4.HashBlock(this.Hasher, (byte[]) prefix.r(), num);
                base.Output.hB(prefix);
                base.Output.hw(num);
                // In streaming mode the decrypted bytes move to Staging2, where Decompress treats
                // them as the start of the plaintext.
                if (this.GetPassword())
                {
                    this.Staging2.hB(base.Output);
                    base.Output.l();
                }
            }
            catch (Exception exception)
            {
                // Errors from the checks above, including the specific OpmlExceptions, are wrapped
                // again under code 130.
                ISerializable serializable = (ISerializable) exception;
                throw new OpmlException((Exception)(object) serializable, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        public void DecryptTo(byte[] key, int keyLength, int algorithm, ByteBuffer3 output)
        {
            try
            {
                this.DecryptPrefix(key, keyLength, algorithm);
                // offset is Output's size plus Remaining + 2 and must equal the number of body
                // bytes DecryptPrefix already decrypted, so the transform continues exactly where
                // it stopped.
                int offset = (base.Output.Q() + this.state.Remaining) + 2;
                output.hB(base.Output);
                output.h(this.state.Encryptor.TransformFinalBlock(this.ContributorUri(), offset, (this.GetLength() - offset)));
                // The hash covers the data before the trailer; Reset hashes its 0xD3 0x14. Data
                // before the prefix was already hashed in DecryptPrefix.
                CryptoHelper4.HashBlock(this.Hasher, (byte[])output.r(), output.Q() - 22);
                // The trailing 22 bytes go to Staging2 for Reset to verify, and output is cut back
                // so the caller receives only the message.
                this.Staging2.B((byte[])output.hs(output.Q() - 22), 22);
                output.hF(output.Q() - 22);
            }
            catch (Exception exception)
            {
                ISerializable serializable = (ISerializable) exception;
                throw new OpmlException((Exception) serializable, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Prepares encryption: it builds the blockSize+2 octet prefix with the quick-check repeat,
        /// queues it in Output, and creates the zero-IV transform and a fresh Hasher. Only
        /// CryptographicException is wrapped here, and other exceptions pass through unchanged.
        /// </summary>
        public void InitializeHasher(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                IDisposable disposable = CryptoHelper4.CreateSymmetricAlgorithm(algorithm);
                CryptoHelper4.SetCipherMode(disposable as SymmetricAlgorithm, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode(disposable as SymmetricAlgorithm, PaddingMode.None);
                SymmetricEncryptedIntegrityProtectedData self = this;
                int num = CryptoHelper4.GetBlockSize(disposable as SymmetricAlgorithm) / 8;
                self.state.Remaining = num;
                ByteBuffer3 prefix = new ByteBuffer3();
                CryptoHelper4.AppendInt(prefix, this.state.Remaining + 2);
                prefix.N((prefix.Q() - 1), prefix.hx((prefix.Q() - 3)));
                prefix.N((prefix.Q() - 2), prefix.hx((prefix.Q() - 4)));
                base.Output.hB(prefix);
                SymmetricEncryptedIntegrityProtectedData self2 = this;
                IDisposable disposable2 = (IDisposable) DsaEncodedKey.CreateTransform<SymmetricAlgorithm>(disposable as SymmetricAlgorithm, key, new byte[this.state.Remaining], 118, '&');
                self2.state.Encryptor = (ICryptoTransform) disposable2;
                this.Hasher = CryptoHelper4.CreateHashAlgorithm(2);
            }
            catch (CryptographicException exception)
            {
                throw new OpmlException(exception as Exception, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Encrypts a whole message in one call: the prefix, the data and 0xD3 0x14 are hashed in
        /// that order, the digest is appended after them, and everything goes through one
        /// TransformFinalBlock. With a 16-byte block and 100 data bytes, the plaintext is 18 + 100
        /// + 2 + 20 = 140 bytes.
        /// </summary>
        public void EncryptTo(byte[] key, int keyLength, int algorithm, byte[] data, int count)
        {
            try
            {
                this.InitializeHasher(key, keyLength, algorithm);
                CryptoHelper4.HashBlock(this.Hasher, base.Output.r(), base.Output.Q());
                CryptoHelper4.HashBlock(this.Hasher, data, count);
                Array array = new byte[2];
                ((byte[]) array)[0] = unchecked((byte) 0xd3);
                ((byte[]) array)[1] = unchecked((byte) 20);
                CryptoHelper4.ApplyHashTransform(this.Hasher, (byte[]) array, 2);
                object block = new ByteBuffer3();
                ((ByteBuffer3) block).S(base.Output.r(), base.Output.Q());
                ((ByteBuffer3) block).S(data, count);
                ((ByteBuffer3) block).S(((byte[]) array), 2);
                CryptoHelper4.WriteHashDigest(this.Hasher, (ByteBuffer3) block);
                this.encryptedData.F(this.state.Encryptor.TransformFinalBlock(((ByteBuffer3) block).r(), 0, ((ByteBuffer3) block).Q()));
            }
            catch (Exception exception)
            {
                System.Exception ex = exception;
                throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Verifies the trailer after decryption: Staging2 must hold exactly 22 bytes starting with
        /// 0xD3 0x14. Those two octets (22 − 20) are hashed, and the digest is compared with the
        /// remaining 20 bytes. Any other size, header or digest raises 0x7b "The decrypted data was
        /// modified.", and on success Staging2 is emptied. It must run only after all data has been
        /// decrypted and hashed.
        /// </summary>
        public void Reset()
        {
            bool flag = true;
            if (this.Staging2.Q() == 0x16)
            {
                if ((this.Staging2.hx(0) == 0xd3) && (this.Staging2.hx(1) == 20))
                {
                    try
                    {
                        CryptoHelper4.ApplyHashTransform(this.Hasher, this.Staging2.r(), this.Staging2.Q() - 20);
                    }
                    catch (Exception exception)
                    {
                        throw new OpmlException(exception, 130, CryptoHelper4.GetErrorMessage(130));
                    }
                    this.Staging2.hw(2);
                    object digest = new ByteBuffer3();
                    CryptoHelper4.WriteHashDigest(this.Hasher, (ByteBuffer3) digest);
                    flag = !((ByteBuffer3) digest).z((byte[])this.Staging2.r(), this.Staging2.Q());
                }
            }
            if (flag)
            {
                throw new OpmlException(0x7b, "The decrypted data was modified.");
            }
            this.Staging2.l();
        }

        protected internal override void WriteBody(ByteBuffer3 output)
        {
            // The version octet precedes the ciphertext, matching the single ReadOctets(1) in
            // ParseBody.
            OpenPgpPacket.WriteNumber(output, this.state.Index, 1);
            if (!this.HasDownstream() && (this.encryptedData.Q() <= 0))
            {
                throw new OpmlException(113, CryptoHelper4.GetErrorMessage(113));
            }
            output.S(this.encryptedData.r(), this.encryptedData.Q());
        }

        protected internal override void ParseBody()
        {
            SymmetricEncryptedIntegrityProtectedData self = this;
            int num = this.ReadOctets(1);
            self.state.Index = num;
            // Only version 1 is accepted; any other value is reported with code 0x6c and the
            // version number after the octet has been read.
            if (this.state.Index == 1)
            {
                this.encryptedData.l();
                this.ReadBytesTo(this.encryptedData, -1);
            }
            else
            {
                object message = new ByteBuffer3();
                ((ByteBuffer3) message).x("Do not support version ");
                ((ByteBuffer3) message).d(this.state.Index);
                ((ByteBuffer3) message).l(" symmetrically encrypted integrity protected data packet.");
                throw new OpmlException(0x6c, ((ByteBuffer3) message).o());
            }
        }

        /// <summary>
        /// Moves stream data through three stages: raw ciphertext collects in state.Pool (Spare
        /// bytes), whole blocks are decrypted into Staging2, and everything in Staging2 except its
        /// last 22 bytes is copied to this.Buffer and hashed.
        /// </summary>
        protected internal override void Decompress()
        {
            this.ReadPos = 0;
            this.BufferLength = 0;
            Array array1 = new byte[0x20000];
            // flag selects the final-block path: it is true unless IsFinished() is true and
            // ClearState() is non-zero.
            bool flag = !this.IsFinished();
            int count = 0;
            count = this.ReadInto(((byte[]) array1), 0x20000);
            if (!flag && (this.ClearState() == 0))
            {
                flag = true;
            }
            if (count > 0)
            {
                CryptoHelper4.CopyBytes(((byte[]) array1), 0, this.state.Pool, this.Spare, count);
                this.Spare += count;
            }
            if (this.Spare > 0)
            {
                try
                {
                    // Whole-block part of the pool: 50 bytes with 16-byte blocks gives 48, and the
                    // 2 left over are moved to the front of the pool.
                    int buf = (this.Spare / this.state.Remaining) * this.state.Remaining;
                    // The final transform runs only when flag is set and the result fits the
                    // 0x20000 buffer, and it empties the pool.
                    if (flag && ((buf + this.BufferLength) < 0x20000))
                    {
                        this.Staging2.h(this.state.Encryptor.TransformFinalBlock((byte[]) this.state.Pool, 0, this.Spare));
                        this.Spare = 0;
                    }
                    else
                    {
                        Array array2 = new byte[buf];
                        this.state.Encryptor.TransformBlock(this.state.Pool, 0, buf, (byte[]) array2, 0);
                        this.Staging2.S((byte[]) array2, buf);
                        if (buf < this.Spare)
                        {
                            CryptoHelper4.CopyBytes(this.state.Pool, buf, this.state.Pool, 0, this.Spare - buf);
                            this.Spare -= buf;
                        }
                        else
                        {
                            this.Spare = 0;
                        }
                    }
                }
                catch (Exception exception)
                {
                    System.Exception ex = exception;
                    throw new OpmlException(ex, 130, CryptoHelper4.GetErrorMessage(130));
                }
            }
            // The newest 22 decrypted bytes may be the trailer, so they stay in Staging2: with 100
            // bytes staged, 78 go to the buffer and the hash, and 22 wait for the next call or for
            // Reset.
            if (this.Staging2.Q() > 0x16)
            {
                CryptoHelper4.CopyBytes((byte[])this.Staging2.r(), 0, (byte[])this.Buffer, this.BufferLength, this.Staging2.Q() - 0x16);
                this.BufferLength += this.Staging2.Q() - 0x16;
                try
                {
                    CryptoHelper4.HashBlock(this.Hasher, this.Staging2.r(), this.Staging2.Q() - 0x16);
                }
                catch (CryptographicException exception2)
                {
                    System.Security.Cryptography.CryptographicException cx = exception2;
                    throw new OpmlException((Exception) cx, 130, CryptoHelper4.GetErrorMessage(130));
                }
                this.Staging2.hw(this.Staging2.Q() - 0x16);
            }
        }

        /// <summary>
        /// On the first call the queued prefix is put in front of the buffered plaintext, so it is
        /// hashed and encrypted in stream order. Whole blocks are hashed, encrypted and written,
        /// and the rest moves to the front of this.Buffer. For example, an 18-byte prefix and 40
        /// buffered bytes make 58; with 16-byte blocks, 48 are written and 10 remain.
        /// </summary>
        protected internal override void Compress()
        {
            object combined = new ByteBuffer3();
            Array array = this.Buffer;
            int num = this.BufferLength;
            if (base.Output.Q() > 0)
            {
                ((ByteBuffer3) combined).S((byte[]) base.Output.r(), base.Output.Q());
                base.Output.l();
                ((ByteBuffer3) combined).S(this.Buffer, this.BufferLength);
                array = ((ByteBuffer3) combined).r();
                num = ((ByteBuffer3) combined).Q();
            }
            int buf = (num / this.state.Remaining) * this.state.Remaining;
            if (buf > 0)
            {
                object block = new byte[buf];
                try
                {
                    // Hashing runs on the plaintext before the transform, in the same order as
                    // EncryptTo.
                    CryptoHelper4.HashBlock(this.Hasher, ((byte[]) array), buf);
                    this.state.Encryptor.TransformBlock(((byte[]) array), 0, buf, (byte[]) block, 0);
                }
                catch (Exception exception)
                {
                    throw new OpmlException(exception, 0x7b, CryptoHelper4.GetErrorMessage(0x7b));
                }
                this.WriteBytes((byte[]) block, buf);
            }
            this.BufferLength = num - buf;
            CryptoHelper4.CopyBytes(((byte[]) array), buf, this.Buffer, 0, this.BufferLength);
        }

        /// <summary>
        /// Hashes the leftover plaintext and the octets 0xD3 0x14, appends the digest, and encrypts
        /// the leftover, trailer octets and digest with one final transform, so the stream ends in
        /// the 22-byte trailer that Reset checks.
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
                    CryptoHelper4.HashBlock(this.Hasher, (byte[]) this.Buffer, this.BufferLength);
                }
                Array array = new byte[2];
                ((byte[]) array)[0] = unchecked((byte) 0xd3);
                ((byte[]) array)[1] = unchecked((byte) 20);
                CryptoHelper4.ApplyHashTransform(this.Hasher, ((byte[]) array), 2);
                ((ByteBuffer3) remaining).S(((byte[]) array), 2);
                CryptoHelper4.WriteHashDigest(this.Hasher, (ByteBuffer3) remaining);
                ((ByteBuffer3) result).F(this.state.Encryptor.TransformFinalBlock(((ByteBuffer3) remaining).r(), 0, ((ByteBuffer3) remaining).Q()));
            }
            catch (Exception exception)
            {
                throw new OpmlException(exception, 0x7b, CryptoHelper4.GetErrorMessage(0x7b));
            }
            this.WriteBytes(((ByteBuffer3) result).r(), ((ByteBuffer3) result).Q());
        }

        /// <summary>
        /// Prints the version, then either a placeholder (with ClearState() in streaming mode) or
        /// the stored ciphertext.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.Builder.l("\r\n\tVersion: ");
            this.Builder.d(this.IsCritical());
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
                CryptoHelper4.AppendEncodedData(this.ContributorUri(), this.GetLength(), this.Builder);
            }
    System.Collections.IEnumerable enumerable1 = (System.Collections.IEnumerable) this.Builder.o();
            return (string) enumerable1;
        }
    }
}
