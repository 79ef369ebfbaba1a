/*
 * Performs RSA work for a component: generating a key pair, transforming a whole input with a
 * private key or a recipient public key, and signing or verifying a hash. RZC keeps keys,
 * certificates, settings and byte buffers, and loads the needed key into its RZi. RZi routes
 * import, export and the RSA transforms either to RSACryptoServiceProvider helpers or to an REL
 * instance. OpenStreams picks the input (caller stream, else file name, else byte buffer) and the
 * output (caller stream, file or memory), and CloseStreams copies memory output into
 * outputMessage. Signing and verifying first run PrepareHash, which hashes any input or requires a
 * stored hash.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace kwo170n
{
    internal sealed class RZC : ComponentCore
    {
        private RZi rsa;
        private RZu key;
        private RZu signerKey;
        protected internal FpS iso;
        /// <summary>
        /// This numeric selector is turned into a hash name by Fnp.P for hashing, signing and
        /// verification; vh resets it to 2.
        /// </summary>
        private int hashAlgorithm;
        private RSS certificate;
        protected internal StreamWrapperBase isp;
        private GrowableByteBuffer inputFile, outputFile, outputMessage;
        private bool useHex;
        private int keySize;
        private int saltLength;
        /// <summary>
        /// closeInput and h record, for the current operation, whether CloseStreams closes the
        /// input and the output stream; OpenStreams sets both.
        /// </summary>
        private bool closeInput;
        /// <summary>
        /// These two flags decide whether streams supplied by the caller are closed after an
        /// operation. Streams the class opens itself are marked for closing regardless.
        /// </summary>
        private bool closeInputAfterProcessing;
        private bool closeOutputAfterProcessing;
        private REk.ahu options;

        public RZC(object owner, object config) : base(config)
        {
            key = new RZu();
            options.i = new RZu();
            signerKey = new RZu();
            iso = new FpS();
            options.p = new GrowableByteBuffer();
            options.Q = new GrowableByteBuffer();
            certificate = null;
            options.u = null;
            options.t = null;
            options.F = null;
            isp = null;
            options.L = null;
            inputFile = new GrowableByteBuffer();
            outputFile = new GrowableByteBuffer();
            p = new FpS();
            outputMessage = new GrowableByteBuffer();
            options.M = false;
            I = new GrowableByteBuffer();
            options.x = new GrowableByteBuffer();
            closeInput = false;
            h = false;
            closeInputAfterProcessing = true;
            closeOutputAfterProcessing = true;
            // Progress and error callbacks reach the owner only when it is an FEd; otherwise
            // options.F stays null and YI and X do nothing.
            if (owner is FEd)
            {
                options.F = (FEd)owner;
            }

            // The key size is set before the RZi is built because vh, called below, runs rsa.m().
            // For an RSACryptoServiceProvider, rsa.m() creates a new provider of the size RZi
            // remembers.
            keySize = 1024;
            rsa = new RZi(Fnp.m("rsa"), keySize);
            saltLength = -1;
            options.B = false;
            gge = true;
            // vh needs rsa to exist. Because closeInput and h are still false here, its
            // CloseStreams call closes nothing. vh does not touch the MGF1 hash name, which is set
            // to SHA256 next.
            vh();
            options.x.m("SHA256");
        }

        public byte[] v()
        {
            byte[] value = (byte[])options.Q.w();
            return value;
        }

        /// <summary>
        /// Setting a hash value directly drops the input stream, the input bytes and the input file
        /// name. PrepareHash then finds no input and uses this value as the hash.
        /// </summary>
        public void v(byte[] value)
        {
            isp = null;
            p.X();
            inputFile.D();
            options.Q.SR(value);
        }

        public byte[] O()
        {
            byte[] value = (byte[])options.p.w();
            return value;
        }

        public void P(byte[] value)
        {
            options.p.SR(value);
        }

        public int g()
        {
            int value = hashAlgorithm;
            return value;
        }

        public void w(int value)
        {
            hashAlgorithm = value;
        }

        public bool u()
        {
            bool value = options.M;
            return value;
        }

        public void Q(bool value)
        {
            options.M = value;
        }

        public bool X()
        {
            bool value = options.B;
            return value;
        }

        public void N(bool value)
        {
            options.B = value;
        }

        public byte[] w()
        {
            byte[] value = (byte[])p.u();
            return value;
        }

        /// <summary>
        /// Clearing the stored hash makes a later PrepareHash hash the input instead. OpenStreams
        /// still prefers a caller stream or a file name over these bytes if either is set.
        /// </summary>
        public void i(byte[] value)
        {
            options.Q.D();
            p.vv(value);
        }

        public byte[] Q()
        {
            byte[] value = (byte[])outputMessage.w();
            return value;
        }

        public string E()
        {
            string value = (string)inputFile.i();
            return value;
        }

        public void f(string value)
        {
            options.Q.D();
            inputFile.m(value);
        }

        public string vR()
        {
            string value = (string)outputFile.i();
            return value;
        }

        public void K(string value)
        {
            outputFile.m(value);
        }

        public bool vv()
        {
            bool value = options.N;
            return value;
        }

        public void S(bool value)
        {
            options.N = value;
        }

        public bool vn()
        {
            bool value = useHex;
            return value;
        }

        public void O(bool value)
        {
            useHex = value;
        }

        public string vp()
        {
            string value = (string)options.x.i();
            return value;
        }

        public void r(string value)
        {
            options.x.m(value);
        }

        public string vY()
        {
            string value = (string)I.i();
            return value;
        }

        public void m(string value)
        {
            I.m(value);
        }

        public void E(RSS value)
        {
            certificate = value;
        }

        public RSS vd()
        {
            RSS value = (RSS)certificate;
            return value;
        }

        public void J(RSS value)
        {
            options.u = (RSS)value;
        }

        public RSS vO()
        {
            RSS value = (RSS)options.u;
            return value;
        }

        public void B(RSS value)
        {
            options.t = (RSS)value;
        }

        public RSS vF()
        {
            RSS value = (RSS)options.t;
            return value;
        }

        public RZu vt()
        {
            RZu value = (RZu)key;
            return value;
        }

        public void Z(RZu value)
        {
            key = value;
        }

        public RZu vg()
        {
            RZu value = (RZu)signerKey;
            return value;
        }

        public void vt(RZu value)
        {
            signerKey = value;
        }

        public RZu vA()
        {
            RZu value = (RZu)options.i;
            return value;
        }

        public void vv(RZu value)
        {
            options.i = (RZu)value;
        }

        /// <summary>
        /// Reads or writes one named setting. When setting.a() is true, the current value is
        /// returned as text, with booleans as "True" or "False". Otherwise the value is stored and
        /// an empty string is returned. Names not matched here go to the base class.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            string result;
            if (setting.y("UseOAEP"))
            {
                if (setting.a())
                {
                    result = "" + options.M;
                    return result;
                }

                options.M = setting.B();
            }
            else if (setting.y("UsePSS"))
            {
                if (setting.a())
                {
                    result = "" + options.B;
                    return result;
                }

                options.B = setting.B();
            }
            else if (setting.y("SaltLength"))
            {
                if (setting.a())
                {
                    result = "" + saltLength;
                    return result;
                }

                saltLength = setting.yx();
            }
            else if (setting.y("KeySize"))
            {
                if (setting.a())
                {
                    result = "" + keySize;
                    return result;
                }

                keySize = setting.yx();
            }
            else if (setting.y("ExchangeAlgorithm") && setting.a())
            {
                // This branch is reached only for reads. A write to ExchangeAlgorithm or
                // SignatureAlgorithm fails the test above, falls through the later names and ends
                // in base.dx.
                result = "RSA-PKCS1-KeyEx";
                return result;
            }
            else if (setting.y("SignatureAlgorithm") && setting.a())
            {
                result = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                return result;
            }
            else if (setting.y("CloseInputStreamAfterProcessing"))
            {
                if (setting.a())
                {
                    result = "" + closeInputAfterProcessing;
                    return result;
                }

                closeInputAfterProcessing = setting.B();
            }
            else if (setting.y("CloseOutputStreamAfterProcessing"))
            {
                if (setting.a())
                {
                    result = "" + closeOutputAfterProcessing;
                    return result;
                }

                closeOutputAfterProcessing = setting.B();
            }
            else if (setting.y("KeyFormat"))
            {
                if (setting.a())
                {
                    result = "" + key.Q();
                    return result;
                }

                // One key format number is applied to the private key, the signer key and the
                // recipient key alike.
                key.K(setting.yx());
                signerKey.K(setting.yx());
                options.i.K(setting.yx());
            }
            else if (setting.y("UseFIPSCompliantAPI"))
            {
                if (setting.a())
                {
                    return base.dx(setting);
                }

                // Only when the requested value differs from ComponentCore.K does the base setting
                // change and a fresh RZi get built from Fnp.m with the current key size. Keys held
                // in the RZu fields are kept and loaded again by the next operation.
                if (!ComponentCore.K == setting.B())
                {
                    base.dx(setting); rsa = new RZi(Fnp.m("rsa"), keySize);
                }
            }
            else if (setting.y("MGF1HashAlgorithm"))
            {
                if (setting.a())
                {
                    result = "" + vp();
                    return result;
                }

                r(setting.C());
            }
            else if (setting.y("OAEPparams"))
            {
                if (setting.a())
                {
                    result = "" + vY();
                    return result;
                }

                m(setting.C());
            }
            else if (setting.y("CheckDigestInfo"))
            {
                if (setting.a())
                {
                    result = "" + gge;
                    return result;
                }

                gge = setting.B();
            }
            else
            {
                return base.dx(setting);
            }

            result = "";
            return result;
        }

        /// <summary>
        /// Generates a key pair. SetKeySize applies the size to the current algorithm and has RZi
        /// remember it, so rsa.m() can build a new provider of that size. The parameters, private
        /// ones included, are then exported into key, and cryptographic failures are rewrapped as
        /// CodedException.
        /// </summary>
        public void vj()
        {
            try
            {
                SetKeySize(keySize);
                rsa.m();
                RSAParameters parameters = rsa.f(true, false);
                key.S(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
        }

        public void vI()
        {
            vh();
        }

        public void vM()
        {
            GrowableByteBuffer input = new GrowableByteBuffer(), output = new GrowableByteBuffer();
            string hashName = Fnp.P(hashAlgorithm);
            GrowableByteBuffer oaepParams = new GrowableByteBuffer();
            if (options.M && I.O() > 0)
            {
                Fnp.T(I.i(), oaepParams);
            }

            // The key is loaded before any stream is opened, so a missing or unusable key raises
            // its CodedException without touching input or output. From the try onward, the
            // finally block closes the streams.
            LoadPrivateKey(); OpenStreams();
            try
            {
                {
                    ReadInput(input);
                    // With useHex set, the input is converted by Fnp.T and copied back into input
                    // before the transform, and output is emptied to receive the result.
                    if (useHex)
                    {
                        Fnp.T(input.i(), output);
                        input.g(output.w(), output.O());
                        output.D();
                    }

                    output.D(rsa.J((byte[])input.w(), options.M, (byte[])oaepParams.w(), (string)hashName, (string)options.x.i()));
                    options.L.jY((byte[])output.w());
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(104, "An I/O exception has occurred: " + CodedException.P(ex));
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Mirrors vM, but uses the recipient public key and RZi.Q. In hex mode the conversion with
        /// Fnp.X happens after the transform instead of before.
        /// </summary>
        public void vb()
        {
            GrowableByteBuffer input = new GrowableByteBuffer(), output = new GrowableByteBuffer();
            string hashName = Fnp.P(hashAlgorithm);
            GrowableByteBuffer oaepParams = new GrowableByteBuffer();
            if (options.M && I.O() > 0)
            {
                Fnp.T(I.i(), oaepParams);
            }

            LoadPublicKey(true); OpenStreams();
            try
            {
                {
                    ReadInput(input);
                    output.D(rsa.Q((byte[])input.w(), options.M, (byte[])oaepParams.w(), (string)hashName, (string)options.x.i()));
                    if (useHex)
                    {
                        // The result is moved into input so that output can be cleared and receive
                        // the converted text.
                        input.g(output.w(), output.O());
                        output.D();
                        Fnp.X((byte[])input.w(), input.O(), output);
                    }

                    options.L.jY((byte[])output.w());
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(104, "An I/O exception has occurred: " + CodedException.P(ex));
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
            finally
            {
                CloseStreams();
            }
        }

        public void vc()
        {
            PrepareHash(); SignHash();
        }

        /// <summary>
        /// Verification also runs PrepareHash first. If any input is set, the stored hash is
        /// replaced by a fresh hash of that input before it is checked against the signature.
        /// </summary>
        public bool vl()
        {
            PrepareHash();
            bool valid = VerifyHash();
            return valid;
        }

        /// <summary>
        /// A caller stream replaces any stored hash value. OpenStreams uses it ahead of a file name
        /// or input bytes, and CloseStreams closes it only when CloseInputStreamAfterProcessing is
        /// true.
        /// </summary>
        public void vP(StreamWrapperBase stream)
        {
            options.Q.D();
            isp = stream;
        }

        /// <summary>
        /// A caller output stream is used instead of a file or memory. While it is set, the
        /// OutputFile overwrite check is skipped and outputMessage is not filled.
        /// </summary>
        public void vU(StreamWrapperBase stream)
        {
            options.L = (StreamWrapperBase)stream;
        }

        /// <summary>
        /// Resets the component. RZi gets a fresh key through rsa.m(), keys, buffers and file names
        /// are cleared, and open streams are closed. Hash selector 2, OAEP off, overwrite off,
        /// non-hex data and zero progress counters are restored. Certificates, OAEP parameters, key
        /// size, salt length, PSS and the MGF1 hash name are left unchanged.
        /// </summary>
        protected internal void vh()
        {
            rsa.m(); iso.X();
            key.ff(); options.i.ff(); signerKey.ff();
            options.Q.D(); options.p.D(); p.X(); outputMessage.D(); inputFile.D(); outputFile.D();
            CloseStreams();
            hashAlgorithm = 2;
            options.M = false;
            options.N = false;
            useHex = false;
            options.y = 0L;
            options.W = 0L;
        }

        /// <summary>
        /// An explicitly set key takes precedence. The certificate's key is used only when key.fP()
        /// is true, the same state in which, without a certificate, the method fails with code 102.
        /// After import, keySize is refreshed from the loaded algorithm, so the KeySize setting
        /// reads that size.
        /// </summary>
        private void LoadPrivateKey()
        {
            bool hasCertificate = certificate != null;
            RSAParameters parameters;
            if (key.fP() && !hasCertificate)
            {
                throw new CodedException(102, "No Key specified.");
            }

            parameters = new RSAParameters();
            if (hasCertificate && key.fP())
            {
                parameters = GetCertificateKey(certificate, false);
            }
            else
            {
                key.r(ref parameters);
            }

            try
            {
                rsa.L(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }

            keySize = rsa.K();
        }

        /// <summary>
        /// Loads the recipient key (recipient true) or the signer key (recipient false), with the
        /// same precedence as LoadPrivateKey. Certificates are asked for public parameters only.
        /// </summary>
        private void LoadPublicKey(bool recipient)
        {
            bool hasSignerCertificate = options.u != null;
            bool hasRecipientCertificate = options.t != null;
            RSAParameters parameters;
            if (recipient && options.i.fP() && !hasRecipientCertificate)
            {
                throw new CodedException(102, "No RecipientKey specified.");
            }

            // This condition reduces to !recipient && signerKey.fP() && !hasSignerCertificate, the
            // signer-side twin of the check above.
            if (!(recipient || !signerKey.fP() || hasSignerCertificate))
            {
                throw new CodedException(102, "No SignerKey specified.");
            }

            parameters = new RSAParameters();
            if (recipient)
            {
                if (hasRecipientCertificate && options.i.fP())
                {
                    parameters = GetCertificateKey(options.t, true);
                }
                else
                {
                    options.i.r(ref parameters);
                }
            }
            else
            {
                if (hasSignerCertificate && signerKey.fP())
                {
                    parameters = GetCertificateKey(options.u, true);
                }
                else
                {
                    signerKey.r(ref parameters);
                }
            }

            try
            {
                rsa.L(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }

            keySize = rsa.K();
        }

        /// <summary>
        /// When any input source is set, the hash is recomputed into options.Q, replacing a hash
        /// set through v. A stored hash is used only when there is no input at all; if that hash is
        /// empty too, the call fails with code 113.
        /// </summary>
        private void PrepareHash()
        {
            GrowableByteBuffer encoded;
            if (inputFile.O() > 0 || p.K() > 0 || isp != null)
            {
                ComputeHash(options.Q);
                // In hex mode the stored hash is kept in its Fnp.X text form. SignHash and
                // VerifyHash convert it back with Fnp.T.
                if (useHex)
                {
                    encoded = new GrowableByteBuffer();
                    Fnp.X(
                    (byte[])options.Q.w(), options.Q.O(), encoded);
                    options.Q.g(encoded.w(), encoded.O());
                }
            }
            else if (options.Q.O() <= 0)
            {
                throw new CodedException(113, "Input data or HashValue must be specified.");
            }
        }

        /// <summary>
        /// Any failure while extracting or adjusting the certificate key, not only cryptographic
        /// ones, is reported as code 121.
        /// </summary>
        private RSAParameters GetCertificateKey(RSS source, bool publicOnly)
        {
            RSAParameters parameters = new RSAParameters();
            try
            {
                parameters = (RSAParameters)RSv.O(source, publicOnly);
                RSv.ft(ref parameters);
                return parameters;
            }
            catch (Exception)
            {
                throw new CodedException(121, "The specified certificate is not suitable for this operation.");
            }
        }

        /// <summary>
        /// Prepares isp and options.L for one operation and records in closeInput and h which of
        /// them CloseStreams must close. Progress counters are zeroed first.
        /// </summary>
        private void OpenStreams()
        {
            options.W = 0L;
            options.y = 0L;
            // The overwrite check applies only when output goes to a named file rather than a
            // caller stream, and only while the overwrite flag options.N is false.
            if (options.L == null && outputFile.O() > 0 && !options.N && Fnp.E(outputFile.i()))
            {
                throw new CodedException(111, "OutputFile already exists and Overwrite is False.");
            }

            h = closeInput = false;
            // Input priority is a caller stream, else the input file, else the input bytes p.
            // Streams created here are marked for closing.
            if (isp == null)
            {
                closeInput = true;
                if (inputFile.O() > 0)
                {
                    try
                    {
                        isp = new RiX(inputFile.i());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new CodedException(305, "An I/O exception has occurred: " + CodedException.P(ex));
                    }
                }
                else
                {
                    isp = new RiB(p.u());
                }
            }
            else
            {
                closeInput = closeInputAfterProcessing;
            }

            try
            {
                // The input length feeds progress percentages. When it cannot be read, -1 makes vN
                // report the percent as -1.
                options.y = isp.bh();
            }
            catch (IOException)
            {
                options.y = -1L;
            }

            if (options.L == null)
            {
                h = true;
                if (outputFile.O() > 0)
                {
                    try
                    {
                        options.L = (StreamWrapperBase)(object)(new RiM(outputFile.i()));
                    }
                    catch (FileNotFoundException ex)
                    {
                        // If the output file cannot be opened, the input opened above is closed
                        // before the exception leaves.
                        CloseStreams();
                        throw new CodedException(s, "An I/O exception has occurred: " + CodedException.P(ex));
                    }
                    catch (Exception)
                    {
                        CloseStreams();
                        throw;
                    }
                }
                else
                {
                    options.L = (StreamWrapperBase)(object)(new MemoryStreamWrapper());
                }
            }
            else
            {
                h = closeOutputAfterProcessing;
            }
        }

        /// <summary>
        /// Closes only the streams flagged by OpenStreams and nulls them, so the next operation
        /// opens fresh ones. Output held in memory is first copied into outputMessage, which Q
        /// returns.
        /// </summary>
        private void CloseStreams()
        {
            try
            {
                if (closeInput && isp != null)
                {
                    isp.bF();
                    isp = null;
                }

                if (h && options.L != null)
                {
                    if ((object)options.L is MemoryStreamWrapper)
                    {
                        outputMessage.SR(((MemoryStreamWrapper)(object)options.L).Q());
                    }

                    options.L.bF();
                    options.L = null;
                }
            }
            catch (IOException)
            {
                throw new CodedException(304, "Error writing data.");
            }
        }

        /// <summary>
        /// Hashes the whole input in 262144-byte (256 KiB) chunks. Each chunk goes to Fnp.J with
        /// the final flag false and is reported to vN. A last call with gfr, length 0 and the final
        /// flag true writes the digest into target. Streams are opened and closed here, so
        /// PrepareHash needs no stream handling.
        /// </summary>
        private void ComputeHash(GrowableByteBuffer target)
        {
            string hashName = Fnp.P(hashAlgorithm);
            byte[] buffer = new byte[262144];
            int read = 0;
            OpenStreams();
            try
            {
                {
                    HashAlgorithm hash = (HashAlgorithm)EZd.yW(hashName);
                    while (true)
                    {
                        read = isp.jR(buffer);
                        if (read > 0)
                        {
                            Fnp.J(hash, buffer, read, false, target);
                        }

                        // vN ignores a count of 0 or less, so the last read adds nothing to
                        // progress before the loop exits.
                        vN(read);
                        if (read <= 0)
                        {
                            break;
                        }
                    }

                    Fnp.J(hash, gfr, 0, true, target);
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(104, "An I/O exception has occurred: " + CodedException.P(ex));
            }
            catch (CryptographicException ex)
            {
                throw new CodedException(106, CodedException.P(ex));
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// The signature buffer is cleared before signing, so a failed signature leaves it empty
        /// rather than holding an older one. In hex mode the hash text is converted with Fnp.T,
        /// signed, and the signature stored as text through Fnp.X.
        /// </summary>
        private void SignHash()
        {
            string hashName = Fnp.P(hashAlgorithm);
            LoadPrivateKey();
            options.p.D();
            GrowableByteBuffer signature, hashValue;
            try
            {
                if (useHex)
                {
                    signature = new GrowableByteBuffer();
                    hashValue = new GrowableByteBuffer();
                    Fnp.T(options.Q.i(), hashValue);
                    signature.SR(rsa.f((byte[])hashValue.w(), (string)hashName, options.B, saltLength));
                    Fnp.X((byte[])signature.w(), signature.O(), options.p);
                }
                else
                {
                    options.p.SR(rsa.f((byte[])options.Q.w(), (string)hashName, options.B, saltLength));
                }
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
        }

        /// <summary>
        /// Loads the signer key, requires a signature (code 124 otherwise), and copies or
        /// hex-converts hash and signature into local buffers. RZi.T then receives the PSS flag,
        /// the salt length and the CheckDigestInfo setting gge.
        /// </summary>
        private bool VerifyHash()
        {
            string hashName = Fnp.P(hashAlgorithm);
            GrowableByteBuffer hashValue = new GrowableByteBuffer(), signature = new GrowableByteBuffer();
            bool valid;
            LoadPublicKey(false);
            if (options.p.O() <= 0)
            {
                throw new CodedException(124, "HashSignature must be specified.");
            }

            if (useHex)
            {
                Fnp.T(options.p.i(), signature);
                Fnp.T(options.Q.i(), hashValue);
            }
            else
            {
                hashValue.g(options.Q.w(), options.Q.O());
                signature.g(options.p.w(), options.p.O());
            }

            try
            {
                valid = rsa.T((byte[])hashValue.w(), (string)hashName, (byte[])signature.w(), options.B, saltLength, gge);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }

            return valid;
        }

        /// <summary>
        /// Appends the remaining input to target in 262144-byte reads, stopping at the first read
        /// that returns 0 or less.
        /// </summary>
        private void ReadInput(GrowableByteBuffer target)
        {
            byte[] buffer = new byte[262144];
            int read = 0;
            do
            {
                read = isp.jR(buffer);
                if (read > 0)
                {
                    target.u(buffer, read);
                }
            }
            while (read > 0);
        }

        private int GetKeySize()
        {
            int size = rsa.K();
            return size;
        }

        private void SetKeySize(int size)
        {
            rsa.a(size);
        }

        /// <summary>
        /// Adds count to the processed total and reports it with a percentage of the input length,
        /// capped at 100. Example: with length 1000 and 900 already counted, count 200 gives 1100,
        /// and 1100 * 100 / 1000 = 110 is reported as 100. With a length of 0 or -1 the percent
        /// stays -1.
        /// </summary>
        public void vN(long count)
        {
            int percent;
            if (count <= 0)
            {
                return;
            }

            long processed = options.W + count;
            options.W = processed;
            percent = -1;
            if (options.y > 0L)
            {
                percent = (int)(1L * options.W * 100L / options.y);
                if (percent > 100)
                {
                    percent = 100;
                }
            }

            X(options.W, percent);
        }

        public override void YI(int code, string message)
        {
            if (options.F != null)
            {
                options.F.pz(code, message);
            }
        }

        public void X(long processed, int percent)
        {
            if (options.F != null)
            {
                options.F.nA(processed, percent);
            }
        }

        /// <summary>
        /// The outcome depends only on key and check. Step 9 resets round, then step 4 tests ((key
        /// ^ check) - 16) ^ 0. If key ^ check equals 16, it runs Interlocked.CompareExchange and
        /// returns the value location held before. Otherwise it returns 8 and leaves location
        /// untouched.
        /// </summary>
        internal static int d(ref int location, int value, int comparand, char key, int check)
        {
            int result = 0, parity = 0;
            int round = 0;
            char[] table = ndg.Dc;
            int step = 9;
            while (true)
            {
                switch (step)
                {
                    case 0:
                    case 3:
                        round++;
                        // key * key + key equals key times (key + 1) and is even, even after int
                        // wraparound, since wrapping shifts by a multiple of 2^32. So step 7
                        // always moves to step 10, which returns.
                        parity = key * key;
                        parity = key + parity;
                        step = 7;
                        break;
                    case 1:
                        result = 8;
                        step = 0;
                        break;
                    case 4:
                        step = ((key ^ check) - 16 ^ round) == 0 ? 6 : 1;
                        break;
                    case 5:
                        step = 4;
                        break;
                    case 6:
                        result = Interlocked.CompareExchange(ref location, value, comparand);
                        // A value minus itself is 0, so this always moves to step 0.
                        step = table[74] - table[74];
                        break;
                    case 7:
                        step = parity % 2 != 0 ? 4 : 10;
                        break;
                    case 9:
                        round = 0;
                        step = 4;
                        break;
                    case 10:
                    case 11:
                        return result;
                    default:
                        step = 9;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Wraps one AsymmetricAlgorithm. Import, export and the RSA transforms go to
    /// RSACryptoServiceProvider helpers when the algorithm is that type; otherwise the algorithm is
    /// cast to REL.
    /// </summary>
    internal sealed class RZi
    {
        /// <summary>
        /// This size is used when m builds a new provider, and only the constructor and a change
        /// it.
        /// </summary>
        private int keySize;
        private AsymmetricAlgorithm algorithm = null;

        internal RZi(AsymmetricAlgorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        internal RZi(AsymmetricAlgorithm algorithm, int keySize)
        {
            this.algorithm = algorithm;
            this.keySize = keySize;
        }

        /// <summary>
        /// The size is read through EZd from the current algorithm instance, not taken from the
        /// remembered field, so after an import it follows the loaded key.
        /// </summary>
        public int K()
        {
            try
            {
                return EZd.yx(algorithm);
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
        }

        public void a(int size)
        {
            try
            {
                EZd.yx(algorithm, size);
                keySize = size;
            }
            catch (CryptographicException ex)
            {
                throw new CodedException((Exception)ex);
            }
        }

        /// <summary>
        /// For RSACryptoServiceProvider the instance is replaced by a new one of the remembered
        /// size, which drops any loaded key. Other algorithms are reset through REL.dz.
        /// </summary>
        public void m()
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                algorithm = new RSACryptoServiceProvider(keySize);
            }
            else
            {
                ((REL)algorithm).dz();
            }
        }

        public void L(RSAParameters parameters)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                Hi.B<RSA>((RSACryptoServiceProvider)algorithm, parameters, 'ϭ', 1018);
            }
            else
            {
                ((REL)algorithm).ImportParameters(parameters);
            }
        }

        public RSAParameters i(bool includePrivate)
        {
            RSAParameters parameters = f(includePrivate, true);
            return parameters;
        }

        public RSAParameters f(bool includePrivate, bool complete)
        {
            RSAParameters parameters;
            if (algorithm is RSACryptoServiceProvider)
            {
                parameters = Rnj.e<RSA>((RSACryptoServiceProvider)algorithm, includePrivate, 984, 'Ϫ');
            }
            else
            {
                parameters = ((REL)algorithm).H(includePrivate, complete);
            }

            return parameters;
        }

        /// <summary>
        /// On the provider path only data and useOaep reach the helper; the OAEP parameters, hash
        /// name and MGF1 hash name take effect only on the REL path. J splits the same way.
        /// </summary>
        public byte[] Q(byte[] data, bool useOaep, byte[] oaepParams, object hashName, string mgfHashName)
        {
            object result;
            if (algorithm is RSACryptoServiceProvider)
            {
                result = nak.t<RSACryptoServiceProvider>((RSACryptoServiceProvider)algorithm, data, useOaep, 412, 'ǳ');
            }
            else
            {
                result = ((REL)algorithm).N(data, useOaep, oaepParams, hashName, mgfHashName);
            }

            return (byte[])result;
        }

        public byte[] J(byte[] data, bool useOaep, byte[] oaepParams, object hashName, string mgfHashName)
        {
            object result;
            if (algorithm is RSACryptoServiceProvider)
            {
                result = nak.t<RSACryptoServiceProvider>((RSACryptoServiceProvider)algorithm, data, useOaep, 679, '˗');
            }
            else
            {
                result = ((REL)algorithm).m(data, useOaep, oaepParams, hashName, mgfHashName);
            }

            return (byte[])result;
        }

        /// <summary>
        /// PSS needs the REL path: with RSACryptoServiceProvider it fails with code 101. saltLength
        /// is likewise passed only on the REL path.
        /// </summary>
        public byte[] f(byte[] hash, string hashName, bool usePss, int saltLength)
        {
            object result;
            if (algorithm is RSACryptoServiceProvider)
            {
                if (usePss)
                {
                    throw new CodedException(101, "Not supported.");
                }

                result = Fa.K<RSACryptoServiceProvider, string>((RSACryptoServiceProvider)algorithm, hash, hashName, 119, 66);
            }
            else
            {
                result = ((REL)algorithm).v(hash, hashName, usePss, hashName, saltLength);
            }

            return (byte[])result;
        }

        /// <summary>
        /// As with signing, PSS is refused on the provider path, which also ignores saltLength and
        /// checkDigestInfo.
        /// </summary>
        public bool T(byte[] hash, string hashName, byte[] signature, bool usePss, int saltLength, bool checkDigestInfo)
        {
            bool valid;
            if (algorithm is RSACryptoServiceProvider)
            {
                if (usePss)
                {
                    throw new CodedException(101, "Not supported.");
                }

                valid = FTi.o<string, RSACryptoServiceProvider>((RSACryptoServiceProvider)algorithm, hash, hashName, signature, ';', 'X');
            }
            else
            {
                valid = ((REL)algorithm).k(hash, hashName, signature, usePss, hashName, saltLength, checkDigestInfo);
            }

            return valid;
        }
    }
}
