/*
 * Holds the fields of a one-pass signature packet (version, signature type, hash algorithm,
 * public-key algorithm, key id and a nested flag) and writes or parses its body in that order.
 * Getters run ReadPacket first, and setters call StartReading only on a real change. Only version
 * 3 parses, and writing needs a non-empty key id.
 */
namespace Asn1Codec
{
    internal sealed class OnePassSignaturePacket : OpenPgpPacket
    {
        private int version;

        private int hashAlgorithm;

        private ByteBuffer3 keyId = new ByteBuffer3();

        /// <summary>
        /// Defaults: version 3, signature type 0 (kept in PacketTag), public-key algorithm 1 (kept
        /// in Length), hash algorithm 2, and not nested.
        /// </summary>
        public OnePassSignaturePacket()
        {
            this.SetLength(4);
            this.version = 3;
            this.PacketTag = 0;
            this.Length = 1;
            this.hashAlgorithm = 2;
            this.IsPartial = false;
        }

        public int GetVersion()
        {
            this.ReadPacket();
            return this.version;
        }

        public int GetSignatureType()
        {
            this.ReadPacket();
            return PacketTag;
        }

        public void SetSignatureType(int signatureType)
        {
            if (PacketTag != signatureType)
            {
                PacketTag = signatureType;
                this.StartReading();
            }
        }

        public int Reset()
        {
            this.ReadPacket();
            return Length;
        }

        /// <summary>
        /// Sets the public-key algorithm kept in Length. Because this overload takes an int,
        /// ParseBody writes base.ReadOctets to reach the byte reader instead of this method.
        /// </summary>
        public void ReadOctets(int algorithm)
        {
            if (Length != algorithm)
            {
                Length = algorithm;
                this.StartReading();
            }
        }

        public int GetHashAlgorithm()
        {
            this.ReadPacket();
            return hashAlgorithm;
        }

        public void SetHashAlgorithm(int algorithm)
        {
            if (hashAlgorithm != algorithm)
            {
                hashAlgorithm = algorithm;
                this.StartReading();
            }
        }

        /// <summary>
        /// Returns the key id bytes after parsing.
        /// </summary>
        public byte[] GetPassword()
        {
            this.ReadPacket();
            return keyId.GetBytes();
        }

        public void SetKeyId(byte[] id, int length)
        {
            if (!keyId.EqualsBytes(id, length))
            {
                keyId.SetBytes(id, length);
                this.StartReading();
            }
        }

        public bool IsNested()
        {
            this.ReadPacket();
            return this.IsPartial;
        }

        public void SetNested(bool value)
        {
            if (this.IsPartial != value)
            {
                this.IsPartial = value;
                this.StartReading();
            }
        }

        /// <summary>
        /// An empty key id throws OpmlException 114 after four bytes are already in output. The
        /// last byte is 0 when IsPartial is true and 1 otherwise, and ParseBody reverses this
        /// mapping.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output)
        {
            OpenPgpPacket.WriteNumber(output, this.version, 1);
            OpenPgpPacket.WriteNumber(output, PacketTag, 1);
            OpenPgpPacket.WriteNumber(output, this.hashAlgorithm, 1);
            OpenPgpPacket.WriteNumber(output, Length, 1);
            if (keyId.GetLength() <= 0)
            {
                throw new OpmlException(114, CryptoHelper4.GetErrorMessage(114));
            }

            OpenPgpPacket.WriteKeyId(output, keyId.GetBytes(), keyId.GetLength());
            OpenPgpPacket.WriteNumber(output, this.IsPartial ? 0 : 1, 1);
        }

        /// <summary>
        /// A version other than 3 throws OpmlException 108 before any other field is read.
        /// </summary>
        protected internal override void ParseBody()
        {
            this.version = base.ReadOctets(1);
            if (this.version != 3)
            {
                throw new OpmlException(108, "Unsupport version of One-Pass Signature Packet.");
            }

            PacketTag = base.ReadOctets(1);
            this.hashAlgorithm = base.ReadOctets(1);
            Length = base.ReadOctets(1);
            keyId.Clear();
            ReadKeyId(keyId);
            this.IsPartial = base.ReadOctets(1) == 0;
        }

        public override string ToString()
        {
            base.ToString();
            Builder.Append("\r\n\tVersion: ");
            Builder.AppendNumber(this.GetVersion());
            Builder.Append("\r\n\tSignature Type: ");
            Builder.AppendNumber(this.GetSignatureType());
            Builder.Append(", ");
            Builder.Append(CryptoHelper4.GetSignatureTypeName(this.GetSignatureType()));
            Builder.Append("\r\n\tHash Algorithm: ");
            Builder.Append(CryptoHelper4.GetHashAlgorithmName(this.GetHashAlgorithm()));
            Builder.Append("\r\n\tPublic-key Algorithm: ");
            Builder.Append(CryptoHelper4.GetPublicKeyAlgorithmName(this.Reset()));
            Builder.Append("\r\n\tKeyId: ");
            // The key id is always printed as 8 bytes, whatever its stored length.
            CryptoHelper4.AppendEncodedData(this.GetPassword(), 8, Builder);
            Builder.Append("\r\n\tNested: ");
            Builder.Append(this.IsNested() ? "True" : "False");
            return Builder.ToText();
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct KeyHolder
        {
            internal TypedList<ColumnRule> Items;
        }
    }
}
