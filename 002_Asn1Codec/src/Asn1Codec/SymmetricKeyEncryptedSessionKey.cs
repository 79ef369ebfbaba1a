/*
 * Reads, writes and uses an OpenPGP symmetric key encrypted session key packet: a version octet, a
 * symmetric algorithm octet, an S2K specifier and optional encrypted key bytes. DecryptSessionKey
 * passes the password and the algorithm's key size to the S2K object to fill sessionKey. When
 * encrypted key bytes are present, it uses that value as the key to decrypt them in CFB mode with
 * a zero IV.
 */
namespace Asn1Codec
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using MelmeTro.src;

    internal sealed class SymmetricKeyEncryptedSessionKey : OpenPgpPacket
    {
        private ByteBuffer3 encryptedKey = new ByteBuffer3();
        private S2k s2k = new S2k();
        private byte algorithm;

        private int version;

        public SymmetricKeyEncryptedSessionKey()
        {
            this.SetLength(3);
            // New packets default to version 4, the only version ParseBody accepts, and algorithm
            // 3.
            this.version = 4;
            this.algorithm = 3;
        }

        public int GetVersion()
        {
            base.ReadPacket();
            return this.version;
        }

        /// <summary>
        /// Unlike the other getters, it returns the algorithm without calling base.ReadPacket()
        /// first.
        /// </summary>
        public byte HasSubpacketFlag()
        {
            return this.algorithm;
        }

        public void SetAlgorithm(byte algorithm)
        {
            // StartReading runs only when the value changes, so setting the same algorithm again
            // has no effect.
            if (this.algorithm != algorithm)
            {
                this.algorithm = algorithm;
                this.StartReading();
            }
        }

        public S2k Reset()
        {
            base.ReadPacket();
            return this.s2k;
        }

        /// <summary>
        /// Hides the base ReadPacket: it reads the packet, then returns the encrypted key bytes.
        /// </summary>
        public byte[] ReadPacket()
        {
            base.ReadPacket();
            return this.encryptedKey.r();
        }

        public int GetEncryptedKeyLength()
        {
            base.ReadPacket();
            return this.encryptedKey.Q();
        }

        public void DecryptSessionKey(string password, ByteBuffer3 sessionKey)
        {
            try
            {
                this.Reset().l(sessionKey, password, CryptoHelper4.GetSymmetricKeySize(this.algorithm));
                // Without encrypted key bytes, the S2K result stays as the session key; otherwise
                // it serves as the key for decrypting them, and the result is passed to
                // sessionKey.F.
                if ((this.ReadPacket() != null) && (this.GetEncryptedKeyLength() > 0))
                {
                    IDisposable disposable = CryptoHelper4.CreateSymmetricAlgorithm((int) this.algorithm);
                    CryptoHelper4.SetCipherMode(disposable as SymmetricAlgorithm, CipherMode.CFB);
                    CryptoHelper4.SetPaddingMode(disposable as SymmetricAlgorithm, PaddingMode.None);
                    IDisposable disposable2 = (IDisposable) FeedRequestHandler.DecryptWith(disposable as SymmetricAlgorithm, sessionKey.r(), new byte[CryptoHelper4.GetBlockSize(disposable as SymmetricAlgorithm) / 8], 650, 757);
                    sessionKey.F(((ICryptoTransform) disposable2).TransformFinalBlock(this.ReadPacket(), 0, this.GetEncryptedKeyLength()));
                }
            }
            catch (Exception exception)
            {
                // Any failure, from the S2K step or the cipher, is reported as code 130 with the
                // original as inner exception.
                ISerializable serializable = (ISerializable) exception;
                throw new OpmlException((Exception) serializable, 130, CryptoHelper4.GetErrorMessage(130));
            }
        }

        protected internal override void WriteBody(ByteBuffer3 output)
        {
            OpenPgpPacket.WriteNumber(output, this.version, 1);
            OpenPgpPacket.WriteNumber(output, this.algorithm & 0xFF, 1);
            OpenPgpPacket.WriteSubpacket(output, this.s2k);
            if (this.encryptedKey.Q() >= 0)
            {
                output.S(this.encryptedKey.r(), this.encryptedKey.Q());
            }
        }

        protected internal override void ParseBody()
        {
            // All fields are read before the version is checked, so an unsupported packet is fully
            // consumed before error 0x6c is raised.
            this.version = this.ReadOctets(1);
            this.algorithm = (byte) this.ReadOctets(1);
            this.ReadSubpacket(this.s2k);
            this.encryptedKey.l();
            this.ReadBytesTo(this.encryptedKey, -1);
            if (this.version != 4)
            {
                ByteBuffer3 message = new ByteBuffer3();
                message.x("Do not support version ");
                message.d(this.version);
                message.l(" symmetric key encrypted session key packet.");
                throw new OpmlException(0x6c, message.o());
            }
        }

        public override string ToString()
        {
            base.ToString();
            base.Builder.l("\r\n\tVersion: ");
            base.Builder.d(this.GetVersion());
            base.Builder.l("\r\n\tSymmetric Algorithm: ");
            base.Builder.l(CryptoHelper4.GetSymmetricAlgorithmName(this.HasSubpacketFlag()));
            base.Builder.l("\r\n\tS2K: ");
            base.Builder.l(ValueHelper2.ConvertToString<object>(this.s2k, 'ʨ', 651));
            base.Builder.l("\r\n\tEncrypted Session Key: ");
            CryptoHelper4.AppendEncodedData(this.ReadPacket(), this.GetEncryptedKeyLength(), base.Builder);
    System.IConvertible convertible1 = (System.IConvertible) base.Builder.o();
            return (string) convertible1;
        }
    }
}
