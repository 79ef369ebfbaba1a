/*
 * Signs, verifies and parses JSON Web Signatures in compact form. Each public operation opens
 * input and output through OpenStreams and reads the whole input. Signing then writes
 * header.payload.signature, while verifying and parsing split a serialized token, decode its
 * header fields and payload, check the signature when verifying, and write the payload.
 * CloseStreams runs afterwards in every case. Input comes from a caller stream, a file or a byte
 * array, and output goes to a caller stream, a file or memory copied into the output bytes. Key,
 * certificate, algorithm and options live in a shared state object, and header fields are reported
 * to the owner when it is an FEk.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace kwo170n
{
    internal sealed partial class RZj : ComponentCore
    {
        /// <summary>
        /// Token being built or parsed; its header, payload and signature buffers are reused across
        /// operations and cleared by Reset.
        /// </summary>
        private RZT parts;
        private GrowableByteBuffer inputFile;
        /// <summary>
        /// Only consulted when output goes to a file path; when false and the file exists,
        /// OpenStreams throws 207 before any stream is opened.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// Set by OpenStreams from the input stream, or to -1 when the length query throws an
        /// IOException.
        /// </summary>
        private long inputLength;
        /// <summary>
        /// closeInput and closeOutput are recomputed on every OpenStreams call and tell
        /// CloseStreams which streams belong to the current operation.
        /// </summary>
        private bool closeInput;
        private bool closeOutput;
        /// <summary>
        /// Caller-supplied input stream; when it is null, OpenStreams creates one from the input
        /// file or the input bytes and marks it for closing.
        /// </summary>
        private StreamWrapperBase inputStream;
        /// <summary>
        /// Decides whether a caller-supplied output stream is closed after processing; output
        /// streams the component creates itself are always closed.
        /// </summary>
        private bool closeOutputAfterProcess;
        /// <summary>
        /// Owner for callbacks; stays null unless the constructor's owner is an FEk, in which case
        /// YI, Py and RF forward to it.
        /// </summary>
        protected internal FEk R;
        /// <summary>
        /// When true, verification rejects a token whose header algorithm differs from the one set
        /// through S(int).
        /// </summary>
        private bool strictValidation;

        /// <summary>
        /// Holds the data read and written by each operation (input and output bytes, output path,
        /// key, certificate, header field list, output stream) plus the values behind several dx
        /// options.
        /// </summary>
        private uC.abu state;

        public RZj(object owner, object config) : base(config)
        {
            // Buffers are created before Reset runs, since Reset calls D() on each of them.
            state = new uC.abu();
            parts = new RZT();
            state.i = new GrowableByteBuffer();
            state.l = new GrowableByteBuffer();
            inputFile = new GrowableByteBuffer();
            state.j = new GrowableByteBuffer();
            state.C = new FpS();
            state.V = null;
            state.N = new ObjectVector();
            closeInput = false;
            closeOutput = false;
            inputStream = null;
            state.t = null;
            // By default a caller-supplied input stream is closed after processing, matching the
            // default for output streams.
            state.R = true;
            closeOutputAfterProcess = true;
            R = null;
            if (owner is FEk)
            {
                R = (FEk)owner;
            }
            // Reset does not touch D, p or strictValidation, so these defaults are set after it
            // and survive later Reset calls.
            Reset();
            state.D = 0;
            state.p = 0;
            strictValidation = false;
        }

        /// <summary>
        /// Input bytes are read only when neither an input stream nor an input file path is set.
        /// </summary>
        public void K(byte[] data) { state.i.SR(data); }

        public byte[] f() { return (byte[])state.i.w(); }

        public string r() { return inputFile.i(); }

        /// <summary>
        /// An input file path takes precedence over input bytes but not over an input stream.
        /// </summary>
        public void m(string path) { inputFile.m(path); }

        public string X() { return state.j.i(); }

        /// <summary>
        /// Output file path; ignored when an output stream is set. With neither, output is
        /// collected in memory and returned by L().
        /// </summary>
        public void f(string path) { state.j.m(path); }

        public byte[] L() { return (byte[])state.l.w(); }

        public string m() { return (string)parts.q.v(); }

        /// <summary>
        /// Writes through the same header setter that ParseHeader uses for the kid field.
        /// </summary>
        public void C(string value) { parts.q.D(value); }

        public int S() { return parts.q.Vt(); }

        /// <summary>
        /// Stored twice: on the header for signing, and in state.k, which strict validation and the
        /// Vq branch of VerifySignature compare against.
        /// </summary>
        public void S(int algorithm)
        {
            state.k = algorithm;
            parts.q.S(algorithm);
        }

        public byte[] E() { return (byte[])state.C.u(); }

        /// <summary>
        /// The key is kept as given; Sign and VerifySignature convert it with the KeyEncoding value
        /// each time it is used.
        /// </summary>
        public void v(byte[] key) { state.C.vv(key); }

        public bool g() { return overwrite; }

        public void O(bool value) { overwrite = value; }

        public int C() { return state.p; }

        /// <summary>
        /// Same value as the KeyEncoding option handled in dx.
        /// </summary>
        public void L(int encoding) { state.p = encoding; }

        public ObjectVector a() { return state.N as ObjectVector; }

        /// <summary>
        /// Used directly for RSA and through LoadCertificate for ECDSA; Reset sets it back to null.
        /// </summary>
        public void i(RSS certificate) { state.V = certificate; }

        public RSS i() { return state.V as RSS; }

        public void B() { Reset(); }

        public void H() { DoSign(); }

        public void w() { DoVerify(); }

        /// <summary>
        /// Adds to the header field list that Sign hands to the header; ParseHeader refills this
        /// list from a parsed token.
        /// </summary>
        public void RM(string name, string value, int type) { RZw.O(state.N, name, value, type); }

        public void Z() { DoParse(); }

        /// <summary>
        /// Streams set here are not cleared by Reset; once CloseStreams closes one it is set to
        /// null and must be supplied again.
        /// </summary>
        public void g(StreamWrapperBase input) { inputStream = input; }

        public void B(StreamWrapperBase output) { state.t = output; }

        /// <summary>
        /// When option.a() is true the current value is returned as text; otherwise the value
        /// carried by the option is stored. RawHeader can only be read, and unmatched names go to
        /// the base class.
        /// </summary>
        protected internal override string dx(RTZ option)
        {
            // Starts empty, so a set request returns an empty string.
            System.IEquatable<string> result = "";
            // A non-zero SerializationMethod makes signing throw 206; parsing sets it to 0 for
            // compact input and to 1 for JSON input.
            if (option.y("SerializationMethod"))
            {
                if (option.a())
                    result = ConcatProxy.K<object, object>("", state.D, 'ȟ', 'ɠ');
                else
                    state.D = option.yx();
            }
            else if (option.y("StrictValidation"))
            {
                if (option.a())
                    result = ConcatProxy.K<object, object>("", strictValidation, '̫', '͔');
                else
                    strictValidation = option.B();
            }
            else if (option.y("RawHeader") && option.a())
            {
                result = TwoPartConcatProxy.B<string, string>("", nXk.Y<object>(parts.q, 335, 'Ă'), 'x', 104);
            }
            else if (option.y("CloseInputStreamAfterProcess"))
            {
                if (option.a())
                    result = ConcatProxy.K<object, object>("", state.R, 'Ǻ', 'ƅ');
                else
                    state.R = option.B();
            }
            else if (option.y("CloseOutputStreamAfterProcess"))
            {
                if (option.a())
                    result = ConcatProxy.K<object, object>("", closeOutputAfterProcess, '͒', '̭');
                else
                    closeOutputAfterProcess = option.B();
            }
            else if (option.y("KeyEncoding"))
            {
                if (option.a())
                    result = ConcatProxy.K<object, object>("", state.p, 'ō', 'Ĳ');
                else
                    state.p = option.yx();
            }
            else
            {
                result = base.dx(option);
            }
            return (string)result;
        }

        /// <summary>
        /// Clears token data, key, certificate, input and output bytes and paths, the overwrite
        /// flag and the configured algorithm; options set through dx and caller streams are kept.
        /// </summary>
        void Reset()
        {
            state.i.D();
            state.l.D();
            inputFile.D();
            state.j.D();
            parts.v();
            state.C.X();
            RXH.a<System.Collections.ArrayList>(state.N, 339, c);
            state.k = 0;
            overwrite = false;
            inputLength = 0;
            state.o = 0;
            closeInput = false;
            closeOutput = false;
            state.V = null;
        }

        /// <summary>
        /// Picks the input source in the order caller stream, input file, input bytes, and the
        /// output target in the order caller stream, output file, memory; streams created here are
        /// marked for closing.
        /// </summary>
        private void OpenStreams()
        {
            state.o = 0;
            inputLength = 0;
            // The overwrite check runs first, so an existing output file is rejected before
            // anything is opened; it applies only when output goes to a file path.
            if (state.t == null && state.j.O() > 0 && !overwrite && Fnp.E(state.j.i()))
            {
                throw new CodedException(207, "OutputFile already exists and Overwrite is False.");
            }
            closeOutput = false;
            closeInput = false;
            if (inputStream == null)
            {
                closeInput = true;
                if (inputFile.O() > 0)
                {
                    try
                    {
                        inputStream = new RiX(inputFile.i());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'έ', 957));
                    }
                }
                else
                {
                    // Falls back to the input bytes set through K.
                    inputStream = new RiB(state.i.w());
                }
            }
            else
            {
                // A caller stream is closed afterwards only if CloseInputStreamAfterProcess is
                // true.
                closeInput = state.R;
            }
            try
            {
                inputLength = inputStream.bh();
            }
            catch (System.IO.IOException)
            {
                // An unknown length is recorded as -1 rather than failing the operation.
                inputLength = -1;
            }
            if (state.t == null)
            {
                closeOutput = true;
                if (state.j.O() > 0)
                {
                    try
                    {
                        state.t = new RiM(state.j.i());
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        // The input stream is already open, so it is closed before the error is
                        // raised; a FileNotFoundException is rewrapped with code ComponentCore.s,
                        // while other exceptions are rethrown unchanged after the same cleanup.
                        CloseStreams();
                        throw new CodedException(ComponentCore.s, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ƙ', 393));
                    }
                    catch (System.Exception)
                    {
                        CloseStreams();
                        throw;
                    }
                }
                else
                {
                    // CloseStreams copies what is written here into the output bytes.
                    state.t = new MemoryStreamWrapper();
                }
            }
            else
            {
                closeOutput = closeOutputAfterProcess;
            }
        }

        /// <summary>
        /// Closes only the streams flagged for this operation and sets each to null, so the next
        /// operation opens fresh ones.
        /// </summary>
        private void CloseStreams()
        {
            try
            {
                if (closeInput && inputStream != null)
                {
                    inputStream.bF();
                    inputStream = null;
                }
                if (closeOutput && state.t != null)
                {
                    if ((object)state.t is MemoryStreamWrapper)
                    {
                        // Copied before bF() so the collected bytes remain available through L().
                        state.l.SR(((MemoryStreamWrapper)(object)state.t).Q());
                    }
                    state.t.bF();
                    state.t = null;
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException from closing either stream becomes error 304.
                throw new CodedException(304, "Error writing data.");
            }
        }

        /// <summary>
        /// Treats the entire input as the payload, computes the signature, then writes the compact
        /// serialization; streams are closed even when signing throws.
        /// </summary>
        private void DoSign()
        {
            OpenStreams();
            try
            {
                parts.V.D();
                RZa.m(inputStream, parts.V);
                Sign(parts);
                WriteCompact(parts);
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Reads the whole input as one serialized token, checks the signature and only then writes
        /// the decoded payload, so nothing is written when verification fails.
        /// </summary>
        private void DoVerify()
        {
            OpenStreams();
            try
            {
                GrowableByteBuffer serialized = new GrowableByteBuffer();
                RZa.m(inputStream, serialized);
                ParseSerialized(serialized.i(), parts);
                VerifySignature(parts);
                WritePayload();
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Same flow as DoVerify without the signature check, so the payload is written whatever
        /// the signature holds.
        /// </summary>
        private void DoParse()
        {
            OpenStreams();
            try
            {
                GrowableByteBuffer serialized = new GrowableByteBuffer();
                RZa.m(inputStream, serialized);
                ParseSerialized(serialized.i(), parts);
                WritePayload();
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Copies the header field list into the header, then picks a method from the header
        /// algorithm: Vp uses the HMAC key, Vo the ECDSA key from the certificate, Vn the RSA
        /// certificate. For Vq nothing is signed and no error is raised; any other algorithm throws
        /// 206.
        /// </summary>
        private void Sign(RZT token)
        {
            token.q.ww(state.N);
            if (token.q.Vp())
            {
                // A key length that is not positive means no key was set.
                if (state.C.K() <= 0)
                {
                    throw new CodedException(203, "Key must be specified.");
                }
                FpS key = new FpS();
                // Converts the stored key according to the KeyEncoding value into a new buffer
                // used for this signature.
                Fnp.w(state.C, state.p, key);
                SignHmac(key.u(), token);
            }
            else if (token.q.Vo())
            {
                RZn certificate = LoadCertificate(state.V, false);
                if (certificate.u())
                {
                    throw new CodedException(205, "Certificate must be specified.");
                }
                SignEcdsa(certificate, token);
            }
            else if (token.q.Vn())
            {
                // RSA signing needs a certificate for which Do() is true.
                if (state.V == null || !state.V.Do())
                {
                    throw new CodedException(205, "Certificate must be specified.");
                }
                SignRsa(state.V, token);
            }
            else if (!token.q.Vq())
            {
                throw new CodedException(206, "Unsupported JWS algorithm.");
            }
        }

        private void VerifySignature(RZT token)
        {
            bool verified = false;
            // Runs before any key check: with StrictValidation on, S(1) configured and a token
            // whose algorithm is 0, this throws 202 even if the key would match.
            if (strictValidation && token.q.Vt() != state.k)
            {
                throw new CodedException(202, "Failed to verify signature: invalid Algorithm.");
            }
            if (token.q.Vp())
            {
                if (state.C.K() <= 0)
                {
                    throw new CodedException(203, "Key must be specified.");
                }
                FpS key = new FpS();
                Fnp.w(state.C, state.p, key);
                verified = VerifyHmac(key.u(), token);
            }
            else if (token.q.Vo())
            {
                // Only presence is checked here; LoadCertificate is then called with
                // forVerification true, so no private key is required.
                if (!HasCertificate())
                {
                    throw new CodedException(205, "Certificate (or SignerCert) must be specified.");
                }
                RZn certificate = LoadCertificate(state.V, true);
                verified = VerifyEcdsa(certificate, token);
            }
            else if (token.q.Vn())
            {
                if (!HasCertificate())
                {
                    throw new CodedException(205, "Certificate (or SignerCert) must be specified.");
                }
                verified = VerifyRsa(state.V, token);
            }
            else if (token.q.Vq())
            {
                // A Vq token carries no signature to check; it passes only when its algorithm
                // equals the one set through S(int), whether or not StrictValidation is on.
                verified = token.q.Vt() == state.k;
            }
            else
            {
                throw new CodedException(206, "Unsupported JWS algorithm.");
            }
            // Each branch returns false on a mismatch instead of throwing, and the single 202
            // error is raised here.
            if (!verified)
            {
                throw new CodedException(202, "Failed to verify signature.");
            }
        }

        /// <summary>
        /// Produces header, '.', payload, '.', signature in the compact JWS layout; JSON
        /// serialization is rejected before the buffer is filled.
        /// </summary>
        private void WriteCompact(RZT token)
        {
            GrowableByteBuffer output = new GrowableByteBuffer();
            if (state.D != 0)
            {
                throw new CodedException(206, "JSON Serialization is not supported.");
            }
            token.q.wU(output);
            output.SD('.');
            Fnp.C(token.V.w(), 0, token.V.O(), output);
            output.SD('.');
            Fnp.C(token.U.w(), 0, token.U.O(), output);
            try
            {
                // Write failures become error 208 with the IOException kept as inner exception.
                state.t.ck(output.w(), 0, output.O());
            }
            catch (System.IO.IOException ex)
            {
                throw new CodedException((System.Exception)ex, 208, "Error writing data.");
            }
        }

        /// <summary>
        /// Splits the value with RZa.a; two or three segments mean compact form, with segment 0 the
        /// header, 1 the payload and 2 the signature. For example "h.p.s" gives three segments and
        /// fills the signature, while "h.p" gives two and leaves the signature buffer empty.
        /// </summary>
        private void ParseSerialized(string serialized, RZT token)
        {
            // A value for which yx is not positive is rejected with 201 before splitting.
            if (yx(serialized) <= 0)
            {
                throw new CodedException(201, "Invalid serialized JWS value.");
            }
            Fpv segments = new Fpv();
            RZa.a(serialized, segments);
            if (segments.r() == 2 || segments.r() == 3)
            {
                // Records compact form so SerializationMethod reads back 0 after a parse.
                state.D = 0;
                ParseHeader(segments.w(0), token.q);
                token.V.D();
                Fnp.J(segments.w(1), token.V);
                token.U.D();
                if (segments.r() == 3)
                {
                    Fnp.J(segments.w(2), token.U);
                }
            }
            else
            {
                // Any other segment count is parsed as JSON only to choose the error: 201 when it
                // does not parse, otherwise 206 after SerializationMethod is set to 1.
                Rpk parser = new Rpk(this, this);
                parser.f(true);
                parser.w(serialized);
                try
                {
                    parser.tQ();
                }
                catch (CodedException)
                {
                    throw new CodedException(201, "Invalid serialized JWS value.");
                }
                state.D = 1;
                throw new CodedException(206, "JSON deserialize is not supported.");
            }
        }

        /// <summary>
        /// Resets the header, keeps the encoded header text, decodes it to JSON and walks its
        /// top-level fields in order; each field is added to the header field list and reported
        /// through RF before being routed by name.
        /// </summary>
        private void ParseHeader(string encodedHeader, FET header)
        {
            GrowableByteBuffer json = new GrowableByteBuffer();
            RXH.a<System.Collections.ArrayList>(state.N, 542, 610);
            header.VW();
            header.wF(encodedHeader);
            Fnp.J(encodedHeader, json);
            // Fields are addressed by 1-based position: the first path is /json/[1], then index
            // becomes 2 and the path ../[2], then ../[3], until fb returns false.
            int index = 1;
            GrowableByteBuffer path = new GrowableByteBuffer();
            Rpk parser = new Rpk(null, new object());
            parser.w(json.i());
            parser.f(true);
            parser.K(1);
            parser.Q(true);
            parser.tQ();
            path.m("/json/[1]");
            bool found = parser.fb(path.i());
            while (found)
            {
                GrowableByteBuffer name = new GrowableByteBuffer();
                name.m(parser.WQ());
                string value = (string)(object)parser.WS();
                int type = parser.WJ();
                RZw.O(state.N, name.i(), value, type);
                RF(name.i(), value, type);
                if (name.Sc("alg"))
                {
                    header.B(value);
                    // The alg value is stored first, then a true VG() aborts the parse with 206
                    // naming that value.
                    if (header.VG())
                    {
                        GrowableByteBuffer message = new GrowableByteBuffer();
                        message.S("Unsupported algorithm ");
                        message.S(value);
                        throw new CodedException(206, message.i());
                    }
                }
                else if (name.Sc("cty"))
                {
                    header.w(value);
                }
                else if (name.Sc("crit"))
                {
                    header.P(value);
                }
                else if (name.Sc("jwk"))
                {
                    // jwk uses the one-argument T overload; unrecognised names go to the
                    // three-argument T with their JSON type, so they are kept rather than dropped.
                    header.T(value);
                }
                else if (name.Sc("jku"))
                {
                    header.C(value);
                }
                else if (name.Sc("kid"))
                {
                    header.D(value);
                }
                else if (name.Sc("typ"))
                {
                    header.L(value);
                }
                else if (name.Sc("x5c"))
                {
                    header.K(value);
                }
                else if (name.Sc("x5t"))
                {
                    header.r(value);
                }
                else if (name.Sc("x5t#S256"))
                {
                    header.y(value);
                }
                else if (name.Sc("x5u"))
                {
                    header.X(value);
                }
                else
                {
                    header.T(name.i(), value, type);
                }
                index++;
                path.m("../[");
                path.T(index);
                path.SD(']');
                found = parser.fb(path.i());
            }
            // After the loop the owner receives the header values from v() and VU().
            Py(header.v(), header.VU());
        }

        /// <summary>
        /// Writes the decoded payload bytes from parts.V as they are; write failures become 208.
        /// </summary>
        private void WritePayload()
        {
            try
            {
                state.t.ck(parts.V.w(), 0, parts.V.O());
            }
            catch (System.IO.IOException ex)
            {
                throw new CodedException((System.Exception)ex, 208, "Error writing data.");
            }
        }

        /// <summary>
        /// Checks only that a certificate object is set, not what it holds.
        /// </summary>
        private bool HasCertificate()
        {
            return state.V != null;
        }

        /// <summary>
        /// Builds the bytes every signature covers: the header from wU, a dot, then the payload
        /// written by Fnp.C, the same first two segments WriteCompact emits.
        /// </summary>
        private static void AppendSigningInput(RZT token, GrowableByteBuffer output)
        {
            token.q.wU(output);
            output.SD('.');
            Fnp.C(token.V.w(), 0, token.V.O(), output);
        }

        /// <summary>
        /// Maps algorithm 0, 1 and any other value to mac settings 13, 14 and 15, the same
        /// three-way split SignHmac uses for 256, 384 and 512 bits.
        /// </summary>
        private static byte[] ComputeHmac(RZT token, byte[] key)
        {
            GrowableByteBuffer signingInput = new GrowableByteBuffer();
            AppendSigningInput(token, signingInput);
            int algorithm = token.q.Vt();
            RZd mac = new RZd(null, new object());
            if (algorithm == 0)
            {
                mac.C(13);
            }
            else if (algorithm == 1)
            {
                mac.C(14);
            }
            else
            {
                mac.C(15);
            }
            mac.u(false);
            mac.N(key);
            object hash = mac.r(signingInput.w(), true);
            return (byte[])hash;
        }

        /// <summary>
        /// The key must hold at least bits/8 bytes: for algorithm 1, 384/8 gives 48, so a 32-byte
        /// key throws 204 and a 48-byte key signs.
        /// </summary>
        private static void SignHmac(byte[] key, RZT token)
        {
            int algorithm = token.q.Vt();
            int bits;
            if (algorithm == 0)
            {
                bits = 256;
            }
            else if (algorithm == 1)
            {
                bits = 384;
            }
            else
            {
                bits = 512;
            }
            if (key.Length < bits / 8)
            {
                GrowableByteBuffer message = new GrowableByteBuffer();
                message.S("The Key length must be at least ");
                message.T(bits);
                message.S(" bits.");
                throw new CodedException(204, message.i());
            }
            token.U.SR(ComputeHmac(token, key));
        }

        /// <summary>
        /// Recomputes the MAC over the same signing input and compares it with the parsed signature
        /// through Sq; when Bx() is false it fails before any MAC is computed.
        /// </summary>
        private static bool VerifyHmac(byte[] key, RZT token)
        {
            if (!token.q.Bx())
            {
                return false;
            }
            return token.U.Sq(ComputeHmac(token, key));
        }

        /// <summary>
        /// Algorithms 3 to 5 and 9 to 11 pair up on the w values 2, 3 and 4 and differ only in the
        /// flag passed to N: false for 3 to 5, true for 9 to 11. Any other value throws 206.
        /// </summary>
        private static void ConfigureRsa(RZC signer, int algorithm)
        {
            signer.O(false);
            if (algorithm == 3)
            {
                signer.N(false);
                signer.w(2);
            }
            else if (algorithm == 4)
            {
                signer.N(false);
                signer.w(3);
            }
            else if (algorithm == 5)
            {
                signer.N(false);
                signer.w(4);
            }
            else if (algorithm == 9)
            {
                signer.N(true);
                signer.w(2);
            }
            else if (algorithm == 10)
            {
                signer.N(true);
                signer.w(3);
            }
            else if (algorithm == 11)
            {
                signer.N(true);
                signer.w(4);
            }
            else
            {
                throw new CodedException(206, "Unsupported Algorithm. Should not happen.");
            }
        }

        /// <summary>
        /// The certificate is loaded with E, the signing input is passed through i, vc() runs, and
        /// the bytes from O() become the signature in U.
        /// </summary>
        private static void SignRsa(RSS certificate, RZT token)
        {
            GrowableByteBuffer signingInput = new GrowableByteBuffer();
            AppendSigningInput(token, signingInput);
            RZC signer = new RZC(null, new object());
            signer.E(certificate);
            ConfigureRsa(signer, token.q.Vt());
            signer.i(signingInput.w());
            signer.vc();
            token.U.SR(signer.O());
        }

        /// <summary>
        /// Unlike SignRsa the certificate is set with J, and the parsed signature goes in through P
        /// before vl() gives the result; Bx() false fails first.
        /// </summary>
        private static bool VerifyRsa(RSS certificate, RZT token)
        {
            if (!token.q.Bx())
            {
                return false;
            }
            GrowableByteBuffer signingInput = new GrowableByteBuffer();
            AppendSigningInput(token, signingInput);
            RZC verifier = new RZC(null, new object());
            verifier.J(certificate);
            ConfigureRsa(verifier, token.q.Vt());
            verifier.i(signingInput.w());
            verifier.P(token.U.w());
            return verifier.vl();
        }

        /// <summary>
        /// Any CodedException from RZa.C becomes 205. For signing, a certificate for which u() is
        /// true is rejected with the private-key error; verification skips that check.
        /// </summary>
        private static RZn LoadCertificate(RSS certificate, bool forVerification)
        {
            object loaded;
            try
            {
                loaded = RZa.C(certificate);
            }
            catch (CodedException)
            {
                throw new CodedException(205, "Missing or invalid certificate.");
            }
            if (!forVerification && ((RZn)loaded).u())
            {
                throw new CodedException(205, "Certificate must have private key.");
            }
            return loaded as RZn;
        }

        /// <summary>
        /// Algorithms 6, 7 and 8 map to yx values 0, 1 and 2 and to L values 2, 3 and 4; any other
        /// value throws 206.
        /// </summary>
        private static void ConfigureEcdsa(RZk signer, int algorithm)
        {
            signer.yy(false);
            if (algorithm == 6)
            {
                signer.yx(0);
                signer.L(2);
            }
            else if (algorithm == 7)
            {
                signer.yx(1);
                signer.L(3);
            }
            else if (algorithm == 8)
            {
                signer.yx(2);
                signer.L(4);
            }
            else
            {
                throw new CodedException(206, "Unsupported Algorithm. Should not happen.");
            }
        }

        /// <summary>
        /// Signs the shared signing input with the key from LoadCertificate and stores the bytes
        /// from K() as the signature in U.
        /// </summary>
        private static void SignEcdsa(RZn key, RZT token)
        {
            GrowableByteBuffer signingInput = new GrowableByteBuffer();
            AppendSigningInput(token, signingInput);
            RZk signer = new RZk(null, new object());
            ConfigureEcdsa(signer, token.q.Vt());
            signer.yB(key);
            signer.C(signingInput.w());
            signer.KR();
            token.U.SR(signer.K());
        }

        /// <summary>
        /// Mirrors SignEcdsa but sets the key with yz and the parsed signature with P, and KI()
        /// gives the result; Bx() false fails before any work.
        /// </summary>
        private static bool VerifyEcdsa(RZn key, RZT token)
        {
            if (!token.q.Bx())
            {
                return false;
            }
            GrowableByteBuffer signingInput = new GrowableByteBuffer();
            AppendSigningInput(token, signingInput);
            RZk verifier = new RZk(null, new object());
            ConfigureEcdsa(verifier, token.q.Vt());
            verifier.yz(key);
            verifier.C(signingInput.w());
            verifier.P(token.U.w());
            return verifier.KI();
        }

        /// <summary>
        /// Forwards code and message to the owner through ps; does nothing when no FEk owner was
        /// given.
        /// </summary>
        public override void YI(int code, string message)
        {
            if (R != null)
            {
                R.ps(code, message);
            }
        }

        /// <summary>
        /// Called once per parse, after all header fields have been routed.
        /// </summary>
        public void Py(string algorithm, string header)
        {
            if (R != null)
            {
                R.ph(algorithm, header);
            }
        }

        /// <summary>
        /// Called once per header field during ParseHeader, before the field is routed by name.
        /// </summary>
        public void RF(string name, string value, int type)
        {
            if (R != null)
            {
                R.Rz(name, value, type);
            }
        }

        internal sealed class ajx
        {
            internal RFC u;
        }
    }
}
