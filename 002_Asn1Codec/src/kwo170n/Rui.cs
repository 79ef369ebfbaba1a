/*
 * Signs and verifies DSA hash signatures. Input comes from a caller stream, a file name or a byte
 * array and is hashed with the algorithm selected by keys.r. The resulting hash, or one supplied
 * directly, is signed with the Key or checked against the signer key. Setting input clears the
 * stored hash, and setting a hash drops the inputs, so only one source is active. Progress and
 * error notices go to an FnB owner when one is given, settings are read and written by name
 * through dx, and a static helper C reads a property through reflection.
 */
namespace kwo170n
{
    internal sealed class Rui : ComponentCore
    {
        /// <summary>
        /// LoadKey and LoadSignerKey both load into this one object, so whichever ran last decides
        /// which key it holds.
        /// </summary>
        private Ruu signer;
        private GrowableByteBuffer signature;
        private GrowableByteBuffer hashValue;
        /// <summary>
        /// When true, hashValue and signature hold text that Fnp.T turns back into bytes before
        /// use, and results are written back through Fnp.X.
        /// </summary>
        private bool encoded;
        private RSS certificate;
        /// <summary>
        /// Null unless the constructor's owner is an FnB; while it is null, progress and error
        /// callbacks are dropped.
        /// </summary>
        private FnB listener;
        /// <summary>
        /// The caller-supplied or internally opened input stream; CloseInput sets it to null after
        /// every hash pass.
        /// </summary>
        protected internal StreamWrapperBase R;
        /// <summary>
        /// Holds a file name; when non-empty and R is null, OpenInput reads that file.
        /// </summary>
        protected internal GrowableByteBuffer j;
        /// <summary>
        /// In-memory input bytes, used when neither R nor j is set.
        /// </summary>
        protected internal FpS ipg;
        /// <summary>
        /// Holds -1 when the stream length could not be read, which switches the progress percent
        /// off.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        private int keySize;
        private int hashSignatureFormat;
        /// <summary>
        /// Set by OpenInput on each pass; true when this object opened the stream itself and must
        /// close it.
        /// </summary>
        private bool closeInput;
        private bool closeInputStreamAfterProcessing;
        /// <summary>
        /// keys.o is the Key used for signing, keys.W is the signer key used for verifying, keys.h
        /// is the signer certificate, and keys.r selects the hash algorithm.
        /// </summary>
        private nQg.acg keys;
        public Rui(object owner, object config) : base(config)
        {
            keys = new nQg.acg();
            keys.o = new DsaKeyComponents();
            keys.W = new DsaKeyComponents();
            signature = new GrowableByteBuffer();
            hashValue = new GrowableByteBuffer();
            certificate = null;
            keys.h = null;
            listener = null;
            R = null;
            j = new GrowableByteBuffer();
            ipg = new FpS();
            closeInput = false;
            closeInputStreamAfterProcessing = true;
            if (owner is FnB)
            {
                listener = (FnB)owner;
            }
            // keySize must be set before the signer is built from it.
            keySize = 1024;
            hashSignatureFormat = 0;
            signer = new Ruu(Fnp.m("dsa"), keySize);
            // WO runs last because it calls signer.S() and resets the buffers and keys assigned
            // above.
            WO();
        }
        public byte[] Q()
        {
            return hashValue.w();
        }
        /// <summary>
        /// Supplying a hash directly drops all input sources, so PrepareHash uses this value
        /// instead of hashing data.
        /// </summary>
        public void P(byte[] value)
        {
            R = null;
            ipg.X();
            j.D();
            hashValue.SR(value);
        }
        public byte[] J()
        {
            return signature.w();
        }
        public void u(byte[] value)
        {
            signature.SR(value);
        }
        /// <summary>
        /// keys.r is the number that Fnp.P turns into a hash algorithm name; WO resets it to 2.
        /// </summary>
        public int i()
        {
            return keys.r;
        }
        public void L(int value)
        {
            keys.r = value;
        }
        public byte[] v()
        {
            return ipg.u();
        }
        /// <summary>
        /// Setting input data clears the stored hash so that PrepareHash hashes afresh instead of
        /// reusing the old value.
        /// </summary>
        public void i(byte[] value)
        {
            hashValue.D();
            ipg.vv(value);
        }
        public string L()
        {
            return j.i();
        }
        /// <summary>
        /// A file name also clears the stored hash, for the same reason.
        /// </summary>
        public void r(string value)
        {
            hashValue.D();
            j.m(value);
        }
        public bool O()
        {
            return encoded;
        }
        public void Q(bool value)
        {
            encoded = value;
        }
        public DsaKeyComponents S()
        {
            return keys.o;
        }
        public void y(DsaKeyComponents value)
        {
            keys.o = value;
        }
        public DsaKeyComponents a()
        {
            return keys.W;
        }
        public void f(DsaKeyComponents value)
        {
            keys.W = value;
        }
        public void H(RSS value)
        {
            certificate = value;
        }
        public RSS B()
        {
            return certificate;
        }
        public void E(RSS value)
        {
            keys.h = value;
        }
        public RSS WQ()
        {
            return keys.h;
        }
        /// <summary>
        /// When a() is true the call is a read and returns the current value as a string; otherwise
        /// the value is applied and an empty string is returned. Names not handled here go to the
        /// base.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            if (setting.y("ExchangeAlgorithm"))
            {
                if (setting.a())
                {
                    // Reads return an empty string and writes are ignored.
                    return "";
                }
            }
            else if (setting.y("KeySize"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", keySize, 'Σ', 'Ϝ');
                }
                keySize = setting.yx();
            }
            else if (setting.y("SignatureAlgorithm"))
            {
                if (setting.a())
                {
                    // A fixed identifier is reported, and writes have no effect.
                    return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                }
            }
            else if (setting.y("CloseInputStreamAfterProcessing"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", closeInputStreamAfterProcessing, 'ͭ', '̒');
                }
                closeInputStreamAfterProcessing = setting.B();
            }
            else if (setting.y("KeyFormat"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", keys.o.S(), '͔', '̫');
                }
                // KeyFormat is applied to both the Key and the signer key, so signing and
                // verifying use the same format.
                keys.o.w(setting.yx());
                keys.W.w(setting.yx());
            }
            else if (setting.y("UseFIPSCompliantAPI"))
            {
                if (setting.a())
                {
                    return base.dx(setting);
                }
                // The signer is rebuilt only when the flag actually changes, which discards any
                // key already loaded into it; the current keySize carries over.
                if (ComponentCore.K != setting.B())
                {
                    base.dx(setting);
                    signer = new Ruu(Fnp.m("dsa"), keySize);
                }
            }
            else if (setting.y("HashSignatureFormat"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", hashSignatureFormat, ':', 'E');
                }
                hashSignatureFormat = setting.yx();
            }
            else
            {
                return base.dx(setting);
            }
            return "";
        }
        /// <summary>
        /// Applies keySize to the signer, calls S on it, and stores the parameters from v(true,
        /// false) into the Key, so a later LoadKey puts those same parameters back. Crypto failures
        /// surface as CodedException.
        /// </summary>
        public void WJ()
        {
            try
            {
                SetKeySize(keySize);
                signer.S();
                System.Security.Cryptography.DSAParameters parameters = signer.v(true, false);
                keys.o.vR(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
        }
        public void Wi()
        {
            WO();
        }
        public void Wv()
        {
            // PrepareHash must run first so that hashValue is filled from the input before Sign
            // reads it.
            PrepareHash();
            Sign();
        }
        public bool WL()
        {
            // The hash is prepared the same way before checking, so both operations see identical
            // input handling.
            PrepareHash();
            return Verify();
        }
        public void a(StreamWrapperBase input)
        {
            // A new stream makes any stored hash stale.
            hashValue.D();
            R = input;
        }
        /// <summary>
        /// Leaves keySize, hashSignatureFormat, both certificates and
        /// closeInputStreamAfterProcessing untouched. Everything else is reset, including the hash
        /// algorithm, which goes back to 2.
        /// </summary>
        protected internal void WO()
        {
            signer.S();
            keys.o.C();
            keys.W.C();
            hashValue.D();
            signature.D();
            ipg.X();
            j.D();
            CloseInput();
            keys.r = 2;
            totalBytes = 0L;
            processedBytes = 0L;
            encoded = false;
        }
        /// <summary>
        /// The Key wins when both a Key and a certificate are present; the certificate is read only
        /// if the Key is empty. keySize is then refreshed from the loaded signer.
        /// </summary>
        private void LoadKey()
        {
            bool hasCertificate = certificate != null;
            if (keys.o.a() && !hasCertificate)
            {
                throw new CodedException(102, "No Key specified.");
            }
            System.Security.Cryptography.DSAParameters parameters = default(System.Security.Cryptography.DSAParameters);
            if (hasCertificate && keys.o.a())
            {
                parameters = ReadCertificateKey(certificate);
            }
            else
            {
                keys.o.vv(ref parameters);
            }
            try
            {
                signer.B(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            keySize = signer.L();
        }
        /// <summary>
        /// Mirrors LoadKey for the signer key and signer certificate, loading into the same signer
        /// object.
        /// </summary>
        private void LoadSignerKey()
        {
            bool hasCertificate = keys.h != null;
            if (keys.W.a() && !hasCertificate)
            {
                throw new CodedException(102, "No SignerKey specified.");
            }
            System.Security.Cryptography.DSAParameters parameters = default(System.Security.Cryptography.DSAParameters);
            if (hasCertificate && keys.W.a())
            {
                parameters = ReadCertificateKey(keys.h);
            }
            else
            {
                keys.W.vv(ref parameters);
            }
            try
            {
                signer.B(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            keySize = signer.L();
        }
        /// <summary>
        /// Any input source (file name, byte data or stream) triggers a fresh hash that replaces
        /// hashValue. With no input, an existing hashValue is used as is, and an empty one raises
        /// error 113.
        /// </summary>
        private void PrepareHash()
        {
            if (j.O() > 0 || ipg.K() > 0 || R != null)
            {
                HashInput(hashValue);
                // In encoded mode the binary hash is rewritten through Fnp.X, so hashValue has the
                // form that Sign and Verify read back with Fnp.T.
                if (encoded)
                {
                    GrowableByteBuffer converted = new GrowableByteBuffer();
                    Fnp.X(hashValue.w(), hashValue.O(), converted);
                    hashValue.g(converted.w(), converted.O());
                }
            }
            else if (hashValue.O() <= 0)
            {
                throw new CodedException(113, "Input data or HashValue must be specified.");
            }
        }
        /// <summary>
        /// Measures the significant byte length of X() on the parameters exported by
        /// signer.L(false), skipping leading zero bytes, and compares it with the hash size.
        /// </summary>
        private void CheckHashSize(GrowableByteBuffer hash, int size)
        {
            DsaKeyComponents key = new DsaKeyComponents();
            try
            {
                System.Security.Cryptography.DSAParameters parameters = signer.L(false);
                key.vR(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            byte[] subprime = key.X();
            int length = subprime.Length;
            int index = 0;
            while (length > 0 && subprime[index] == 0)
            {
                length--;
                index++;
            }
            // Example: with a 20-byte value, a 16-byte hash throws error 106 asking for a 160 bit
            // or larger hash, while a 32-byte hash is passed to hash.H(0, 20).
            if (length > size)
            {
                GrowableByteBuffer message = new GrowableByteBuffer();
                message.m("Incorrect hash size for DSA.  Requires a ");
                message.T(length * 8);
                message.S(" bit or larger hash.");
                throw new CodedException(106, message.i());
            }
            if (length < size)
            {
                hash.H(0, length);
            }
        }
        private void SetKeySize(int size)
        {
            signer.T(size);
        }
        /// <summary>
        /// Any failure while reading or adjusting the certificate's parameters becomes error 121,
        /// and the original exception is not kept.
        /// </summary>
        private System.Security.Cryptography.DSAParameters ReadCertificateKey(RSS source)
        {
            try
            {
                System.Security.Cryptography.DSAParameters parameters = (System.Security.Cryptography.DSAParameters)RSv.u(source);
                RSv.g(ref parameters);
                return parameters;
            }
            catch (System.Exception)
            {
                throw new CodedException(121, "The specified certificate is not suitable for this operation.");
            }
        }
        private void OpenInput()
        {
            // A file name takes priority over byte data when no stream was set. Streams opened
            // here are always closed afterwards, while a caller's stream follows
            // closeInputStreamAfterProcessing.
            totalBytes = processedBytes = 0L;
            closeInput = false;
            if (R == null)
            {
                closeInput = true;
                if (j.O() > 0)
                {
                    try
                    {
                        R = new RiX(j.i());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        // A missing file is reported as error 305 with the exception's message
                        // appended.
                        throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ȏ', 543));
                    }
                }
                else
                {
                    R = new RiB(ipg.u());
                }
            }
            else
            {
                closeInput = closeInputStreamAfterProcessing;
            }
            try
            {
                // If the length can't be read, totalBytes stays -1 and tL reports the percent as
                // -1.
                totalBytes = R.bh();
            }
            catch (System.IO.IOException)
            {
                totalBytes = -1L;
            }
        }
        /// <summary>
        /// R is cleared even when the stream is left open, so a caller-supplied stream serves one
        /// hash pass and must be set again.
        /// </summary>
        private void CloseInput()
        {
            try
            {
                if (R != null)
                {
                    if (closeInput)
                    {
                        R.bF();
                    }
                    R = null;
                }
            }
            catch (System.IO.IOException)
            {
                throw new CodedException(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Reads in 262144-byte (256 KiB) chunks and feeds each to Fnp.J with false. A last call
        /// passes true and a zero count to write the digest into hash. I/O errors map to 104 and
        /// crypto errors to 106, and the input is closed either way.
        /// </summary>
        private void HashInput(GrowableByteBuffer hash)
        {
            string algorithm = Fnp.P(keys.r);
            byte[] buffer = new byte[262144];
            int read = 0;
            OpenInput();
            try
            {
                try
                {
                    System.Security.Cryptography.HashAlgorithm hasher = (System.Security.Cryptography.HashAlgorithm)EZd.yW(algorithm);
                    do
                    {
                        read = R.jR(buffer);
                        if (read > 0)
                        {
                            Fnp.J(hasher, buffer, read, false, hash);
                        }
                        // tL is also called with the final zero or negative read, which it
                        // ignores.
                        tL(read);
                    }
                    while (read > 0);
                    Fnp.J(hasher, ComponentCore.gfr, 0, true, hash);
                }
                catch (System.IO.IOException ex)
                {
                    throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ɍ', 605));
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new CodedException(106, CodedException.P(ex));
                }
            }
            finally
            {
                CloseInput();
            }
        }
        private void Sign()
        {
            string algorithm = Fnp.P(keys.r);
            GrowableByteBuffer hash = new GrowableByteBuffer();
            LoadKey();
            if (encoded)
            {
                Fnp.T(hashValue.i(), hash);
            }
            else
            {
                hash.g(hashValue.w(), hashValue.O());
            }
            // signature is cleared before the size check, so a failed check or a failed signing
            // leaves it empty.
            signature.D();
            CheckHashSize(hash, hash.O());
            try
            {
                if (encoded)
                {
                    GrowableByteBuffer raw = new GrowableByteBuffer();
                    raw.SR(signer.P(hash.w(), algorithm, hashSignatureFormat));
                    // In encoded mode the raw signature is stored through Fnp.X, the form that
                    // Verify reads back with Fnp.T.
                    Fnp.X(raw.w(), raw.O(), signature);
                }
                else
                {
                    signature.SR(signer.P(hash.w(), algorithm, hashSignatureFormat));
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
        }
        private bool Verify()
        {
            string algorithm = Fnp.P(keys.r);
            GrowableByteBuffer hash = new GrowableByteBuffer();
            GrowableByteBuffer signatureBytes = new GrowableByteBuffer();
            // The signer key is loaded before the signature is checked, so a missing key reports
            // error 102 before a missing signature reports 124.
            LoadSignerKey();
            bool valid;
            if (signature.O() <= 0)
            {
                throw new CodedException(124, "HashSignature must be specified.");
            }
            if (encoded)
            {
                Fnp.T(hashValue.i(), hash);
                Fnp.T(signature.i(), signatureBytes);
            }
            else
            {
                hash.g(hashValue.w(), hashValue.O());
                signatureBytes.g(signature.w(), signature.O());
            }
            CheckHashSize(hash, hash.O());
            try
            {
                valid = signer.u(hash.w(), algorithm, signatureBytes.w());
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            return valid;
        }
        public void tL(long count)
        {
            if (count > 0L)
            {
                processedBytes += count;
                int percent = -1;
                if (totalBytes > 0L)
                {
                    // Example: 300 of 1200 bytes gives 30000 / 1200 = 25 percent. The result is
                    // capped at 100 when more bytes arrive than the reported length, and stays -1
                    // when the length is unknown or zero.
                    percent = (int)(processedBytes * 100L / totalBytes);
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                }
                f(processedBytes, percent);
            }
        }
        public override void YI(int code, string description)
        {
            // Without an FnB owner, error notices are dropped.
            if (listener != null)
            {
                listener.pp(code, description);
            }
        }
        public void f(long bytesProcessed, int percent)
        {
            if (listener != null)
            {
                listener.pn(bytesProcessed, percent);
            }
        }
        /// <summary>
        /// Reads the value with PropertyInfo.GetValue when ((key ^ seed) - 57) ^ round is zero,
        /// which for round 0 means key XOR seed equals 57; otherwise state 11 sets the result to
        /// null.
        /// </summary>
        internal static object C<T0, T1>(T1 property, T0 target, object[] index, short seed, int key) where T1 : System.Reflection.PropertyInfo
        {
            object result = null;
            int parity = 0;
            char[] tableA = nXQ.DK;
            char[] tableB = npL.P;
            char[] tableC = ndg.Dc;
            int round = 0;
            int state = tableB[311] - 12652;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 5:
                        state = 8;
                        break;
                    case 1:
                        return result;
                    case 2:
                        round++;
                        parity = seed * seed;
                        // seed * seed + seed is always even, so a later state 9 moves to state 1
                        // and returns.
                        parity = seed + parity;
                        state = tableC[9] - 49090;
                        break;
                    case 3:
                        state = tableC[9] - 49090;
                        break;
                    case 4:
                        state = 2;
                        break;
                    case 6:
                        result = property.GetValue(target, index);
                        state = 2;
                        break;
                    case 8:
                        state = ((key ^ seed) - 57 ^ round) == 0 ? 6 : 11;
                        break;
                    case 9:
                        state = parity % 2 != 0 ? 8 : 1;
                        break;
                    case 10:
                        round = 0;
                        state = tableB[311] - 12652;
                        break;
                    case 11:
                        result = null;
                        state = 2;
                        break;
                    default:
                        state = tableA[290] - 30349;
                        break;
                }
            }
        }
    }
}
