/*
 * Holds the parts of a DSA key in byte buffers and moves them between raw byte arrays,
 * System.Security.Cryptography.DSAParameters and key text. Setters pass through WriteBuffer and
 * getters through ReadBuffer. Text import first checks the text for a known header or XML marker,
 * then picks one of two decoders by BufferUtil.W; both end in LoadParameters. Text export picks
 * one of three formatters by the value of parts.j, and each formatter first gathers the buffers
 * through CopyParameters.
 */
namespace Asn1Codec
{
    sealed class DsaKeyWrapper : ConnectionBase
    {
        /// <summary>
        /// LoadParameters maps the DSAParameters fields onto storage as follows: P to parts.k, Q to
        /// subprime, G to parts.a, Y to parts.N and X to privateKey.
        /// </summary>
        private ByteBuffer subprime;
        private ByteBuffer privateKey;
        /// <summary>
        /// ExportPublicKeyPem and ExportPrivateKeyPem each write into their own buffer here, and
        /// each passes K() on that buffer before exporting.
        /// </summary>
        private ByteBuffer exportBuffer;
        private ByteBuffer privateExportBuffer;
        /// <summary>
        /// Apart from the key parts, parts.j selects the export path. With 0 the export goes
        /// through ExportEncodedTo, with 2 through ExportPrivateTo, and with any other value
        /// through ExportPublicTo.
        /// </summary>
        private ParameterBlock.DsaParts parts;

        public DsaKeyWrapper()
        {
            parts = new ParameterBlock.DsaParts();
            parts.k = new ByteBuffer();
            subprime = new ByteBuffer();
            parts.a = new ByteBuffer();
            parts.N = new ByteBuffer();
            privateKey = new ByteBuffer();
            exportBuffer = new ByteBuffer();
            privateExportBuffer = new ByteBuffer();
            // Reset touches every buffer, so it must run after all of them are created above;
            // called earlier, it would hit null fields.
            Reset();
            // A new instance starts on the ExportEncodedTo path.
            parts.j = 0;
        }

        public DsaKeyWrapper(byte[] x, byte[] y, byte[] rg, byte[] s)
            : this()
        {
            parts.k.u(x);
            subprime.u(y);
            parts.a.u(rg);
            parts.N.u(s);
        }

        /// <summary>
        /// The five-array form also fills privateKey; the four-array form leaves it as Reset left
        /// it.
        /// </summary>
        public DsaKeyWrapper(byte[] x, byte[] y, byte[] rg, byte[] s, byte[] j)
            : this()
        {
            parts.k.u(x);
            subprime.u(y);
            parts.a.u(rg);
            parts.N.u(s);
            privateKey.u(j);
        }

        public byte[] GetGenerator()
        {
            return ReadBuffer(parts.a) as byte[];
        }

        public void SetGenerator(byte[] rg)
        {
            // A null array gives size 0, which WriteBuffer handles with K() rather than an
            // exception; the other single-array setters follow the same pattern.
            WriteBuffer(parts.a, rg, 0, rg == null ? 0 : rg.Length);
        }

        public void SetGeneratorRange(byte[] rg, int offset, int size)
        {
            WriteBuffer(parts.a, rg, offset, size);
        }

        public byte[] GetPrime()
        {
            return ReadBuffer(parts.k) as byte[];
        }

        public void SetPrime(byte[] x)
        {
            WriteBuffer(parts.k, x, 0, x == null ? 0 : x.Length);
        }

        public void SetPrimeRange(byte[] x, int offset, int size)
        {
            WriteBuffer(parts.k, x, offset, size);
        }

        public byte[] GetSubprime()
        {
            return ReadBuffer(subprime) as byte[];
        }

        public void SetSubprime(byte[] y)
        {
            WriteBuffer(subprime, y, 0, y == null ? 0 : y.Length);
        }

        public void SetSubprimeRange(byte[] y, int offset, int size)
        {
            WriteBuffer(subprime, y, offset, size);
        }

        /// <summary>
        /// Returns the privateKey buffer, the value that CopyParameters places in DSAParameters.X.
        /// </summary>
        public byte[] GetDnTag()
        {
            return ReadBuffer(privateKey) as byte[];
        }

        public void SetPrivateKey(byte[] x)
        {
            WriteBuffer(privateKey, x, 0, x == null ? 0 : x.Length);
        }

        public void SetPrivateKeyRange(byte[] x, int offset, int size)
        {
            WriteBuffer(privateKey, x, offset, size);
        }

        public byte[] GetPublicKey()
        {
            return ReadBuffer(parts.N) as byte[];
        }

        public void SetPublicKey(byte[] s)
        {
            WriteBuffer(parts.N, s, 0, s == null ? 0 : s.Length);
        }

        public void SetPublicKeyRange(byte[] s, int offset, int size)
        {
            WriteBuffer(parts.N, s, offset, size);
        }

        public int GetCounter()
        {
            return parts.j;
        }

        public void SetCounter(int kind)
        {
            parts.j = kind;
        }

        public string ExportPublicKeyPem()
        {
            if (IsEmpty())
            {
                return "";
            }
            exportBuffer.K();
            // The format switch here matches the one in ExportPrivateKeyPem; the only difference
            // is the false flag, so X is left out of the copied parameters.
            if (parts.j == 0)
            {
                ExportEncodedTo(false, exportBuffer);
            }
            else if (parts.j == 2)
            {
                ExportPrivateTo(false, exportBuffer);
            }
            else
            {
                ExportPublicTo(false, exportBuffer);
            }
            return exportBuffer.Q();
        }

        public void ImportPublicKeyPem(string x)
        {
            // Null text, or text for which StringUtil.LengthOf returns zero or less, is ignored
            // and leaves the current key unchanged.
            if (x == null || StringUtil.LengthOf(x, 594, 625) <= 0)
            {
                return;
            }
            // Throws CryptoException 122 before any decoding when the text carries none of the
            // public markers.
            ValidateKeyText(x, false);
            if (BufferUtil.W(x))
            {
                DecodePemKey(x, false);
            }
            else
            {
                LoadEncodedKey(x, false);
            }
        }

        public string ExportPrivateKeyPem()
        {
            // LacksPrivateKey is also true for an empty key, so this returns "" without reaching
            // the formatters.
            if (LacksPrivateKey())
            {
                return "";
            }
            privateExportBuffer.K();
            if (parts.j == 0)
            {
                ExportEncodedTo(true, privateExportBuffer);
            }
            else if (parts.j == 2)
            {
                ExportPrivateTo(true, privateExportBuffer);
            }
            else
            {
                ExportPublicTo(true, privateExportBuffer);
            }
            return privateExportBuffer.Q();
        }

        public void ImportPrivateKeyPem(string x)
        {
            if (x == null || StringUtil.LengthOf(x, 717, 750) <= 0)
            {
                return;
            }
            ValidateKeyText(x, true);
            if (BufferUtil.W(x))
            {
                DecodePemKey(x, true);
            }
            else
            {
                LoadEncodedKey(x, true);
            }
        }

        public void ImportParameters(System.Security.Cryptography.DSAParameters s)
        {
            LoadParameters(s, true);
        }

        /// <summary>
        /// With encrypt false, X is neither read nor cleared, so an earlier private key survives a
        /// public-only load. Each null field in s clears its buffer through WriteBuffer.
        /// </summary>
        public void LoadParameters(System.Security.Cryptography.DSAParameters s, bool encrypt)
        {
            SetPrime(s.P);
            SetSubprime(s.Q);
            SetGenerator(s.G);
            SetPublicKey(s.Y);
            if (encrypt)
            {
                SetPrivateKey(s.X);
            }
            BufferUtil.d(parts.k);
            BufferUtil.d(subprime);
            BufferUtil.d(parts.a);
            BufferUtil.d(parts.N);
            BufferUtil.d(privateKey);
        }

        public void ExportParameters(ref System.Security.Cryptography.DSAParameters s)
        {
            CopyParameters(ref s, true);
        }

        /// <summary>
        /// Only non-empty buffers are written to s, so fields of s whose buffers report S() of zero
        /// keep whatever value the caller passed in. X is copied only when decrypt is true and
        /// privateKey is non-empty.
        /// </summary>
        public void CopyParameters(ref System.Security.Cryptography.DSAParameters s, bool decrypt)
        {
            if (parts.k.S() > 0)
            {
                s.P = GetPrime();
            }
            if (subprime.S() > 0)
            {
                s.Q = GetSubprime();
            }
            if (parts.a.S() > 0)
            {
                s.G = GetGenerator();
            }
            if (parts.N.S() > 0)
            {
                s.Y = GetPublicKey();
            }
            if (decrypt && privateKey.S() > 0)
            {
                s.X = GetDnTag();
            }
            CertificateHelper.NormalizeDsaParameters(ref s);
        }

        public void Reset()
        {
            parts.k.K();
            subprime.K();
            parts.a.K();
            parts.N.K();
            privateKey.K();
            exportBuffer.K();
            privateExportBuffer.K();
        }

        public bool IsEmpty()
        {
            // The key counts as empty only when every one of the five buffers reports S() of zero
            // or less; one filled part is enough to make it non-empty.
            if (parts.k.S() <= 0 && subprime.S() <= 0 &&
                parts.a.S() <= 0 && parts.N.S() <= 0 &&
                privateKey.S() <= 0)
            {
                return true;
            }
            return false;
        }

        public bool LacksPrivateKey()
        {
            if (IsEmpty() || privateKey.S() <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies only P, G, Q and Y. The private key and the export selector parts.j keep this
        /// instance's values.
        /// </summary>
        public void CopyFrom(DsaKeyWrapper s)
        {
            parts.k.X(s.parts.k.j(), s.parts.k.S());
            parts.a.X(s.parts.a.j(), s.parts.a.S());
            subprime.X(s.subprime.j(), s.subprime.S());
            parts.N.X(s.parts.N.j(), s.parts.N.S());
        }

        public override object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone refers to the same ByteBuffer
            // objects as the original for the directly held fields.
            object o = MemberwiseClone();
            return o;
        }

        /// <summary>
        /// Casts the result of j() to byte[], so a non-array result throws InvalidCastException.
        /// </summary>
        private byte[] ReadBuffer(ByteBuffer buffer)
        {
            return (byte[])buffer.j();
        }

        /// <summary>
        /// Rule: when rg is null or size is zero or less, the buffer gets K() and no range check
        /// runs. Otherwise the segment must fit in rg. For example, a length of 10 with offset 4
        /// and size 7 gives 11 &gt; 10, which throws CryptoException 105.
        /// </summary>
        private void WriteBuffer(ByteBuffer buffer, byte[] rg, int offset, int size)
        {
            if (rg == null || size <= 0)
            {
                buffer.K();
                return;
            }
            if (offset + size > rg.Length)
            {
                throw new CryptoException(105, "DSA key parameters incorrect.");
            }
            buffer.u(TextCodec3.CopySegment(rg, offset, size));
        }

        private void ExportEncodedTo(bool reverse, ByteBuffer s)
        {
            // Fills a fresh DSAParameters so that fields with empty buffers stay null, then
            // encodes it through CertificateHelper.ExportDsaPublicPem.
            System.Security.Cryptography.DSAParameters rsap = default(System.Security.Cryptography.DSAParameters);
            CopyParameters(ref rsap, reverse);
            EncodeInto(rsap, s);
        }

        private void LoadEncodedKey(string x, bool ascii)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.i(x);
            // DecodeParameters parses the original string x; the buffer built from x serves only
            // to reject text whose S() is zero or less.
            if (buffer.S() > 0)
            {
                System.Security.Cryptography.DSAParameters s = DecodeParameters(x);
                LoadParameters(s, ascii);
            }
        }

        /// <summary>
        /// Unlike the other two formatters, this one throws CryptoException 102 itself on an empty
        /// key, because it is public and can be called directly.
        /// </summary>
        public void ExportPublicTo(bool reverse, ByteBuffer s)
        {
            if (IsEmpty())
            {
                throw new CryptoException(102, "No Key specified.");
            }
            System.Security.Cryptography.DSAParameters rsap = default(System.Security.Cryptography.DSAParameters);
            CopyParameters(ref rsap, reverse);
            s.i(CertificateHelper.DsaToXml(rsap, reverse));
        }

        public void DecodePemKey(string x, bool ascii)
        {
            // Uses Certificate kind 17, where DecodeParameters uses kind 7; the ascii flag decides
            // whether X is loaded.
            System.Security.Cryptography.DSAParameters s = (System.Security.Cryptography.DSAParameters)
                CertificateHelper.GetDsaKeyParameters(new Certificate(17, x, "", "*"));
            LoadParameters(s, ascii);
        }

        public void ExportPrivateTo(bool reverse, ByteBuffer s)
        {
            System.Security.Cryptography.DSAParameters rsap = default(System.Security.Cryptography.DSAParameters);
            CopyParameters(ref rsap, reverse);
            s.i(CertificateHelper.Bx(rsap));
        }

        private void ValidateKeyText(string x, bool ro)
        {
            bool passes = false;
            string xml;
            string pem;
            string r = "<DSAKeyValue>";
            ByteBuffer text = new ByteBuffer();
            text.i(x);
            // The marker checks below run on the buffer after Y().
            text.Y();
            // Private text passes with either BEGIN header. Failing that, it passes with a
            // DSAKeyValue root whose <X> or <x> element is found at a position greater than 0.
            if (ro)
            {
                xml = "-----BEGIN DSA PRIVATE";
                pem = "-----BEGIN PRIVATE";
                passes = text.jc(xml) || text.jc(pem);
                if (!passes && text.jc(r))
                {
                    passes = text.jS("<X>") > 0 ||
                             text.jS("<x>") > 0;
                }
            }
            else
            {
                // Public text passes with either BEGIN prefix or the DSAKeyValue marker. No
                // element check is made, so XML that also holds X is accepted here.
                xml = "-----BEGIN DSA";
                pem = "-----BEGIN PUBLIC";
                passes = text.jc(xml) ||
                         text.jc(pem) ||
                         text.jc(r);
            }
            if (!passes)
            {
                throw new CryptoException(122, "The specified key is invalid.");
            }
        }

        /// <summary>
        /// Returns nothing; the result goes into the caller's buffer through O().
        /// </summary>
        public static void EncodeInto(System.Security.Cryptography.DSAParameters s,
            ByteBuffer buffer)
        {
            buffer.O(CertificateHelper.ExportDsaPublicPem(s));
        }

        public static System.Security.Cryptography.DSAParameters DecodeParameters(string x)
        {
            System.Security.Cryptography.DSAParameters s = (
                System.Security.Cryptography.DSAParameters)
                CertificateHelper.GetDsaKeyParameters(new Certificate(7, x, "", "*"));
            return s;
        }

        internal sealed class PemSection
        {
            internal string Header;
            internal string Footer;
            internal bool IsPrivate;
            internal string Content;
            internal bool IsEncrypted;
        }
    }
}
