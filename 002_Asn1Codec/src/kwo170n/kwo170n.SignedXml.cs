/*
 * Signs and verifies XML signatures, and also defines a reference description type and a set of
 * static encoding and parsing helpers. FnL drives both flows. yF digests the reference list, fills
 * in key info, writes SignedInfo and then writes the signature. ys gathers every signature into
 * the list Y and checks the references and the signature value of each one in turn. All steps
 * share the parsed signature state in iuy, the certificates and HMAC key in keys, the buffer G and
 * the progress window set by Vz/zA. FnH holds the URI, digest algorithm, digest value and
 * comma-separated transforms of one reference, and w applies those transforms to its processor.
 * Fnp supplies length-prefixed buffer packing, hash-name lookup, hex and character checks, and
 * conversion between raw bytes and the formats selected through Rpi.
 */
using System;
using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// Each public entry point (yF, ys) runs to completion and passes through a finally block that
    /// resets mode to ModeIdle and passes an empty string to base.f, so the next call starts from
    /// the same base state.
    /// </summary>
    internal sealed class FnL : FkY
    {
        /// <summary>
        /// ModeVerify is set by Fx and ys, and ModeSign by yF. Both flows set ModeIdle again in
        /// their finally blocks, whether they succeed or throw.
        /// </summary>
        private const int ModeIdle = 0, ModeVerify = 1, ModeSign = 2;
        /// <summary>
        /// VerifySignatureValue picks exactly one of these from the signature method string.
        /// AlgorithmNone stays in place only long enough to reach the throw for an unsupported
        /// method.
        /// </summary>
        private const int AlgorithmNone = -1, AlgorithmRsa = 0, AlgorithmDsa = 1, AlgorithmHmac = 2;
        private int mode;
        private ObjectVector results;
        private bool aborted;
        /// <summary>
        /// keys.i is the certificate that verification checks against, keys.P is the certificate
        /// whose key info is embedded when signing, and keys.J holds the HMAC key bytes.
        /// </summary>
        private EZn.X keys;
        /// <summary>
        /// The owner is kept in j only when it is an FEH. Fx runs last, so every helper created
        /// above is reset to its defaults before the object is used.
        /// </summary>
        public FnL(object owner, object context) : base(owner, context)
        {
            keys = new EZn.X();
            iuy = new Fng();
            this.Y = new Fpv();
            G = new GrowableByteBuffer();
            keys.J = new FpS();
            results = new ObjectVector();
            j = null;
            if(owner is FEH)
                j = (FEH)owner;

            // A CodedException raised during the initial reset is swallowed, so construction
            // itself never fails on it.
            try { Fx(); }
            catch(CodedException) { }
            aborted = false;
        }
        /// <summary>
        /// This is the reference list. When it is empty at signing time, yF temporarily fills it
        /// with a default FnH.
        /// </summary>
        public ObjectVector y()
        {
            return (object)iuy.R as ObjectVector;
        }
        /// <summary>
        /// P and r read and write keys.i. VerifySignature replaces that value with the certificate
        /// parsed from KeyInfo whenever iuy.e.F is true after parsing.
        /// </summary>
        public RSS P()
        {
            return keys.i as RSS;
        }
        public void r(RSS certificate)
        {
            keys.i = (RSS)certificate;
        }
        /// <summary>
        /// a and D read and write keys.P, which ApplyKeyInfo and WriteSignature use only when
        /// signing.
        /// </summary>
        public RSS a()
        {
            return keys.P as RSS;
        }
        public void D(RSS certificate)
        {
            keys.P = (RSS)certificate;
        }
		public ObjectVector L()
		{
			return results;
		}
        public byte[] C()
        {
            return (byte[])keys.J.u();
        }
        /// <summary>
        /// When property.a() is true the property is read and its value is returned; otherwise it
        /// is written from property.C() and "" is returned. Names not handled here go to base.dx.
        /// </summary>
        protected internal override string dx(RTZ property)
        {
            string ret = "";
            if(property.y("SignatureID"))
            {
                if(property.a())
                    ret = yx();
                else
                    m(property.C());
            }
            else if(property.y("SignatureXML"))
            {
                if(property.a())
                    ret = yy();
                else
                    this.C(property.C());
            }
            else if(property.y("KeyInfoXML"))
            {
                if(property.a())
                    ret = iuy.e.J.i();
                else
                    iuy.e.J.m(property.C());
            }
            else if(property.y("KeyName"))
            {
                if(property.a())
                    ret = iuy.e.B.i();
                else
                    iuy.e.B.m(property.C());
            }
            else if(property.y("SignatureRelationship"))
            {
                // The value is read back as decimal text and written through property.yx().
                if(property.a())
                    ret = "" + iuz;
                else
                    iuz = property.yx();
            }
            else if(property.y("SignerCertCount") && property.a())
            {
                ret = iuy.e.n.r().ToString();
            }
            else if(property.y("SignerCertEncoded") && property.a())
            {
                int index = property.y();
                // An out-of-range index returns an empty string instead of throwing. For example,
                // with two certificates, index 2 or -1 yields "".
                if(index < 0 || index >= iuy.e.n.r())
                    return "";
                ret = iuy.e.n.w(index);
            }
            else 
                ret = base.dx(property);
            return ret;
        }
        /// <summary>
        /// Every event forwarder in this class does nothing when the owner was not an FEH.
        /// </summary>
        public override void YI(int code, string message)
        {
            if(j != null)
                j.nl(code, message);
        }
        /// <summary>
        /// VerifySignature fires this after parsing KeyInfo but before the reference and signature
        /// value checks. A certificate or HMAC key that the handler sets through r, g or J is
        /// therefore the one those checks use.
        /// </summary>
        public void a(string signatureId, bool hasKeyInfo)
        {
            if(j != null)
                j.nx(signatureId, hasKeyInfo);
        }
        public override void VW(string message)
        {
            if(j != null)
                j.VG(message);
        }
        public override void xd(long position, int start, int end, bool[] flags)
        {
            if(j != null)
                j.xj(position, start, end, flags);
        }
        /// <summary>
        /// m and B(int) convert between an integer and the string stored in iuy.L.
        /// VerifySignatureValue passes that string to FkT as the SignedInfo canonicalization
        /// setting.
        /// </summary>
        public int m()
        {
            return VG(iuy.L.i());
        }
        /// <summary>
        /// This is the signature method string that VerifySignatureValue compares against Hb, HO,
        /// HV and He.
        /// </summary>
        public string B()
        {
            return (string)iuy.h.i();
        }
        public string yx()
        {
            return (string)iuy.a.i();
        }
        /// <summary>
        /// VerifySignature loads each found signature's XML here before iuy.P parses it.
        /// </summary>
        public string yy()
        {
            return iuy.W.i() as string;
        }
        /// <summary>
        /// G is reset to "/" by Fx and handed to FnS when the signature is written.
        /// </summary>
        public string yk()
        {
            return G.i() as string;
        }
        public void B(int value)
        {
            f(value, iuf);
            iuy.L.m(iuf.i());
        }
        public void y(string value)
        {
            iuy.h.m(value);
        }
        public void m(string value)
        {
            iuy.a.m(value);
        }
        public void C(string value)
        {
            iuy.W.m(value);
        }
        /// <summary>
        /// g and J both replace the HMAC key held in keys.J, g from text and J from raw bytes.
        /// </summary>
        public void g(string value)
        {
            keys.J.vR(value);
        }
        public void S(string value)
        {
            G.m(value);
        }
        public void J(byte[] value)
        {
            keys.J.vv(value);
        }
        /// <summary>
        /// The base reset runs first. Any helper that is null is then recreated, so the clearing
        /// calls below never act on a null field.
        /// </summary>
        public override void Fx()
        {
            base.Fx();
            mode = ModeVerify;
            iuz = 0;
            if(iuy == null)
                iuy = new Fng();
            if(this.Y == null)
                this.Y = new Fpv();
            if(keys.J == null)
                keys.J = new FpS();
            if(G == null)
                G = new GrowableByteBuffer();
            // The list of found signatures and the HMAC key are emptied, so signatures or keys
            // from an earlier run do not carry over.
            this.Y.C();
            keys.J.X();
            y(2);
            iuy.Fe();
            iuy.Vh(((FkS)this).y());
            G.m("/");
        }
        /// <summary>
        /// The steps run in a fixed order. References are digested first, SignedInfo is prepared
        /// next because it carries those digests, and the signature is written last.
        /// </summary>
        public void yF()
        {
            mode = ModeSign;
            VM("Starting to sign XML.");
            bool addedDefault = false;
            try
            {
                // A default FnH (URI "/", SHA1, C14N, as set by FnH.a) is added only when no
                // reference exists. The finally block calls RXH.a on the same list only in that
                // case.
                addedDefault = iuy.R.v() == 0;
                if(addedDefault)
                    ListAddProxy.R<object, ArrayList>(iuy.R, new FnH(), 572, 607);
                // When ((Fkv)this).G is set or A is true, the input is read into a buffer by zx
                // and handed to base.f before any processing starts.
                if(((Fkv)this).G != null || A)
                {
                    GrowableByteBuffer input = new GrowableByteBuffer();
                    zx(input);
                    base.f(input.i());
                }
                this.C(0, 100, 0, 0);
                // References are digested before SignedInfo is prepared, because the SignedInfo
                // carries the digest values.
                DigestReferences();
                PrepareSignedInfo();
                WriteSignature();
                this.C(0, 100, 100, 0);
            }
            finally
            {
                // This runs on both success and failure. The base.f("") call at the end passes an
                // empty string, so input loaded above does not remain set.
                VM("Finished signing XML.");
                mode = ModeIdle;
                if(addedDefault)
                    RXH.a<ArrayList>(iuy.R, 618, 534);
                ze(((Fkv)this).u());
                base.f("");
            }
        }
        /// <summary>
        /// Verification runs in this order: optional input loading, FindSignatures into Y, then
        /// VerifySignature for each entry. An exception from any signature ends the loop, so later
        /// signatures are not checked.
        /// </summary>
        public void ys()
        {
            mode = ModeVerify;
            VM("Starting to verify signature(s).");
            base.L();
            try
            {
                if(((Fkv)this).G != null || A)
                {
                    GrowableByteBuffer input = new GrowableByteBuffer();
                    zx(input);
                    base.f(input.i());
                }
                this.C(0, 100, 0, 0);
                FindSignatures();
                this.C(50, 95, 0, 0);
                // The signatures share the progress range 50 to 95. With three signatures the
                // windows are 50-65, 65-80 and 80-95. With two, integer division gives 50-72 and
                // 72-95.
                for(int index = 0; index < this.Y.r(); index++)
                {
                    int start = 50 + 45 * index / this.Y.r();
                    int end = 50 + 45 * (index + 1) / this.Y.r();
                    VM(wb("Verifying signature {0}:", index));
                    VI(start);
                    VR(end);
                    VerifySignature(this.Y.w(index));
                }
                this.C(50, 95, 100, 0);
                this.C(0, 100, 100, 0);
            }
            finally
            {
                VM("Finished verify signature(s).");
                mode = ModeIdle;
	            ze(((Fkv)this).u());
                base.f("");
            }
        }
        /// <summary>
        /// Fnd receives this component and Y, and fills Y with the signatures it finds. Finding
        /// none is an error (code 606), not an empty success.
        /// </summary>
        private void FindSignatures()
        {
            FkL finder = new Fnd();
            Vz(5);
            zA(45);
            ((Fnd)(object)finder).Vh(((FkS)this).y());
            ((object)finder as Fnd).tL(this);            
            ((Fnd)(object)finder).w(this.Y);
            if(this.Y.r() == 0)
                throw new CodedException(606, "Cannot find a valid signature in the XML document.");
        }
        private void VerifySignature(string signatureXml)
        {
            // The current progress window is saved because the reference step narrows it. It is
            // restored for the signature value step. With start 50 and end 95, references report
            // 65-79 and the value step reports 50-95.
            int start = ((FkS)this).P(), end = ((FkS)this).a();
            // keys.i is kept non-null for the later zl and verification calls. The freshly parsed
            // certificate replaces it only when iuy.e.F is true; otherwise a certificate set
            // earlier through r stays in use.
            if(keys.i == null)
                keys.i = new RSS();
            RSS certificate = new RSS();
            // The parse state is prepared and the signature XML is stored in iuy.W before iuy.P
            // runs, because iuy.P reads its input from there.
            iuy.T(true);
            P("");
            iuy.W.m(signatureXml);
            this.wC(10, 0);
            iuy.P(this, certificate);
            this.wC(30, 0);
            if(iuy.e.F)
                keys.i = certificate;
            VF("Firing SignatureInfo event.");
            this.a(yx(), iuy.e.F);
            VF("SignatureInfo event has returned. The current references are:");
            iuy.B();
            Vz(start + (end - start) * 35 / 100);
            zA(start + (end - start) * 65 / 100);
            VerifyReferences();
            Vz(start);
            zA(end);
            VerifySignatureValue();
        }
        /// <summary>
        /// The same digester class that DigestReferences uses is called here through f rather than
        /// P, and it receives the parsed state in iuy.
        /// </summary>
        private void VerifyReferences()
        {
            VM("Verifying digest value for all references.");
            FkL digester = new Fnv();
            ((Fnv)(object)digester).Vh(((FkS)this).y());
            ((object)digester as Fnv).tL(this);            
            ((object)digester as Fnv).f(iuy, base.y(), base.P());
            VM("Finished verifying digest value for all references.");
        }
        /// <summary>
        /// The SignedInfo element is canonicalized from the stored signature XML using the method
        /// in iuy.L. The resulting bytes are what the chosen algorithm checks.
        /// </summary>
        private void VerifySignatureValue()
        {
            VM("Starting to verify signature value.");
            object rsa = new RZC(null, new object()), dsa = new Rui(null, new object()), hmac = new RZd(null, new object());
            object canonical = new GrowableByteBuffer();
            FkS canonicalizer = new FkT();
            int algorithm = AlgorithmNone;
            this.wC(70, 0);
            ((FkT)(object)canonicalizer).Vh(((FkS)this).y());
            ((object)canonicalizer as FkT).g(iuy.L.i(), "SignedInfo", base.y(), base.P(), iuy.ivn.i());
            ((FkT)(object)canonicalizer).T(iuy.W.i(), true);
            ((GrowableByteBuffer)canonical).m(((object)canonicalizer as FkT).B());

            // Hb and HO both select RSA, but they configure RZC differently (w(2) versus w(0)).
            // Any method other than the four listed throws code 602 with the method name.
            if(FkS.wi(iuy.h.i(), Hb))
            { 
                (rsa as RZC).w(2);
                algorithm = AlgorithmRsa;
            }
            else if(FkS.wi(iuy.h.i(), FkS.HO))
            {
                (rsa as RZC).w(0);
                algorithm = AlgorithmRsa;
            }
            else if(FkS.wi(iuy.h.i(), HV))
            {
                ((Rui)(object)dsa).L(0);
                algorithm = AlgorithmDsa;
            }
            else if(FkS.wi(iuy.h.i(), He))
                algorithm = AlgorithmHmac;
            else
                throw new CodedException(602, wD("Signature algorithm '{0}' is not supported.", iuy.h.i()));

            // signedData comes from the canonical SignedInfo text. signatureValue is produced by
            // TextByteUtil.P from the stored signature value text.
            byte[] signedData = TextByteUtil.HW(((GrowableByteBuffer)canonical).i());
            byte[] signatureValue = TextByteUtil.P(iuy.i.i());

            // RSA and DSA need a key that zl accepts from keys.i. If zl fails, code 611 is raised
            // before any cryptographic check is attempted.
            if(algorithm == AlgorithmRsa || algorithm == AlgorithmDsa)
            {
                if(!this.zl(keys.i))
                    throw new CodedException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
            }

            if(algorithm == AlgorithmRsa)
            {
                ((RZC)rsa).J(keys.i);
                ((RZC)rsa).P(signatureValue);
                (rsa as RZC).i(signedData);
                if(!(rsa as RZC).vl())
                    throw new CodedException(604, "Failed to verify signature using SignerCert.");
            }
            else if(algorithm == AlgorithmDsa)
            {
                ((Rui)(object)dsa).E(keys.i);
                ((Rui)(object)dsa).u((byte[])signatureValue);
                ((object)dsa as Rui).i(signedData);
                if(!((Rui)(object)dsa).WL())
                    throw new CodedException(604, "Failed to verify signature using SignerCert.");
            }
            else if(algorithm == AlgorithmHmac)
            {
                // The HMAC path ignores signatureValue. It recomputes the MAC over signedData with
                // the key from keys.J and Base64-encodes the result.
                object computed = new GrowableByteBuffer();
                (hmac as RZd).u(false);
                ((RZd)hmac).C(11);
                (hmac as RZd).w(signedData);
                // With a zero-length HMAC key the signature cannot be verified.
                if(keys.J.K() <= 0)
                    throw new CodedException(604, "Failed to verify signature.");
                (hmac as RZd).N(keys.J.u());
                (hmac as RZd).yx();
                (computed as GrowableByteBuffer).m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(((RZd)hmac).a(), false)));

                // The computed value is compared as Base64 text against the stored signature value
                // text, not as decoded bytes. A mismatch raises code 604.
                if(!(computed as GrowableByteBuffer).Sc(iuy.i.i()))
                    throw new CodedException(604, "Failed to verify signature.");
            }

            VM("Finished verifying signature value.");
            this.wC(90, 0);
        }
        /// <summary>
        /// Digests every reference in iuy within the progress window 5 to 45. This must complete
        /// before PrepareSignedInfo runs.
        /// </summary>
        private void DigestReferences()
        {
            FkL digester = new Fnv();
            Vz(5);
            zA(45);
            ((object)digester as Fnv).Vh(((FkS)this).y());
            ((object)digester as Fnv).tL(this);            
            ((object)digester as Fnv).P(iuy, base.y(), base.P());
        }
        /// <summary>
        /// ApplyKeyInfo runs before iuy.T(), so the key info is in place when SignedInfo is built.
        /// </summary>
        private void PrepareSignedInfo()
        {
            this.C(50, 70, 0, 0);
            ApplyKeyInfo();
            iuy.T();
            this.C(50, 70, 100, 0);
        }
        private void ApplyKeyInfo()
        {
            // Without a signing certificate in keys.P, the key info fields are left untouched.
            if(keys.P != null)
            {
                object keyInfo = new GrowableByteBuffer();
                (keyInfo as GrowableByteBuffer).SR(keys.P.D(false));
                (keyInfo as GrowableByteBuffer).uy("\r\n", "");
                if((keyInfo as GrowableByteBuffer).SL("<X509Data>"))
                    iuy.e.L.m(((GrowableByteBuffer)keyInfo).i());
                else
                    iuy.e.x.m(((GrowableByteBuffer)keyInfo).i());
            }
        }
        /// <summary>
        /// Sets the progress window 75 to 95 and calls Vk(true). FnS then writes the signature from
        /// G, iuz, iuy, the signing certificate and the HMAC key.
        /// </summary>
        private void WriteSignature()
        {
            object writer = new FnS();
            Vz(75);
            zA(95);
            Vk(true);
            ((FnS)writer).Vh(((FkS)this).y());
            ((FnS)writer).tL(this);
            (writer as FnS).f(this, G.i(), iuz, base.y(), base.P(), iuy, keys.P, keys.J);
        }
    }
    /// <summary>
    /// Describes one reference. state.u holds the URI, id the reference id, state.t the digest
    /// algorithm, state.q the digest value, transforms a comma-separated list of names and state.B
    /// the comma-separated parameters that go with them.
    /// </summary>
    internal sealed class FnH : ICloneable
    {
        internal sealed class F
        {
            internal RpH o;
            internal FYZ W;
        }
        private GrowableByteBuffer id, transforms;
        private Qw.S state;
        /// <summary>
        /// Resets the processor in state.e and configures it with the context, digest algorithm,
        /// transform list and parameter list. Parameters are paired with transforms by position
        /// after both lists are split on commas.
        /// </summary>
        public void w(Fkw context, bool removeSignature, bool firstFlag, bool secondFlag)
        {
            Fpv transformList = new Fpv(), parameterList = new Fpv();
            state.e.Fe();
            state.e.Vh(context);
            state.e.C(0L);
            state.e.r(this.O());
            state.e.L(S(), ",", transformList);
            state.e.i(this.i(), ",", parameterList);
            bool hasTransform = false;
            for(int index = 0; index < transformList.r(); index++)
            {
                // ENVELOPED is never passed on as a transform. When removeSignature is true it
                // becomes a Q("Signature", 1) call instead.
                if(FkS.wi("ENVELOPED", transformList.w(index)))
                {
                    if(removeSignature)
                        state.e.Q("Signature", 1);
                    continue;
                }
                hasTransform = true;
                state.e.g(transformList.w(index), B(), firstFlag, secondFlag, parameterList.w(index));
            }
            // C14N is always appended after the listed transforms. When no non-ENVELOPED transform
            // was present, Q is also called with the reference URI and 0. For example, "ENVELOPED"
            // alone leads to that call, while the default "C14N" does not.
            state.e.g("C14N", "", firstFlag, secondFlag, "");
            if(!hasTransform)
                state.e.Q(B(), 0);
        }

        public FnH(string uri, string referenceId, string hashAlgorithm, string digestValue, string transformNames)
        {
            state = new Qw.S();
            state.u = new GrowableByteBuffer();
            id = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            state.q = new GrowableByteBuffer();
            transforms = new GrowableByteBuffer();
            state.B = new GrowableByteBuffer();
            state.e = new StringEqualsProxy();
            // a() sets the defaults first, and the constructor arguments then overwrite all five
            // values. Parameters stay empty and the flag stays false.
            a();
            state.u.m(uri);
            id.m(referenceId);
            state.t.m(hashAlgorithm);
            state.q.m(digestValue);
            transforms.m(transformNames);
        }
        public FnH()
        {
            state = new Qw.S();
            state.u = new GrowableByteBuffer();
            id = new GrowableByteBuffer();
            state.t = new GrowableByteBuffer();
            state.q = new GrowableByteBuffer();
            transforms = new GrowableByteBuffer();
            state.B = new GrowableByteBuffer();
            state.e = new StringEqualsProxy();
            a();
        }
        /// <summary>
        /// Restores the defaults: URI "/", SHA1 and C14N. The id, digest value and parameters are
        /// cleared, and the flag is set to false.
        /// </summary>
        public void a()
        {
            state.u.m("/");
            id.D();
            state.t.m("SHA1");
            state.q.D();
            transforms.m("C14N");
            state.B.D();
            state.f = false;
        }

        /// <summary>
        /// Passes data to state.e. When computeDigest is true and state.e.y() is above zero, the
        /// result of state.e.B() becomes the new digest value; otherwise the old value is kept.
        /// </summary>
        public void y(string data, bool computeDigest)
        {
            state.e.T(data, computeDigest);
            if(computeDigest && state.e.y() > 0L)
                this.O(state.e.B());
        }


        public string B()
        {
            return (string)state.u.i();
        }

        public string w()
        {
            return (string)id.i();
        }

        public string O()
        {
            return state.t.i() as string;
        }

        public string f()
        {
            return state.q.i() as string;
        }

        public string S()
        {
            return transforms.i() as string;
        }

        public string i()
        {
            return state.B.i() as string;
        }

        public bool N()
        {
            return state.f;
        }

        public void a(string value)
        {
            state.u.m(value);
        }

        public void B(string value)
        {
            id.m(value);
        }

        public void w(string value)
        {
            state.t.m(value);
        }

        public void O(string value)
        {
            state.q.m(value);
        }

        public void f(string value)
        {
            transforms.m(value);
        }

        public void S(string value)
        {
            state.B.m(value);
        }

        public void i(bool value)
        {
            state.f = value;
        }

        /// <summary>
        /// Copies the five constructor values and the parameters. The flag read by N is not copied,
        /// so the copy starts with false.
        /// </summary>
        public object Clone()
        {
            FnH copy = new FnH(state.u.i(), id.i(), state.t.i(),
                state.q.i(), transforms.i());
            copy.S(this.i());
            return copy;
        }
    }
    /// <summary>
    /// Integer constants plus stateless static helpers; no method here keeps any state between
    /// calls.
    /// </summary>
    internal sealed class Fnp
    {
        public const int ivt = 101, l = 102, ivu = 103, ivv = 104;
        public const int t = 105, R = 106, I = 107, b = 108;
        public const int h = 109, p = 110, x = 111, ivw = 112;
        public const int v = 113, ivx = 114, ivy = 115, ivz = 116;
        public const int c = 117, d = 118, iwa = 119, iwb = 120;
        public const int iwc = 121, Y = 122, s = 123, n = 124;
        public const int o = 125, Z = 126, lf = 127, ll = 128;
        /// <summary>
        /// lE is used as the error code for an unsupported encoding format in w and y.
        /// </summary>
        public const int lK = 129, lE = 500;
        public const int lt = 0, lR = 1, lI = 2, lb = 3;
        public const int lh = 4, lp = 5, lx = 6, lw = 7;
        public const int lv = 8;
        public const int lu = 0, lQ = 1, lg = 2;
        public const int lc = 262144;
        public const int ld = 2;
        public const int lm = -1;
        public const int lJ = 0, la = 1, lY = 2;

        public Fnp()
        {
        }
        public static long Q()
        {
            System.DateTime now = RdQ.T().L();
            long value = RMX.O(nkw.T(ref now, 'χ', 'ή'));
            return value;
        }

        /// <summary>
        /// Writes value into exactly size bytes using TextByteUtil.J and appends them. H uses size
        /// 2 for its length prefix.
        /// </summary>
        public static void D(GrowableByteBuffer buffer, long value, int size)
        {
            byte[] bytes = new byte[size];
            TextByteUtil.J(value, bytes, 0, size);
            buffer.D(bytes);
        }

        public static int u(byte[] data, int offset, int size)
        {
            int value = TextByteUtil.u(data, offset, size);
            return value;
        }

        public static void g(GrowableByteBuffer buffer, int value)
        {
            buffer.D(EZd.yR(value));
        }

        /// <summary>
        /// Strips leading zero bytes. For example, 00 00 05 becomes 05, and a buffer of only zeros
        /// becomes empty.
        /// </summary>
        public static void u(GrowableByteBuffer buffer)
        {
            while(buffer.O() > 0 && buffer.Sp(0) == 0)
                buffer.Sz(1);
        }

        /// <summary>
        /// When isFinal is true, the final block is processed and the result from EZd.yP/yF is
        /// appended to output; otherwise the data is passed on as an intermediate block. A
        /// CryptographicException is rethrown as a CodedException.
        /// </summary>
        public static void J(System.Security.Cryptography.HashAlgorithm algorithm, byte[] data, int length, bool isFinal, GrowableByteBuffer output)
        {
            try
            {
                if(isFinal)
                {
                    RYO.l<System.Security.Cryptography.HashAlgorithm>(algorithm, data, 0, length, 'Χ', 929);
                    output.g(EZd.yP(algorithm), EZd.yF(algorithm));
                }
                else
                {
                    ETd.W<System.Security.Cryptography.HashAlgorithm>(algorithm, data, 0, length, data, 0, 'ȣ', 550);
                }
            }
            catch(System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException((System.Exception)ex);
            }
        }

        public static bool E(string text)
        {
            bool result = new RMM(text).i();
            return result;
        }

        /// <summary>
        /// Maps the indices 0 to 8 to hash names, and any other value to "". For example, 2 gives
        /// "SHA256" and 9 gives "".
        /// </summary>
        public static string P(int hashType)
        {
            string name;
            switch(hashType)
            {
            case 0:
                name = "SHA1";
                break;
            case 1:
                name = "SHA224";
                break;
            case 2:
                name = "SHA256";
                break;
            case 3:
                name = "SHA384";
                break;
            case 4:
                name = "SHA512";
                break;
            case 5:
                name = "RIPEMD160";
                break;
            case 6:
                name = "MD2";
                break;
            case 7:
                name = "MD5";
                break;
            case 8:
                name = "MD5SHA1";
                break;
            default:
                name = "";
                break;
            }
            return name;
        }

        /// <summary>
        /// Writes a 2-byte length followed by the data. The u(input, output) overload below
        /// reverses this. For 5 data bytes, 7 bytes are written, and reading them back consumes 7.
        /// </summary>
        public static void H(GrowableByteBuffer output, GrowableByteBuffer data)
        {
            object lengthPrefix = new GrowableByteBuffer();
            D((GrowableByteBuffer)lengthPrefix, data.O(), 2);
            output.u(((GrowableByteBuffer)lengthPrefix).w(), ((GrowableByteBuffer)lengthPrefix).O());
            output.u(data.w(), data.O());
        }

        public static void u(GrowableByteBuffer input, GrowableByteBuffer output)
        {
            // The length is read from the first two bytes. That many bytes after the prefix are
            // copied to output, and then the prefix and data are removed from input.
            int length = u(input.w(), 0, 2);
            output.g(input.Sm(2), length);
            input.Sz(length + 2);
        }

        public static void X(byte[] data, int length, GrowableByteBuffer output)
        {
            byte[] encoded = TextByteUtil.Q(8, data, 0, length, true);
            output.S(TextByteUtil.Hi(encoded));
        }

        public static void f(byte[] data, int length, string charset, GrowableByteBuffer output)
        {
            byte[] decoded = TextByteUtil.r(data, charset);
            output.D(decoded);
        }

        public static void K(string text, string charset, GrowableByteBuffer output)
        {
            byte[] bytes = TextByteUtil.HP(text);
            byte[] converted = TextByteUtil.BT(bytes, charset);
            output.D(converted);
        }

        /// <summary>
        /// Accepts only ASCII letters and digits. Characters such as '_' or accented letters return
        /// false.
        /// </summary>
        public static bool r(char ch)
        {
            bool result;
            bool match = ch >= 'a' && ch <= 'z';
            if(match)
            {
                result = true;
            }
            else
            {
                match = ch >= 'A' && ch <= 'Z';
                if(match)
                {
                    result = true;
                }
                else
                {
                    match = ch >= '0' && ch <= '9';
                    if(match)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        public static void T(string hex, GrowableByteBuffer output)
        {
            // Converts only when aR.h of the text is even. Otherwise nothing is appended and no
            // error is raised.
            bool evenLength = aR.h<string>(hex, '\u009C', 'ù') % 2 == 0;
            if(evenLength)
            {
                output.D(TextByteUtil.v(8, TextByteUtil.HP(hex)));
            }
        }

        /// <summary>
        /// Requires an even aR.h result and a hex digit at every position. For example, "0A1f"
        /// passes, while "0A1" and "0G" fail.
        /// </summary>
        public static bool a(string text)
        {
            if(aR.h<string>(text, 'A', '$') % 2 != 0)
                return false;
            int length = aR.h<string>(text, 'ɱ', 'Ȕ');
            for(int index = 0; index < length; index++)
            {
                char ch = RBg.m<string>(text, index, 'Ē', 'Ğ');
                bool isHex = (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F') || (ch >= '0' && ch <= '9');
                if(!isHex)
                    return false;
            }
            return true;
        }

        public static bool Q(string text)
        {
            object buffer = new GrowableByteBuffer();
            (buffer as GrowableByteBuffer).m(text);
            (buffer as GrowableByteBuffer).C();
            ((GrowableByteBuffer)buffer).T();
            bool result;
            // Returns false when Sv finds the "-----BEGIN" marker in the processed text, and true
            // otherwise.
            bool isPem = (buffer as GrowableByteBuffer).Sv("-----BEGIN");
            if(isPem)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds an asymmetric key from its XML form. A CryptographicException is turned into a
        /// CodedException with code 101.
        /// </summary>
        public static System.Security.Cryptography.AsymmetricAlgorithm m(string keyXml)
        {
            object key;
            try
            {
                key = EZd.yo(keyXml);
            }
            catch(System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(101, EYR.T<System.Exception>(ex, 509, 'Ɲ'));
            }
            return (System.Security.Cryptography.AsymmetricAlgorithm)key;
        }

        public static void w(byte[] data, int offset, int length, GrowableByteBuffer output)
        {
            byte[] encoded = TextByteUtil.D(8, data, offset, length);
            output.D(encoded);
        }

        public static void r(string text, GrowableByteBuffer output)
        {
            byte[] bytes = TextByteUtil.HP(text);
            C(bytes, 0, bytes.Length, output);
        }

        /// <summary>
        /// Encodes through Rpi in mode 14. A CodedException from the encode step is swallowed, so
        /// output receives whatever Rpi holds at that point.
        /// </summary>
        public static void C(byte[] data, int offset, int length, GrowableByteBuffer output)
        {
            RdS encoder = new Rpi(null, new object());
            ((Rpi)(object)encoder).vX(false);
            ((Rpi)(object)encoder).nv(false);
            ((object)encoder as Rpi).r(data, offset, length);
            ((Rpi)(object)encoder).vp(14);
            try
            {
                ((object)encoder as Rpi).J();
            }
            catch(CodedException)
            {
            }
            output.D(((object)encoder as Rpi).P());
        }

        public static void J(string text, GrowableByteBuffer output)
        {
            byte[] bytes = TextByteUtil.HP(text);
            J(bytes, 0, bytes.Length, output);
        }

        /// <summary>
        /// This is the decoding counterpart of C, also in mode 14, and it likewise swallows a
        /// CodedException from the decode step.
        /// </summary>
        public static void J(byte[] data, int offset, int length, GrowableByteBuffer output)
        {
            RdS decoder = new Rpi(null, new object());
            ((Rpi)(object)decoder).D(data, offset, length);
            ((object)decoder as Rpi).vp(14);
            try
            {
                ((Rpi)(object)decoder).g();
            }
            catch(CodedException)
            {
            }
            output.D(((object)decoder as Rpi).u());
        }

        /// <summary>
        /// Maps format 1 to flag 1 and format 2 to flag 8. Every other value returns -1, which w
        /// and y reject.
        /// </summary>
        private static int GetEncodingFlag(int format)
        {
            int flag;
            if(format == 1)
            {
                flag = 1;
            }
            else if(format == 2)
            {
                flag = 8;
            }
            else
            {
                flag = -1;
            }
            return flag;
        }

        /// <summary>
        /// Format 0 copies the bytes unchanged, and formats 1 and 2 are decoded through Rpi. Unlike
        /// the mode-14 helpers, errors here propagate. Format 3 throws code lE.
        /// </summary>
        public static void w(FpS input, int format, FpS output)
        {
            if(format == 0)
            {
                output.L(input.u(), input.K());
            }
            else
            {
                int flag = GetEncodingFlag(format);
                if(flag == -1)
                {
                    throw new CodedException(lE, "Unsupported encoding format.");
                }
                object decoder = new Rpi(null, new object());
                ((Rpi)decoder).D(input.u(), 0, input.K());
                (decoder as Rpi).vp(flag);
                (decoder as Rpi).g();
                output.vv((decoder as Rpi).u());
            }
        }

        /// <summary>
        /// This is the encoding counterpart of w, with the same format rules and the same error for
        /// an unknown format.
        /// </summary>
        public static void y(FpS input, int format, FpS output)
        {
            if(format == 0)
            {
                output.L(input.u(), input.K());
            }
            else
            {
                int flag = GetEncodingFlag(format);
                if(flag == -1)
                {
                    throw new CodedException(lE, "Unsupported encoding format.");
                }
                RdS encoder = new Rpi(null, new object());
                ((Rpi)(object)encoder).r(input.u(), 0, input.K());
                ((object)encoder as Rpi).vp(flag);
                ((object)encoder as Rpi).J();
                output.vv(((Rpi)(object)encoder).P());
            }
        }

        public static long S(string text)
        {
            object parsed = new RMM(text);
            long value = ((RMM)parsed).Y;
            return value;
        }
    }
}
