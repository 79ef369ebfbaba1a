/*
 * Processes an incoming MIME message as a stream, peeling up to four layers in a fixed order:
 * decryption, compression outside a signature, signature verification, and compression inside a
 * signature. After those layers come optional base64 transfer decoding and writing to an output
 * stream. P(string, StreamWrapperBase) is the entry point: it reads the input in chunks and feeds
 * either the decryptor or xh. xh, xM, xF and xV form a chain in which each method either hands the
 * bytes to its layer object, which is built with this instance, or calls the next method directly.
 * Each stage first collects its own MIME header block through ReadHeaders, and AdvanceStage
 * records which stage's headers are done. Setters must run before P, because the decryptor and
 * verifier are built from field values when their layer is detected, and results such as mic and
 * the verifier and decryption details are only filled once P finishes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using System.Security.Cryptography;
using Microsoft.VisualBasic.CompilerServices;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
    namespace kwo170n
    {
  
        /// <summary>
        /// Stage flags such as decryptedHeadersRead are set but never cleared here, so the stage
        /// state does not reset between calls to P.
        /// </summary>
        internal sealed class FdR: RdS, FdE
    {
    // Methods
    internal FdR(Fdp Data, object stm, StreamWrapperBase si) : this(Data, stm, si, false, false, false)
    {
    }
    
    internal FdR(Fdp Data, object stm, StreamWrapperBase si, bool detectContentType) : this(Data, stm, si, detectContentType, false, false)
    {
    }
    
    /// <summary>
    /// requireEncryption makes P throw code 773 when the message is not detected as encrypted.
    /// requireSignature, stored in ggu, makes xM throw 773 when no signature is detected.
    /// detectContentType enables sniffing the header text for encryption and signature markers;
    /// compression detection in xh and xF does not depend on it.
    /// </summary>
    internal FdR(Fdp Data, object stm, StreamWrapperBase si, bool detectContentType, bool requireEncryption, bool requireSignature) : base(stm)
    {
        this.ggt = false;
        this.ggu = false;
        // base.R is the header accumulation buffer used by ReadHeaders; null means no header bytes
        // are pending.
        base.R = null;
        this.I = false;
        this.b = false;
        this.owner = Data;
        this.output = si;
        this.checkContentType = detectContentType;
        this.requireEncryption = requireEncryption;
        this.ggu = requireSignature;
    }
    
    /// <summary>
    /// Returns the base64 form of mic when a digest algorithm was set with f(int), otherwise an
    /// empty array. mic is filled by FinishDigest for unsigned messages or taken from the verifier
    /// for signed ones, so it only has meaning after P(string, StreamWrapperBase) returns.
    /// </summary>
    public byte[] v()
    {
        byte[] buffer;
        if (this.digestAlgorithm != 0)
        {
            buffer = Asn1Codec.BufferHelper.EncodeBase64(this.mic, false);
        }
        else
        {
            buffer = new byte[0];
        }
        return buffer;
    }
    
    /// <summary>
    /// The complement of v(): with algorithm 0 no local digest is computed, so mic can only have
    /// come from the verifier.
    /// </summary>
    public byte[] P()
    {
        byte[] buffer;
        if (this.digestAlgorithm == 0)
        {
            buffer = Asn1Codec.BufferHelper.EncodeBase64(this.mic, false);
        }
        else
        {
            buffer = new byte[0];
        }
        return buffer;
    }

    /// <summary>
    /// Must be called before P(string, StreamWrapperBase), because InitDigest reads this value when
    /// an encrypted or compressed layer is found. 0 turns local digesting off.
    /// </summary>
    public void f(int type)
    {
        this.digestAlgorithm = type;
    }

    /// <summary>
    /// Passed to the decryptor when P builds it; setting it afterwards does not reach a decryptor
    /// that already exists.
    /// </summary>
    public void P(RSS ce)
    {
        this.certificate = ce;
    }

    /// <summary>
    /// Handed to the decryptor through N, and only when it is non-null.
    /// </summary>
    public void D(RSS ce)
    {
        this.rolloverCertificate = ce;
    }

    public string w()
    {
        return this.compressedHeaders;
    }
    
    /// <summary>
    /// These output accessors only answer once xV has replaced output with an FgB. Before that, or
    /// with another stream type, they return null or an empty string.
    /// </summary>
    public byte[] Q()
    {
        byte[] buffer;
        if (this.output is FgB)
        {
            buffer = ((FgB)this.output).zc();
        }
        else
        {
            buffer = null;
        }
        return buffer;
    }
    
    public string N()
    {
        string text1;
        if (this.output is FgB)
        {
            text1 = ((FgB)this.output).zI();
        }
        else
        {
            text1 = "";
        }
        return text1;
    }

    public string i()
    {
        string text1;
        if (this.output is FgB)
        {
            text1 = ((FgB)this.output).zR();
        }
        else
        {
            text1 = "";
        }
        return text1;
    }

    public string f()
    {
        string text1;
        if (this.output is FgB)
        {
            text1 = ((FgB)this.output).zY();
        }
        else
        {
            text1 = "";
        }
        return text1;
    }

    public void E(bool val)
    {
        this.outputFlag = val;
    }
    
    public void r(string val)
    {
        this.outputName = val;
    }

    public void a(FdB val)
    {
        this.logger = val;
    }

    /// <summary>
    /// Setting true makes P treat the message as encrypted whatever its content type.
    /// </summary>
    public void K(bool val)
    {
        this.decrypting = val;
    }

    public string K()
    {
        return this.encryptedHeaders;
    }

    public string S()
    {
        return this.decryptionInfo;
    }

    public string O()
    {
        return this.decryptionDetail;
    }

    public string r()
    {
        return this.headers;
    }

    public void u(bool val)
    {
        this.optionFlag = val;
    }

    /// <summary>
    /// When set, xV creates an FgB around the current output on the first body bytes. It then
    /// clears the flag so this happens only once.
    /// </summary>
    public void Q(bool val)
    {
        this.createOutput = val;
    }

    public void g(string val)
    {
        this.recipientCertificate = val;
    }

    public void ft(string val)
    {
        this.recipientCertificateFile = val;
    }

    public string m()
    {
        return this.signedHeaders;
    }

    public string E()
    {
        return this.verifierResult;
    }

    /// <summary>
    /// Setting true makes xM create a verifier at the first body bytes. It also stops P from
    /// finishing a local digest.
    /// </summary>
    public void ff(bool val)
    {
        this.signed = val;
    }

    /// <summary>
    /// Null until xM has created a verifier for a signed message.
    /// </summary>
    public RSS J()
    {
        return this.verifier != null ? this.verifier.Q() : null;
    }

    /// <summary>
    /// Kept for a verifier created later and also pushed into an existing one, so it takes effect
    /// whether called before or during processing.
    /// </summary>
    public void fP(ObjectVector val)
    {
        this.verificationCertificates = val;
        if (this.verifier != null)
        {
            this.verifier.r(val);
        }
    }

    public string B()
    {
        return this.verifierInfo;
    }

    public string Z()
    {
        return this.verifierDetail;
    }

    public ObjectVector vt()
    {
        return this.signerCertificates;
    }

    public bool vv()
    {
        return this.I;
    }

    public void fW(bool val)
    {
        this.I = val;
    }

    public void fD(bool val)
    {
        this.certFromFile = val;
    }

    /// <summary>
    /// b is passed to the decryptor through w when P builds it.
    /// </summary>
    public void fh(bool val)
    {
        this.b = val;
    }

    public void fV(bool val)
    {
        this.verifierFlag = val;
    }

    public void fY(bool val)
    {
        this.verifierOption = val;
    }

    public int vP()
    {
        return this.outputMode;
    }

    public void fo(int val)
    {
        this.outputMode = val;
    }

    public void fb(bool val)
    {
        this.decryptorOption = val;
    }

    public bool vU()
    {
        return this.decryptorState;
    }

    /// <summary>
    /// Main entry: val is the outer header block and input supplies the body. The header text is
    /// logged on the input channel before anything else.
    /// </summary>
    public void P(string val, StreamWrapperBase input)
    {
        this.originalHeaders = val;
        this.headers = val;
        this.Log(t, TwoPartConcatProxy.B<string, string>("==Headers==\r\n", val, 'ɤ', 628));
        // The message counts as encrypted when decrypting is set or, with content-type checking
        // on, when both the pkcs7-mime type test and the enveloped-data test return something
        // other than -1.
        if (this.decrypting || (this.checkContentType && MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 432, 'Ɨ'), "application/pkcs7-mime", 429, 487) != -1 && MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 737, 'ˆ'), "enveloped-data", 1001, 931) != -1))
        {
            // The outer headers are saved for K(). headers is cleared so the decrypted part's own
            // header block, read later by ReadHeaders, replaces it.
            this.encryptedHeaders = this.headers;
            this.decrypting = true;
            this.decryptor = new FgZ(this.owner, this, this.certificate, this.recipientCertificate, this.recipientCertificateFile, this.certFromFile);
            this.decryptor.u(this.decryptorOption);
            this.decryptor.w(this.b);
            if (this.rolloverCertificate != null)
            {
                this.decryptor.N(this.rolloverCertificate);
            }
            // Eight slots: labels sit at even indexes and values at odd ones, with "Null" for a
            // missing certificate.
            string[] objArray1 = new string[8];
            objArray1[0] = "==Decryptor==\r\n   Cert         : ";
            if (this.certificate != null)
            {
                objArray1[1] = EkR.f(new string[] { "Issuer(", this.certificate.DP(), ") SeriNum(", this.certificate.AD(), ") Subject(", this.certificate.DG(), ")" }, 'Ͷ', 848);
            }
            else
            {
                objArray1[1] = "Null";
            }
            objArray1[2] = "\r\n   RecipientCert: ";
            objArray1[3] = this.recipientCertificate;
            objArray1[4] = "\r\n   RecipCertFile: ";
            objArray1[5] = this.recipientCertificateFile;
            objArray1[6] = "\r\n   RolloverCert : ";
            if (this.rolloverCertificate != null)
            {
                objArray1[7] = EkR.f(new string[] { "Issuer(", this.rolloverCertificate.DP(), ") SeriNum(", this.rolloverCertificate.AD(), ") Subject(", this.rolloverCertificate.DG(), ")" }, 'Ȟ', 568);
            }
            else
            {
                objArray1[7] = "Null";
            }
            this.Log(t, EkR.f(objArray1, '>', 24));
            this.headers = "";
            this.InitDigest();
        }
        else
        {
            if (this.requireEncryption)
            {
                string text1 = "Encryption was expected, and an unencrypted message was received.";
                throw new CodedException(773, text1);
            }
        }
        this.Log(t, "\r\n\r\n==Input Content==\r\n");
        int count = 0;
        // The body is read in 256 KiB (262144-byte) chunks, and jR returning 0 or less ends the
        // loop.
        byte[] buffer1 = new byte[262144];
        try
        {
            while ((count = input.jR(buffer1)) > 0)
            {
                this.Log(t, buffer1, 0, count);
                this.Log(".debug", StringConcatProxy.K<object, object, object>("\r\n===Read ", count, " bytes===\r\n", 'L', 28));
                this.Log(".debug", buffer1, 0, count);
                // Each chunk goes to the decryptor if one exists, otherwise straight to xh with
                // finish false. Header buffering in ReadHeaders therefore waits for its separator
                // or for the 4096-byte limit.
                if (this.decryptor != null)
                {
                    this.decryptor.y(buffer1, 0, count);
                }
                else
                {
                    this.xh(buffer1, 0, count, false);
                }
                this.dI(0);
            }
            // Finishing order matters: the decryptor is flushed first, then an outer decompressor,
            // then the verifier, then an inner decompressor, so each layer finishes after the
            // layer that feeds it.
            if (this.decryptor != null)
            {
                this.Log(".debug", "\r\n===Start decryptor.finish()===\r\n");
                this.decryptor.H();
                this.Log(".debug", "\r\n===End decryptor.finish()===\r\n");
                this.decryptionInfo = this.decryptor.J();
                this.decryptionDetail = this.decryptor.i();
                this.decryptorState = this.decryptor.P();
            }
            // An outer decompressor sits in front of the verifier, so it must flush its tail
            // before verifier.D() runs.
            if (!this.compressedInsideSignature && this.decompressor != null)
            {
                this.decompressor.D();
            }
            if (this.verifier != null)
            {
                this.verifier.D();
                this.verifierInfo = this.verifier.N();
                this.signerCertificates = this.verifier.C();
                // For signed messages mic comes from the verifier rather than from the local
                // digest.
                this.mic = this.verifier.w();
                this.verifierResult = this.verifier.K();
                this.verifierDetail = this.verifier.u();
            }
            // An inner decompressor sits behind the verifier, so it can only finish after
            // verifier.D().
            if (this.compressedInsideSignature && this.decompressor != null)
            {
                this.decompressor.D();
            }
            // A local digest is only finalized for unsigned messages, matching xV, which only
            // updates it while signed is false.
            if (!this.signed)
            {
                this.FinishDigest();
            }
            this.tK();
            if (this.output != null)
            {
                try
                {
                    this.output.bV();
                }
                catch (IOException e)
                {
                    throw new CodedException(304, RvB.J<string, string, string>("Error writing data (", CodedException.T(e, true), ").", '̯', 793));
                }
            }
        }
        catch (IOException ex1)
        {
            // The IOException is wrapped with its full ToString text or without it, depending on
            // TextByteUtil.ca over the message.
            if (TextByteUtil.ca(ex1.Message))
            {
                throw new CodedException(ex1, ex1.ToString());
            }
            throw new CodedException(ex1);
        }
    }
    
    /// <summary>
    /// Stage after decryption. With decrypting set, bytes are first held by ReadHeaders until the
    /// decrypted part's header block is complete. A return while decryptedHeadersRead is still
    /// false means more bytes are needed.
    /// </summary>
    public void xh(byte[] data, int idx, int length, bool finish)
    {
        if (this.decryptor != null)
        {
            this.Log(".decrypt", data, idx, length);
        }
        if (this.decrypting && !this.decryptedHeadersRead)
        {
            data = this.ReadHeaders(data, idx, length, finish);
            idx = 0;
            length = data.Length;
            if (!this.decryptedHeadersRead)
            {
                return;
            }
        }
        // Outer compression is detected here, before any verifier can exist. Example: headers
        // whose tests find both application/pkcs7-mime and compressed-data create an Fgu with
        // compressedInsideSignature false, and the rest of this very call already goes to it.
        if (this.decompressor == null && this.verifier == null)
        {
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 327, 'Š'), "application/pkcs7-mime", 323, 265) != -1 && MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 574, 'ș'), "compressed-data", 1011, 953) != -1)
            {
                this.compressedHeaders = this.headers;
                this.compressed = true;
                this.compressedInsideSignature = false;
                this.decompressor = new Fgu(this, this.headers, this.compressedInsideSignature);
                this.headers = "";
                this.InitDigest();
            }
        }
        if (!this.compressedInsideSignature && this.decompressor != null)
        {
            this.decompressor.y(data, idx, length);
        }
        else
        {
            this.xM(data, idx, length, finish);
        }
    }
    
    /// <summary>
    /// Stage after outer decompression, where signature detection happens.
    /// </summary>
    public void xM(byte[] data, int idx, int length, bool finish)
    {
        if (!this.compressedInsideSignature && this.decompressor != null)
        {
            this.Log(".decompress", data, idx, length);
        }
        // Only an outer decompressor's header block is read here; the inner one is handled in xV.
        if (this.compressed && !this.compressedInsideSignature && !this.decompressedHeadersRead)
        {
            data = this.ReadHeaders(data, idx, length, finish);
            idx = 0;
            length = data.Length;
            if (!this.decompressedHeadersRead)
            {
                return;
            }
        }
        if (this.verifier == null)
        {
            // A signature is assumed when signed is set or, with content-type checking, when
            // either multipart/signed or signed-data is found. One marker is enough here, unlike
            // the pair of markers required for encryption and compression.
            if (this.signed || (this.checkContentType && (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 678, 'ʁ'), "multipart/signed", 281, 339) != -1 || MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 168, '\u008F'), "signed-data", 722, 664) != -1)))
            {
                this.signedHeaders = this.headers;
                this.signed = true;
                this.verifier = new FdS(this.owner, this, this.verificationCertificates, this.headers, this.certFromFile, this.verifierOption);
                this.verifier.D(this.I);
                this.verifier.B(this.verifierFlag);
                this.headers = "";
            }
            else
            {
                // Reached on each call while no verifier exists, so with requireSignature the
                // first unsigned body bytes raise code 773.
                if (this.ggu)
                {
                    string text1 = "A signature was expected and not provided.";
                    throw new CodedException(773, text1);
                }
            }
        }
        if (this.verifier != null)
        {
            this.verifier.y(data, idx, length);
        }
        else
        {
            this.xF(data, idx, length, finish);
        }
    }
    
    /// <summary>
    /// Stage after verification: reads the signed part's headers, then looks for compression inside
    /// the signature.
    /// </summary>
    public void xF(byte[] data, int idx, int length, bool finish)
    {
        if (this.verifier != null)
        {
            this.Log(U, data, idx, length);
        }
        if (this.signed && !this.signedHeadersRead)
        {
            data = this.ReadHeaders(data, idx, length, finish);
            idx = 0;
            length = data.Length;
            if (!this.signedHeadersRead)
            {
                return;
            }
        }
        // Inner compression is only checked while a verifier exists and no decompressor has been
        // made, so one message never gets both an outer and an inner decompressor.
        if (this.decompressor == null && this.verifier != null)
        {
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 315, 'Ĝ'), "application/pkcs7-mime", 443, 497) != -1 && MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.headers, 533, 'Ȳ'), "compressed-data", 241, 187) != -1)
            {
                this.compressedHeaders = this.headers;
                this.compressed = true;
                this.compressedInsideSignature = true;
                this.decompressor = new Fgu(this, this.headers, this.compressedInsideSignature);
                this.headers = "";
                this.InitDigest();
            }
        }
        if (this.compressedInsideSignature && this.decompressor != null)
        {
            this.decompressor.y(data, idx, length);
        }
        else
        {
            this.xV(data, idx, length, finish);
        }
    }
    
    /// <summary>
    /// Final stage: reads an inner decompressor's headers, updates the local digest, applies base64
    /// transfer decoding and writes to output.
    /// </summary>
    public void xV(byte[] data, int idx, int length, bool finish)
    {
        if (this.compressedInsideSignature && this.decompressor != null)
        {
            this.Log(".decompress", data, idx, length);
        }
        if (this.compressedInsideSignature && !this.decompressedHeadersRead)
        {
            data = this.ReadHeaders(data, idx, length, finish);
            idx = 0;
            length = data.Length;
            if (!this.decompressedHeadersRead)
            {
                return;
            }
        }
        // For unsigned messages with a digest algorithm, the current header block plus CRLFCRLF is
        // hashed once, with ggt marking it done, and then every body chunk is hashed. data is
        // replaced by TextByteUtil.S(data, idx, length), and the indexes reset to cover the whole
        // result.
        if (!this.signed && this.digestAlgorithm != 0)
        {
            if (!this.ggt)
            {
                this.UpdateDigest(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(TwoPartConcatProxy.B<string, string>(this.headers, "\r\n\r\n", 'ľ', 302)));
                this.ggt = true;
            }
            data = TextByteUtil.S(data, idx, length);
            idx = 0;
            length = data.Length;
            this.UpdateDigest(data, idx, length);
        }
        // Transfer encoding is decided once, from the headers current at the first body bytes.
        // Both "content-transfer-encoding" and "base64" must be found in the lower-cased headers
        // for an FdF decoder to handle all later chunks.
        if (this.checkTransferEncoding)
        {
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(this.headers.ToLowerInvariant(), "content-transfer-encoding", 262, 332) != -1 && MelmeTro.OdataOps.DeleteTable.t<string, string>(this.headers.ToLowerInvariant(), "base64", 377, 307) != -1)
            {
                this.decoder = new FdF();
            }
            this.checkTransferEncoding = false;
        }
        if (this.decoder != null)
        {
            data = this.decoder.v(data, idx, length);
            idx = 0;
            length = data.Length;
        }
        if (this.createOutput)
        {
            this.createOutput = false;
            // The log stream exists only when a logger was set, and it writes under ".dat". The
            // new FgB receives the current output as an argument, along with the original outer
            // headers.
            StreamWrapperBase logStream = this.logger != null ? new Fdg(null, this.logger, ".dat") : null;
            this.output = new FgB(this.outputName, this.headers, this.outputFlag, logStream, this.output, this.owner, this.originalHeaders, this.outputMode);
        }
        try
        {
            this.output.ck(data, idx, length);
        }
        catch (IOException e)
        {
            throw new CodedException(304, "Error writing data (" + CodedException.T(e, true) + ").");
        }
    }
    
    /// <summary>
    /// Calls bF on the output if one exists, wrapping I/O failures as code 304 like the other write
    /// paths.
    /// </summary>
    public void vw()
    {
        if ((this.output != null))
        {
            try
            {
                this.output.bF();
            }
            catch (IOException e)
            {
                throw new CodedException(304, RvB.J<string, string, string>("Error writing data (", CodedException.T(e, true), ").", 'Ʋ', 388));
            }
        }
    }
    
    /// <summary>
    /// Replaces the header text that the next stage checks; ReadHeaders also sets it.
    /// </summary>
    public void zt(string val)
    {
        this.headers = val;
    }
    
    /// <summary>
    /// Called only when an encrypted or compressed layer is found, so each such layer starts a new
    /// digest over its inner content. With a value that creates no new object, any earlier digest
    /// object stays in place. For a message with no such layer, digest stays null and mic stays
    /// empty.
    /// </summary>
    private void InitDigest()
    {
        try
        {
            // Values map to md5 (2, skipped when ComponentCore.K is set), sha1 (1), sha-224 (3), sha-256
            // (4), sha-384 (5) and sha-512 (6); other values leave digest unset, so updates and
            // FinishDigest do nothing.
            if (this.digestAlgorithm == 2 && !ComponentCore.K)
            {
                this.digest = new RaQ("md5");
            }
            if (this.digestAlgorithm == 1)
            {
                this.digest = new RaQ("sha1");
            }
            if (this.digestAlgorithm == 4)
            {
                this.digest = new RaQ("sha-256");
            }
            if (this.digestAlgorithm == 5)
            {
                this.digest = new RaQ("sha-384");
            }
            if (this.digestAlgorithm == 6)
            {
                this.digest = new RaQ("sha-512");
            }
            if (this.digestAlgorithm == 3)
            {
                this.digest = new RaQ("sha-224");
            }
            // O is called on whatever digest is set, and a failure in any step is wrapped as code
            // 220.
            if (this.digest != null)
            {
                this.digest.O();
            }
        }
        catch (Exception ex1)
        {
            throw new CodedException(220, TwoPartConcatProxy.B<string, string>("Unknown crypto error: ", CodedException.P(ex1), '3', 35));
        }
    }
    
    private void UpdateDigest(byte[] data)
    {
        if (this.digest != null)
        {
            this.digest.H(data);
        }
    }
    
    private void UpdateDigest(byte[] data, int idx, int length)
    {
        if (this.digest != null)
        {
            this.digest.Q(data, idx, length);
        }
    }
    
    /// <summary>
    /// Stores the digest result in mic; with no digest, mic keeps its previous value, which starts
    /// as an empty array.
    /// </summary>
    private void FinishDigest()
    {
        if (this.digest != null)
        {
            this.mic = this.digest.C();
        }
    }
    
    /// <summary>
    /// Bytes with no top bit set are decoded as ASCII. Otherwise the text from TextByteUtil.Hu is
    /// kept only when Bx accepts it against HW's encoding of that text, and ASCII decoding is the
    /// fallback.
    /// </summary>
    private string DecodeHeader(byte[] data)
    {
        bool flag1 = true;
        int num1 = 0;
        while (num1 < data.Length)
        {
            if ((data[num1] & 128) != 0)
            {
                flag1 = false;
                break;
            }
            num1++;
        }
        if (!flag1)
        {
            string text1 = TextByteUtil.Hu(data);
            if (TextByteUtil.Bx(data, TextByteUtil.HW(text1)))
            {
                return text1;
            }
        }
        return Asn1Codec.PemEncodingHelper.DecodeAsciiText(data);
    }
    
    /// <summary>
    /// Accumulates bytes in base.R until ComponentCore.gfu is found, and returns the bytes to pass
    /// on to the next stage. Every path that ends buffering clears the buffer and calls
    /// AdvanceStage. The caller checks its stage flag to tell a finished header block from one
    /// still waiting, since both can return an empty array.
    /// </summary>
    private byte[] ReadHeaders(byte[] buf, int offset, int length, bool finish)
    {
        int num1;

        if (base.R == null)
        {
            base.R = new ByteArrayBuilder();
        }
        base.R.B(buf, offset, length);
        num1 = base.R.Z(ComponentCore.gfu);
        byte[] buffer1 = new byte[0];
        // A match at index 0, or no match, goes to the else branch. When the block before a match
        // passes u, headers come from bytes [0, num1) and the body starts four bytes past the
        // match: a match at 120 gives headers from bytes 0–119 and a body from 124. A block that
        // fails u is passed on whole as body, and headers stays unchanged.
        if (num1 > 0)
        {
            if (u(base.R.f(0, num1), true))
            {
                this.headers = this.DecodeHeader(base.R.f(0, num1));
                buffer1 = base.R.Tc(num1 + 4);
            }
            else
            {
                buffer1 = base.R.D();
            }
            base.R = null;
            this.AdvanceStage();
        }
        else
        {
            // With no separator, buffering ends on finish, or once more than 4096 bytes are held
            // and u(..., false) rejects them. All buffered bytes are then passed on as body with
            // no headers.
            if (finish || ((base.R.X() > 4096) && !u(base.R.D(), false)))
            {
                buffer1 = base.R.D();
                base.R = null;
                this.AdvanceStage();
            }
        }
        return buffer1;
    }

    /// <summary>
    /// Marks the first unfinished stage in pipeline order: decryption, outer compression,
    /// signature, and otherwise inner compression. Which flag gets set follows from this check
    /// order and the flags already set, not from the caller.
    /// </summary>
    private void AdvanceStage()
    {
        if (this.decrypting && !this.decryptedHeadersRead)
        {
            this.decryptedHeadersRead = true;
        }
        else if (this.compressed && !this.compressedInsideSignature && !this.decompressedHeadersRead)
        {
            this.decompressedHeadersRead = true;
        }
        else if (this.signed && !this.signedHeadersRead)
        {
            this.signedHeadersRead = true;
        }
        else
        {
            this.decompressedHeadersRead = true;
        }
    }

    /// <summary>
    /// Checks whether data parses as a header block whose header texts hold only printable
    /// characters, tab, CR, LF or characters above 255. With fromHeader false, only the bytes
    /// before the first match of ComponentCore.U are checked, and false is returned when there is none.
    /// </summary>
    public static bool u(byte[] data, bool fromHeader)
    {
        if (!fromHeader)
        {
            int num1 = ByteArrayBuilder.i(data, ComponentCore.U);
            if (num1 < 0)
            {
                return false;
            }
            data = TextByteUtil.S(data, 0, num1);
        }
        bool flag1 = true;
        int num2 = 0;
        string text1 = "";
        while (num2 < data.Length)
        {
            if ((data[num2] & 128) != 0)
            {
                flag1 = false;
                break;
            }
            num2++;
        }
        if (!flag1)
        {
            string decoded = TextByteUtil.Hu(data);
            if (TextByteUtil.Bx(data, TextByteUtil.HW(decoded)))
            {
                text1 = decoded;
            }
            else
            {
                return false;
            }
        }
        else
        {
            text1 = Asn1Codec.PemEncodingHelper.DecodeAsciiText(data);
        }
        // text2[0] must stay null and list1 must hold at least one entry for the block to count as
        // headers.
        ObjectVector list1 = new ObjectVector();
        string[] text2 = new string[1];
        RjM.f(list1, text1, text2);
        if ((text2[0] == null) && (list1.v() != 0))
        {
            int num3 = 0;
            while (num3 < list1.v())
            {
                string text3 = ((RLj)list1.i(num3)).T();
                int num4 = 0;
                while (num4 < aR.h<string>(text3, 's', '\u0016'))
                {
                    char ch = RBg.m<string>(text3, num4, 'ͪ', 'ͦ');
                    // Example: 'é' (233) fails because 128–255 are excluded, while any character
                    // above 255, or ASCII from space to '~', passes.
                    if (!((ch >= ' ' && (ch <= '~' || ch > 255)) || ch == '\r' || ch == '\n' || ch == '\t'))
                    {
                        return false;
                    }
                    num4++;
                }
                num3++;
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Logging is skipped unless a logger is set and its T() returns true. Strings are first turned
    /// into bytes with TextByteUtil.HP.
    /// </summary>
    private void Log(string config, string data)
    {
        if (this.logger != null && this.logger.T())
        {
            byte[] bytes = TextByteUtil.HP(data);
            this.logger.h(config, bytes, 0, bytes.Length);
        }
    }
    
    private void Log(string config, byte[] data, int offset, int length)
    {
        if (this.logger != null && this.logger.T())
        {
            this.logger.h(config, data, offset, length);
        }
    }
    
    /// <summary>
    /// Checks bytes from startIndex up to, but not including, the smaller of segmentCheckLength and
    /// 5000, so segmentCheckLength is an end index, not a count. Accepted bytes are 43 ('+') to 122
    /// ('z') plus space, CR, LF and tab. Example: startIndex 10 with segmentCheckLength 8000 scans
    /// indexes 10–4999, and a start at or past the bound returns true without checking anything.
    /// </summary>
    public static bool H(byte[] bytes, int startIndex, int segmentCheckLength)
    {
        int num2 = 5000;
        if (segmentCheckLength < 5000)
        {
            num2 = segmentCheckLength;
        }
        int num1 = startIndex;
        while (num1 < num2)
        {
            if (((bytes[num1] < 43) & (bytes[num1] != 32) & (bytes[num1] != 13) & (bytes[num1] != 10) & (bytes[num1] != 9)) || (bytes[num1] > 122))
            {
                return false;
            }
            num1++;
        }
        return true;
    }

    private bool checkContentType = false;
    private bool compressed = false;
    private bool compressedInsideSignature = false;
    private bool outputFlag = true;
    private bool decompressedHeadersRead = false;
    private bool createOutput = false;
    private bool requireEncryption = false;
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    private byte[] mic = new byte[0];
    private string compressedHeaders = "";
    private string headers = "";
    private string encryptedHeaders = "";
    private string decryptionDetail = "";
    private string recipientCertificateFile = "";
    private string verifierDetail = "";
    private string verifierResult = "";
    private StreamWrapperBase output = null;
    private ObjectVector signerCertificates = null;
    private RaQ digest = null;
    private FdS verifier = null;
    private FdF decoder = null;
    private bool certFromFile = true;
    private bool verifierOption = true;
    private FdB logger = null;
    private int outputMode = 0;
    private Fdp owner = null;
    private int digestAlgorithm = 0;
    private bool decrypting = false;
    private bool decryptedHeadersRead = false;
    private bool signedHeadersRead = false;
    private bool optionFlag = true;
    private bool signed = false;
    private bool decryptorOption = true;
    private bool decryptorState = false;
    private string originalHeaders = "";
    private string decryptionInfo = "";
    private string outputName = "";
    private string recipientCertificate = "";
    private string verifierInfo = "";
    private string signedHeaders = "";
    private RSS certificate = null;
    private ObjectVector verificationCertificates = null;
    private RSS rolloverCertificate = null;
    private FgZ decryptor = null;
    private Fgu decompressor = null;
    /// <summary>
    /// True until the first chunk reaches xV, where the transfer encoding is decided once.
    /// </summary>
    private bool checkTransferEncoding = true;
    private bool verifierFlag = false;

    /// <summary>
    /// Same value as the exception code thrown for a missing encryption or signature.
    /// </summary>
    public const int R = 773;

    /// <summary>
    /// Log channel for the outer headers and the raw input; the other string constants name the
    /// channels used by the stage methods.
    /// </summary>
    public const string t = ".input";

    public const string jej = ".decrypt";

    public const string jek = ".decompress";

    public const string U = ".verify";

    public const string jel = ".debug";

    /// <summary>
    /// Same value as the top-bit mask used when testing bytes for ASCII.
    /// </summary>
    public const int jem = 128;

    /// <summary>
    /// Same value as the header buffering limit in ReadHeaders.
    /// </summary>
    public const int jen = 4096;

    public const int A = 0;

    public const int k = 1;

    public const int c = 2;

    public const int j = -1;

    public static byte[] jeo = new byte[] { 58 };
}
}
