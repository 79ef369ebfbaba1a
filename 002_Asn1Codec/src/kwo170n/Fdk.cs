/*
 * Builds the stream chain that turns plain content into an S/MIME message and keeps the options
 * for it. Settings are set through the small getters and setters, and then y(StreamWrapperBase,
 * ...) wraps the source in stages. The stages run in this order: a content reader, optional
 * compression either before or after signing, optional signing (multipart/signed or opaque), and
 * optional encryption. Each stage may add a base64 encoder and a tracing wrapper. settings.Y
 * always holds the MIME header of the current outermost part. Each new stage takes that header as
 * its inner header and then replaces it.
 */
using System.Security.Cryptography;
namespace kwo170n
{
    /// <summary>
    /// Keeps S/MIME options across calls. The fields set by y() (contentReader, settings.Y,
    /// settings.fqs, base.v, signRequested) describe the last chain that was built.
    /// </summary>
    internal sealed class Fdk : RdS
    {
        public const string jed = ".input";
        public const string jee = ".encrypt";
        public const string x = ".compress";
        public const string L = ".sign";
        /// <summary>
        /// Passed to FgQ as its third argument. It is read only when ggv selects multipart/signed
        /// output.
        /// </summary>
        private bool multipartSignOption;
        private bool signFlag;
        /// <summary>
        /// Records the sign flag of the last y() call. Nothing else in this class reads it.
        /// </summary>
        private bool signRequested;
        private bool signDefaultFlag;
        private string envelopeOption;
        /// <summary>
        /// Holds the recipient certificates. Each element is cast to RSS in y() when encryption is
        /// requested, so any other element type fails at that cast.
        /// </summary>
        private ObjectVector recipientCertificates;
        private RSS signerCertificate;
        /// <summary>
        /// Is null until y() runs. m(), T() and y(string, ...) dereference it, so
        /// y(StreamWrapperBase, ...) must be called first. Signing wraps this reader rather than
        /// the current stream.
        /// </summary>
        private FgC contentReader;
        /// <summary>
        /// Holds the cipher name and key size (k, t), the signing hash name (U), the current outer
        /// header (Y), the trace target (W) and the flags forwarded to the signing and encryption
        /// stages.
        /// </summary>
        private EMT.A settings;
        /// <summary>
        /// Sets the same defaults as g(). Signing is multipart by default (ggv true). No cipher,
        /// signing hash or trace is set, and settings.I is "sha256".
        /// </summary>
        internal Fdk(object owner) : base(owner)
        {
            settings = new EMT.A();
            multipartSignOption = false;
            base.v = false;
            ggv = true;
            settings.fqs = false;
            ggw = false;
            settings.l = true;
            settings.x = true;
            signFlag = false;
            signRequested = false;
            settings.e = false;
            signDefaultFlag = true;
            settings.c = true;
            settings.I = "sha256";
            envelopeOption = "";
            ggx = "";
            settings.R = false;
            settings.Y = "";
            settings.k = "";
            settings.t = 0;
            settings.U = "";
            recipientCertificates = new ObjectVector();
            signerCertificate = null;
            ggy = null;
            contentReader = null;
            settings.W = null;
        }

        /// <summary>
        /// Restores the constructor defaults so the object can be reused. The recipient list is
        /// replaced with a new ObjectVector rather than cleared, so a list passed earlier to v()
        /// keeps its contents. The built chain is dropped.
        /// </summary>
        public void g()
        {
            multipartSignOption = false;
            base.v = false;
            ggv = true;
            settings.fqs = false;
            ggw = false;
            settings.l = true;
            settings.x = true;
            signFlag = false;
            signRequested = false;
            settings.e = false;
            signDefaultFlag = true;
            settings.c = true;
            settings.I = "sha256";
            envelopeOption = "";
            ggx = "";
            settings.R = false;
            settings.Y = "";
            settings.k = "";
            settings.t = 0;
            settings.U = "";
            recipientCertificates = new ObjectVector();
            signerCertificate = null;
            ggy = null;
            contentReader = null;
            settings.W = null;
        }

        public byte[] m()
        {
            // Returns null if the reader's result is not a byte array.
            return contentReader.u() as byte[];
        }

        public byte[] T()
        {
            return contentReader.N();
        }

        public ObjectVector H()
        {
            return recipientCertificates;
        }

        public void v(ObjectVector certificates)
        {
            recipientCertificates = certificates;
        }

        public RSS P()
        {
            return signerCertificate;
        }

        public RSS K()
        {
            // Returns null when the stored object is not an RSS.
            return ggy as RSS;
        }

        public void g(RSS certificate)
        {
            ggy = certificate;
        }

        public void S(RSS certificate)
        {
            signerCertificate = certificate;
        }

        /// <summary>
        /// Maps settings.k back through Fdj.i. When the result is non-empty and passes the AES or
        /// RC2 checks, it appends "CBC" and the key size settings.t, so the name carries the size
        /// that E() derived.
        /// </summary>
        public string i()
        {
            string algorithm = Fdj.i(settings.k);
            if (!TextByteUtil.ca(algorithm) && (TextByteUtil.Be(algorithm, "AES") || TextByteUtil.Be(algorithm, "RC2")))
            {
                algorithm = StringConcatProxy.K<object, object, object>(algorithm, "CBC", settings.t, 'Ǻ', 426);
            }

            return algorithm;
        }

        /// <summary>
        /// Normalises the cipher name and derives the key size from it. For example, "RC2CBC40"
        /// gives t = 40 and "AESCBC192" gives t = 192, and the AES dotted forms map the same way.
        /// Any unlisted name gives t = 0.
        /// </summary>
        public void E(string algorithm)
        {
            algorithm = ResultColumn.F<string>(algorithm, 235, 'Ö');
            settings.k = TextByteUtil.H(algorithm);
            if (StringEqualsProxy.Q<string, string>(settings.k, "RC2CBC40", 279, 301))
            {
                settings.t = 40;
            }
            else if (StringEqualsProxy.Q<string, string>(settings.k, "RC2CBC64", 162, 152))
            {
                settings.t = 64;
            }
            else if (StringEqualsProxy.Q<string, string>(settings.k, "RC2CBC128", 716, 758) || StringEqualsProxy.Q<string, string>(settings.k, "1.2.840.113549.3.2", 550, 540))
            {
                settings.t = 128;
            }
            else if (StringEqualsProxy.Q<string, string>(settings.k, "AESCBC128", 875, 849) || StringEqualsProxy.Q<string, string>(settings.k, "2.16.840.1.101.3.4.1.2", 134, 188))
            {
                settings.t = 128;
            }
            else if (StringEqualsProxy.Q<string, string>(settings.k, "AESCBC192", 24, 34) || StringEqualsProxy.Q<string, string>(settings.k, "2.16.840.1.101.3.4.1.22", 61, 7))
            {
                settings.t = 192;
            }
            else if (StringEqualsProxy.Q<string, string>(settings.k, "AESCBC256", 670, 676) || StringEqualsProxy.Q<string, string>(settings.k, "2.16.840.1.101.3.4.1.42", 948, 910))
            {
                settings.t = 256;
            }
            else
            {
                settings.t = 0;
            }

            // Fdj.O replaces the name, presumably with a dotted identifier. If the result is the
            // RC2 or AES-128 identifier and no size was found above, 128 is used as the fallback.
            settings.k = Fdj.O(settings.k);
            if ((settings.k.Equals("1.2.840.113549.3.2") || settings.k.Equals("2.16.840.1.101.3.4.1.2")) && settings.t == 0)
            {
                settings.t = 128;
            }
        }

        public bool C()
        {
            return ggw;
        }

        public void O(bool value)
        {
            ggw = value;
        }

        public void K(string value)
        {
            settings.I = value;
        }

        public string w()
        {
            return settings.I;
        }

        public string B()
        {
            return envelopeOption;
        }

        public void C(string value)
        {
            envelopeOption = value;
        }

        public void m(string value)
        {
            ggx = value;
        }

        public string E()
        {
            return ggx;
        }

        public bool r()
        {
            return multipartSignOption;
        }

        public void f(bool value)
        {
            multipartSignOption = value;
        }

        public void gv(bool value)
        {
            ggv = value;
        }

        public void gg(bool value)
        {
            settings.l = value;
        }

        public void gW(bool value)
        {
            settings.x = value;
        }

        public void gn(bool value)
        {
            signFlag = value;
        }

        public string D()
        {
            return settings.U;
        }

        public void gS(string value)
        {
            settings.U = value;
        }

        public void y(string first, string second, string third, string fourth)
        {
            contentReader.v(first, second, third, fourth);
        }

        public string Q()
        {
            return settings.Y;
        }

        public bool f()
        {
            return settings.e;
        }

        public void gq(bool value)
        {
            settings.e = value;
        }

        public void gE(FdB trace)
        {
            settings.W = trace;
        }

        /// <summary>
        /// Tracing is on only when a trace target is set and its T() returns true. Every stage
        /// checks this separately.
        /// </summary>
        public bool Z()
        {
            return settings.W != null && settings.W.T();
        }

        public bool Ug()
        {
            return signDefaultFlag;
        }

        public void gh(bool value)
        {
            signDefaultFlag = value;
        }

        public void gj(bool value)
        {
            settings.c = value;
        }

        public bool Um()
        {
            return settings.c;
        }

        public void gA(bool value)
        {
            settings.R = value;
        }

        public bool UT()
        {
            return settings.R;
        }

        /// <summary>
        /// Builds the output chain from the innermost stage outward and returns the outermost
        /// stream. When hashAlgorithm is 0 and signing is requested, the id comes from settings.U.
        /// The returned stream must be read to produce the message, and settings.Y afterwards holds
        /// its outer header.
        /// </summary>
        public StreamWrapperBase y(StreamWrapperBase source, bool encrypt, bool compress, bool sign, string header, bool encode, int hashAlgorithm)
        {
            bool useBase64 = encode;
            StreamWrapperBase stream;
            settings.fqs = encrypt;
            base.v = compress;
            signRequested = sign;
            // GetHashAlgorithmId throws CodedException 194 if settings.U is not one of its
            // recognised names.
            if (sign && hashAlgorithm == 0)
            {
                hashAlgorithm = GetHashAlgorithmId(settings.U);
            }

            if (this.Z())
            {
                source = new Fdn(source, settings.W, jed, header);
            }

            // Is built over the raw or traced source with the caller's header. The reader is kept
            // so that m(), T() and the signing stage can use it.
            contentReader = new FgC(source, header, hashAlgorithm);
            stream = contentReader;
            // The input's header is the outer header until a stage replaces it, so the first stage
            // gets it whichever stage that is.
            settings.Y = header;
            // settings.e puts compression inside the signature. In that case the compressed part
            // gets its own header, and base64 is used only when no sign or encrypt stage follows.
            // Those later stages handle the encoding of the outer part.
            if (compress && settings.e)
            {
                stream = new Fga(stream, header);
                useBase64 = encode && !sign && !encrypt;
                settings.Y = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Disposition: attachment; filename=smime.p7z\r\n", '_', 79);
                settings.Y = FL.t<string, string, string, string>(settings.Y, "Content-Transfer-Encoding: ", useBase64 ? "base64" : "binary", "\r\n\r\n", 356, 'İ');
                if (useBase64)
                {
                    stream = new FgY(stream);
                }

                if (this.Z())
                {
                    stream = new Fdn(stream, settings.W, x, settings.Y);
                }

                // Re-creates the reader over the compressed stream so the signing stage below
                // signs the compressed part and its new header.
                contentReader = new FgC(stream, settings.Y, hashAlgorithm);
            }

            if (sign)
            {
                // An unmatched id yields an empty string here, which then appears as an empty
                // micalg value.
                string micAlgorithm = GetHashAlgorithmName(hashAlgorithm);
                // Opaque signed data is base64-encoded only if it is the outermost part, that is,
                // with no encryption and no compression applied after signing.
                useBase64 = encode && !encrypt && (!compress || settings.e);
                // ggv selects multipart/signed, which wraps the reader in FgQ with a fresh
                // boundary and no base64 layer. Otherwise FdH produces opaque
                // application/pkcs7-mime signed data.
                if (ggv)
                {
                    string boundary = CreateBoundary();
                    stream = new FgQ(contentReader, boundary, multipartSignOption, settings.l, settings.x, signFlag, hashAlgorithm, signerCertificate, ggy, signDefaultFlag, settings.c, settings.R);
                    settings.Y = "MIME-Version: 1.0\r\n";
                    // The micalg and boundary values are joined into the multipart/signed header
                    // here. The same boundary string is the one passed to FgQ, so the header and
                    // the body agree.
                    settings.Y = EkR.f(new string[]
                    {
                        settings.Y,
                        "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=",
                        micAlgorithm,
                        "; boundary=\"",
                        boundary,
                        "\"\r\n\r\n"
                    }, 'ƕ', 435);
                }
                else
                {
                    stream = new FdH(contentReader, settings.l, settings.x, signFlag, hashAlgorithm, signerCertificate, ggy, signDefaultFlag, settings.c, settings.R);
                    settings.Y = "Mime-Version: 1.0\r\n";
                    settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n", 'q', 97);
                    if (useBase64)
                    {
                        settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Transfer-Encoding: base64\r\n", '̟', 783);
                    }

                    settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n", 'Ϟ', 974);
                    if (useBase64)
                    {
                        stream = new FgY(stream);
                    }
                }

                // Traces the signed part under the ".sign" stage name, with the header just built.
                if (this.Z())
                {
                    stream = new Fdn(stream, settings.W, L, settings.Y);
                }
            }

            // Compression after signing wraps the whole signed stream, with the signature header
            // as its inner header. Base64 is then skipped only if encryption follows.
            if (compress && !settings.e)
            {
                stream = new Fga(stream, settings.Y);
                useBase64 = encode && !encrypt;
                settings.Y = "Content-Type: application/pkcs7-mime; smime-type=compressed-data; name=\"smime.p7z\"\r\n";
                settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Disposition: attachment; filename=smime.p7z\r\n", 'ï', 255);
                settings.Y = FL.t<string, string, string, string>(settings.Y, "Content-Transfer-Encoding: ", useBase64 ? "base64" : "binary", "\r\n\r\n", 475, 'Ə');
                if (useBase64)
                {
                    stream = new FgY(stream);
                }

                if (this.Z())
                {
                    stream = new Fdn(stream, settings.W, x, settings.Y);
                }
            }

            if (encrypt)
            {
                // Collects the encoded form of each recipient certificate from DA(). An empty list
                // gives a zero-length array, which is passed to FgM with a count of 0.
                byte[][] recipients = new byte[recipientCertificates.v()][];
                for (int index = 0; index < recipientCertificates.v(); index++)
                {
                    recipients[index] = ((RSS)recipientCertificates.i(index)).DA();
                }

                // Passes the cipher name and key size derived by E(), the flags ggw and
                // settings.c, the hash name settings.I, and the envelope and ggx strings.
                stream = new FgM(stream, settings.Y, recipients, recipientCertificates.v(), settings.k, settings.t, ggw, settings.c, settings.I, envelopeOption, ggx);
                settings.Y = "Mime-Version: 1.0\r\n";
                settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Type: application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\"\r\n", 'Đ', 256);
                // Unlike the earlier stages, encryption uses the caller's encode flag directly,
                // because nothing is wrapped around it.
                if (encode)
                {
                    settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Transfer-Encoding: base64\r\n", 'Ô', 196);
                }

                settings.Y = TwoPartConcatProxy.B<string, string>(settings.Y, "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n", '\u001E', 14);
                if (encode)
                {
                    stream = new FgY(stream);
                }

                if (this.Z())
                {
                    stream = new Fdn(stream, settings.W, jee, settings.Y);
                }
            }

            return stream;
        }

        /// <summary>
        /// Hashes data with the algorithm named in settings.U, then signs the digest. Crypto
        /// failures are rethrown as CodedException.
        /// </summary>
        public byte[] gp(byte[] data)
        {
            try
            {
                // Only CryptographicException is converted below. The CodedException that
                // GetHashAlgorithmId throws for an unrecognised settings.U passes through
                // unchanged.
                int hashAlgorithm = GetHashAlgorithmId(settings.U);
                byte[] digest = RaQ.L(GetHashAlgorithmName(hashAlgorithm), data);
                return FgQ.T(digest, signerCertificate, hashAlgorithm, settings.l, settings.x, signFlag, ggy, signDefaultFlag, settings.c, settings.R);
            }
            catch (CryptographicException exception)
            {
                throw new CodedException(exception);
            }
        }

        /// <summary>
        /// Maps a hash name or its dotted identifier to an internal id: sha1→1, md5→2, sha-224→3,
        /// sha-256→4, sha-384→5, sha-512→6. Names go through Http2ConnectionState.T before
        /// comparison. sha-224 is lower-cased with ToLower instead.
        /// </summary>
        private static int GetHashAlgorithmId(string algorithm)
        {
            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(algorithm, 338, 'ŵ'), "sha1", 84, 110) || StringEqualsProxy.Q<string, string>(algorithm, "1.3.14.3.2.26", 49, 11))
            {
                return 1;
            }

            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(algorithm, 629, 'ɒ'), "md5", 644, ComponentCore.r) || StringEqualsProxy.Q<string, string>(algorithm, "1.2.840.113549.2.5", 668, 678))
            {
                return 2;
            }

            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(algorithm, 560, 'ȗ'), "sha-256", 513, 571) || StringEqualsProxy.Q<string, string>(algorithm, "2.16.840.1.101.3.4.2.1", 234, 208))
            {
                return 4;
            }

            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(algorithm, 954, 'Ν'), "sha-384", 13, 55) || StringEqualsProxy.Q<string, string>(algorithm, "2.16.840.1.101.3.4.2.2", 776, 818))
            {
                return 5;
            }

            if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(algorithm, 89, '~'), "sha-512", 614, 604) || StringEqualsProxy.Q<string, string>(algorithm, "2.16.840.1.101.3.4.2.3", 163, 153))
            {
                return 6;
            }

            if (algorithm.ToLower().Equals("sha-224") || algorithm.Equals("2.16.840.1.101.3.4.2.4"))
            {
                return 3;
            }

            throw new CodedException(194, "Unrecognized hash algorithm.");
        }

        /// <summary>
        /// Inverse of GetHashAlgorithmId for ids 1–6. Any other id returns an empty string instead
        /// of throwing.
        /// </summary>
        private static string GetHashAlgorithmName(int algorithmId)
        {
            string name = "";
            if (algorithmId == 1)
            {
                name = "sha1";
            }
            else if (algorithmId == 2)
            {
                name = "md5";
            }
            else if (algorithmId == 4)
            {
                name = "sha-256";
            }
            else if (algorithmId == 5)
            {
                name = "sha-384";
            }
            else if (algorithmId == 6)
            {
                name = "sha-512";
            }
            else if (algorithmId == 3)
            {
                name = "sha-224";
            }

            return name;
        }

        /// <summary>
        /// Seeds an Rpi instance with bytes from this object's hash code and runs vp(1) and vu(2).
        /// It then prefixes "boundary" to the ASCII text of hasher.P().
        /// </summary>
        private string CreateBoundary()
        {
            byte[] seed = TextByteUtil.HH(HashCodeProxy.K<object>(this, '̵', 878));
            Rpi hasher = new Rpi(null, new object());
            hasher.u(seed);
            // CodedException from these calls is swallowed, and the boundary is built from whatever state the
            // hasher holds.
            try
            {
                hasher.vp(1);
                hasher.vu(2);
            }
            catch (CodedException)
            {
            }

            return TwoPartConcatProxy.B<string, string>("boundary", Asn1Codec.PemEncodingHelper.DecodeAsciiText(hasher.P()), 'ɝ', 589);
        }
    }
}
