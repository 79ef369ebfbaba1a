/*
 * Encrypts chosen XML elements into EncryptedData markup and decrypts them again. FnE drives the
 * work: K() runs FkZ, which streams the document, encrypts each element whose XPath matches a
 * recipient, and can set aside EncryptedKey markup with a target XPath. It then runs Fnk, a second
 * pass that writes that saved markup after the target elements. FkZ starts the cipher object in
 * its state.x for each element, feeds it the element's text and finishes it at the element's end.
 * Fku turns cipher output into Base64 pieces. O() parses the EncryptedData elements and hands them
 * to Fki.
 */
namespace kwo170n
{
    /// <summary>
    /// Encrypts XML.
    /// </summary>
    internal sealed class Fku : FkM
    {
        /// <summary>
        /// When set, each Base64 piece is written through parser.pY as it is produced; when null
        /// the pieces collect in data.S, which C() returns.
        /// </summary>
        private FkL parser;
        /// <summary>
        /// Cipher used when f() is false and the algorithm does not match ct; y and M cover the
        /// other two cases.
        /// </summary>
        private Fkk blockCipher;
        /// <summary>
        /// Holds Base64 output only while tracing is at FM() level 3; a() logs it and clears it.
        /// </summary>
        private GrowableByteBuffer traceContent;
        /// <summary>
        /// data.R holds binary output not yet Base64-encoded (IV first, then cipher bytes); data.S
        /// holds encoded text when there is no parser.
        /// </summary>
        private Fpu.f data;

        /// <summary>
        /// Starts one encryption: stores the algorithm, makes a fresh IV, clears earlier output,
        /// and builds one of three ciphers with the given key and that IV. It must be called before
        /// i(), g() or a(), which use the cipher built here.
        /// </summary>
        public void f(FkL xmlParser, FpS symmetricKey, string algorithm)
        {
            GrowableByteBuffer oEMEIVContent = new GrowableByteBuffer();
            int keySize;

            parser = xmlParser;
            // Stored before anything else because the key-size and RC2 checks below read the
            // algorithm back through F.i().
            F.m(algorithm);
            GenerateIv(algorithm, oEMEIVContent);

            // Both buffers are cleared so text left from the previous element's encryption does
            // not get into this one.
            data.S.D();
            traceContent.D();

            if (xmlParser != null)
            {
                Vh(xmlParser.y());
            }
            VF("Starting to encrypt data.");
            VF(wD("Algorithm: {0}.", algorithm));

            if (f())
            {
                y = new RuB(null, new object());
                // Key size starts at 128 bits and each later match overrides it: an algorithm
                // matching ca gives 192, one matching cx gives 256.
                keySize = 128;
                if (this.wj(F.i(), ca))
                {
                    keySize = 192;
                }
                if (this.wj(F.i(), cx))
                {
                    keySize = 256;
                }
                y.u(keySize);

                y.H(symmetricKey.u());
                y.K(oEMEIVContent.w());
                if (P())
                {
                    y.HY(true);
                    y.HO(128);
                    y.J(6);
                }
            }
            else 
            {
                bool isRC2 = FkS.wi(F.i(), ct);

                if (isRC2)
                {
                    M = new RuC(null, new object());
                    M.H(symmetricKey.u());
                    M.K(oEMEIVContent.w());
                }
                else
                {
                    blockCipher = new Fkk(null, new object());
                    blockCipher.H(symmetricKey.u());
                    blockCipher.K(oEMEIVContent.w());
                }
            }

            // The IV bytes go into data.R ahead of any cipher output, so they are encoded at the
            // front of the first Base64 piece.
            data.R.L(oEMEIVContent.w(), oEMEIVContent.O());
        }

        /// <summary>
        /// Encrypts one non-final piece of text; EncryptChunk keeps any bytes that do not yet fill
        /// a whole Base64 group.
        /// </summary>
        public void i(string fileContent)
        {
            EncryptChunk(TextByteUtil.HP(fileContent), false);
        }

        /// <summary>
        /// Stream form of the same three-way cipher choice; on the final call r() of the chosen
        /// cipher is written to encryptedText before the input stream is processed.
        /// </summary>
        public void g(StreamWrapperBase text, StreamWrapperBase encryptedText, bool isFinal)
        {
            if (f())
            {
                if (isFinal)
                {
                    encryptedText.jY(y.r());
                }
                y.Hi(text);
                y.HD(encryptedText);
                y.dQ();
            }
            else 
            {
                bool isRC2 = FkS.wi(F.i(), ct);

                if (isRC2)
                {
                    if (isFinal)
                    {
                        encryptedText.jY(M.r());
                    }
                    M.Hi(text);
                    M.HD(encryptedText);
                    M.dQ();
                }
                else
                {
                    if (isFinal)
                    {
                        encryptedText.jY(blockCipher.r());
                    }
                    blockCipher.Hi(text);
                    blockCipher.HD(encryptedText);
                    blockCipher.dQ();
                }
            }
        }

        /// <summary>
        /// Flushes the cipher with isFinal set, so every remaining byte is encoded, even if that
        /// ends in Base64 padding.
        /// </summary>
        public void a()
        {
            EncryptChunk(ComponentCore.gfr, true);
            VF("Encrypting finished.");
            VV(wD("Encrypt result: {0}", traceContent.i()));
            traceContent.D();
        }

        /// <summary>
        /// Passes the text collected in data.S through Rpi and puts the result back in data.S
        /// before returning it; only meaningful when no parser was given to f().
        /// </summary>
        public string C()
        {
            Rpi oKvpList = new Rpi(null, A);
            oKvpList.vp(1);
            oKvpList.X(data.S.w());
            oKvpList.g();
            oKvpList.J();
            data.S.SR(oKvpList.P());
            
            return data.S.i();
        }

        /// <summary>
        /// Encrypts a chunk and writes whole Base64 groups of the result; the final chunk writes all that is left.
        /// </summary>
        private void EncryptChunk(byte[] plainContent, bool isFinal)
        {
            byte[] encryptedBytes = null;
            int outputDataLength;
            GrowableByteBuffer cipherValueB64Content;
            FpS cipherValue;
            
            // Uses the same cipher choice as f(), so the cipher built there is the one asked for
            // output here.
            if (f())
            {
                encryptedBytes = y.y(plainContent, isFinal);
            }
            else
            {
                bool isRC2 = FkS.wi(F.i(), ct);

                if (isRC2)
                {
                    encryptedBytes = M.y(plainContent, isFinal);
                }
                else
                {
                    encryptedBytes = blockCipher.y(plainContent, isFinal);
                }
            }
            
            if (encryptedBytes.Length > 0)
            {
                data.R.O(encryptedBytes);
                // Only a multiple of 3 bytes is encoded on a non-final call, because 3 bytes map
                // to 4 Base64 characters with no padding, so pieces can be joined. Example: 10
                // bytes pending give 9 encoded now; the final call encodes whatever remains.
                outputDataLength = data.R.K() / 3 * 3;
                cipherValueB64Content = new GrowableByteBuffer();
                cipherValue = new FpS();
    
                if (isFinal)
                {
                    outputDataLength = data.R.K();
                }

                cipherValue.L(data.R.u(), outputDataLength);
                cipherValueB64Content.m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(cipherValue.u(), false)));

                // wR gets data.R and the count just encoded, keeping this buffer in step with what
                // has been written.
                wR(data.R, outputDataLength);
                TraceCipherValue(cipherValueB64Content.i());

                // Each piece is written as soon as it is encoded, so large content does not need
                // to be held whole.
                if (parser != null)
                {
                    parser.pY(0, cipherValueB64Content.i());
                }
                else
                {
                    data.S.S(cipherValueB64Content.i());
                }
            }
        }

        /// <summary>
        /// Keeps a copy of each piece only at trace level 3, for a() to log.
        /// </summary>
        private void TraceCipherValue(string cipherValueB64Content)
        {
            if ((y() != null) && (y().FM() == 3))
            {
                traceContent.S(cipherValueB64Content);
            }
        }

        /// <summary>
        /// Picks the IV length in bits, with each later test overriding the one before: f() gives
        /// 128, ct or cg gives 64, P() gives 96. Dividing by 8 gives 16, 8 or 12 bytes; no match
        /// gives 0.
        /// </summary>
        private void GenerateIv(string algorithm, GrowableByteBuffer emeivContent)
        {
            int oEMEIVLength = 0;
            if (f())
            {
                oEMEIVLength = 128;
            }

            if (FkS.wi(algorithm, ct) || FkS.wi(algorithm, cg))
            {
                oEMEIVLength = 64;
            }
            if (P())
            {
                oEMEIVLength = 96;
            }

            oEMEIVLength = oEMEIVLength / 8;

            emeivContent.D();
            Fnp.g(emeivContent, oEMEIVLength);
        }
    }

    /// <summary>
    /// Builds encrypted data.
    /// </summary>
    internal sealed class FkZ : FkX
    {
        /// <summary>
        /// Certificate used to RSA-encrypt the symmetric key; when null the caller's key must be
        /// set, or StartEncryptedData throws 612.
        /// </summary>
        private RSS recipientCert;
        private Fpv keys;
        /// <summary>
        /// One flag per recipient: 0 until that recipient's EncryptedData is written, then 1. Fs()
        /// throws for any still 0.
        /// </summary>
        private Fpv recipientStates;
        /// <summary>
        /// Index of the recipient being encrypted, or -1 when none is active or no recipient list
        /// was given.
        /// </summary>
        private int activeRecipientIndex;
        private bool isEncrypting;
        /// <summary>
        /// How the active element is encrypted: 0 covers the whole element, 1 keeps the element's
        /// own start and end tags readable.
        /// </summary>
        private int activeEncryptMethod;
        private GrowableByteBuffer mgfAlgorithm;
        private GrowableByteBuffer oaepParams;
        private FYE.d state;

        /// <summary>
        /// Sets up and runs one encryption pass. Z() parses the input and calls lh for each event,
        /// and this object's output goes out through pY. keys and keyXPaths are cleared here and
        /// filled in pairs while parsing, for Fnk to use afterwards.
        /// </summary>
        public void P(FkX callback, ObjectVector recipients, FpS symmetricKey, RSS recipientCert, Fpv keys, Fpv keyXPaths)
        {
            VF("Starting to generate EncryptedData content.");
            VF(wD("Output file path: {0}.", base.f()));

            this.V = callback;
            this.state.j = recipients;
            this.state.t = symmetricKey;
            this.recipientCert = recipientCert;
            this.state.M = keyXPaths;
            this.keys = keys;

            this.activeRecipientIndex = -1;
            this.isEncrypting = false;
            this.activeEncryptMethod = -1;

            int recipientsCount = this.state.j.v();

            this.recipientStates.C();
            keyXPaths.C();
            keys.C();
            this.recipientStates.u(recipientsCount);
            base.K.D();
            base.H.D();

            for (int i = 0; i < this.recipientStates.r(); i++)
            {
                this.recipientStates.T(i, 0);
            }

            GrowableByteBuffer generatedXPathsContent = new GrowableByteBuffer();

            // All recipients' XPath lists are joined with commas into one filter, e.g. "/a/b" and
            // "/c,/d" give "/a/b,/c,/d".
            for (int i = 0; i < this.state.j.v(); i++)
            {
                FnR recipient = (FnR)this.state.j.r(i);
                if (generatedXPathsContent.O() > 0)
                {
                    generatedXPathsContent.S(",");
                }
                generatedXPathsContent.S(recipient.X());
            }
            // With no recipients the filter is "/", and IsRecipientDone then treats the first
            // matching element as a whole unit.
            if (this.state.j.v() == 0)
            {
                generatedXPathsContent.S("/");
            }
            P(generatedXPathsContent.i());

            y(2);
            this.wC(0, 0);
            
            Z();

            this.wC(100, 0);
            VF("EncryptedData content generated.");

            TraceEncryptedData();
        }

        /// <summary>
        /// Logs the output collected by pY at trace level 3, then clears it.
        /// </summary>
        private void TraceEncryptedData()
        {
            VV("EncryptedData XML:");
            VV(base.H.i());
            base.H.D();
        }

        /// <summary>
        /// Returns the first recipient whose comma-separated XPath list has an entry that T
        /// compares equal (0) to the given one, or -1. Example: recipients "/r/a,/r/b" and "/r/c"
        /// with xpath "/r/c" return 1.
        /// </summary>
        private int FindRecipientIndex(string xpath)
        {
            int index = 0;
            while (index < this.state.j.v())
            {
                FnR currentRecipient = (FnR)this.state.j.r(index);
                Fpv currentElemXPaths = new Fpv();
                this.L(currentRecipient.X(), ",", currentElemXPaths);
                
                int xpathCounter = 0;
                while (xpathCounter < currentElemXPaths.r())
                {
                    if (this.T(currentElemXPaths.w(xpathCounter), xpath) == 0)
                    {
                        return index;
                    }
                    xpathCounter++;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Called for every parse event, treating type 1 as an element start and type 2 as its end.
        /// On a matching start it opens EncryptedData, sends the text of events inside to the
        /// cipher instead of the output, and at the matching end writes the cipher value and
        /// closing markup. Events that are not encrypted are passed on to base.lh unchanged.
        /// </summary>
        protected internal override void lh(int eventType, string name, string localName, string nameSpaceUri, string prefix)
        {
            this.wM(TextByteUtil.HW(name).Length, 0);
            
            FkE currentElem = (FkE)this.Q();
            int recipientIndex = -1;
            int encryptMethod = 0;
            string currentXPath = null;
            // Only elements reported as matching the filter are checked against the recipient
            // lists.
            bool isMatchingElement = currentElem != null && currentElem.a();
            
            if (isMatchingElement)
            {
                currentXPath = N();
                recipientIndex = FindRecipientIndex(currentXPath);
            }
            if (recipientIndex != -1)
            {
                FnR recipient = (FnR)this.state.j.r(recipientIndex);
                encryptMethod = recipient.u();
            }

            bool startElementWritten = false;
            if (eventType == 1)
            {
                if (isMatchingElement)
                {
                    // A matching start while already encrypting means a nested match or a further
                    // XPath of the same recipient; it joins the current EncryptedData unless its
                    // recipient differs, which throws 610.
                    if (this.isEncrypting == false)
                    {
                        this.isEncrypting = true;
                        this.activeRecipientIndex = recipientIndex;
                        this.activeEncryptMethod = encryptMethod;

                        // In content-only mode the element's start tag is written before
                        // EncryptedData opens, so it stays outside the encrypted markup.
                        if (this.activeEncryptMethod == 1)
                        {
                            base.lh(eventType, name, localName, nameSpaceUri, prefix);
                            startElementWritten = true;
                        }
                        VF(wD("Current XML element matches encrypted data, XML element: {0}.", currentXPath));
                        StartEncryptedData();
                    }
                    else
                    {
                        if (this.activeRecipientIndex != recipientIndex)
                        {
                            throw new CodedException(610, "Invalid encrypted data.");
                        }
                    }
                }
            }

            // Encrypt Data
            bool isToBeEncrypted = false;
            if (isEncrypting == true)
            {
                // In whole-element mode every event, including the matching element's own start
                // and end, goes to the cipher.
                if (activeEncryptMethod == 0)
                {
                    isToBeEncrypted = true;
                }
                else if (activeEncryptMethod == 1)
                {
                    // Only the content is encrypted; the matching element's own tags stay readable.
                    isToBeEncrypted = !isMatchingElement || (eventType != 1 && eventType != 2);
                }
                
                if (isToBeEncrypted == true)
                {
                    this.EncryptContent(name);
                }
            }

            // Calculates encrypted data and builds output XML content
            if (eventType == 2)
            {
                if (isMatchingElement)
                {
                    // Each matching end adds its XPath to base.K, the list of XPaths finished for
                    // the current EncryptedData.
                    if (base.K.O() > 0)
                    {
                        base.K.S(",");
                    }
                    base.K.S(currentXPath);

                    // A recipient with several XPaths stays open until all have ended. Example:
                    // for "/r/a,/r/b", after </a> K is "/r/a" and nothing is written; after </b>
                    // both are done and one EncryptedData covering everything between them is
                    // closed.
                    if (this.IsRecipientDone())
                    {
                        base.K.D();

                        if (this.activeRecipientIndex != -1)
                        {
                            this.recipientStates.T(this.activeRecipientIndex, 1);
                        }

                        this.WriteEncryptedData();
                        VF(wD("XML element \"{0}\" encrypted data generated.", currentXPath));
    
                        this.activeRecipientIndex = -1;
                        this.isEncrypting = false;
                    }
                }
            }

            // Write to output stream
            if (!(isToBeEncrypted || startElementWritten))
            {
                base.lh(eventType, name, localName, nameSpaceUri, prefix);
            }
        }

        /// <summary>
        /// Key length by algorithm: cg or cJ gives 128 bits (16 bytes), ct gives 64 (8), ca gives
        /// 192 (24), anything else 256 (32).
        /// </summary>
        private void GenerateSymmetricKey(string algorithm, FpS emeivContent)
        {
            int oEMEIVLength = 0;
            if (FkS.wi(algorithm, cg)
            || FkS.wi(algorithm, cJ))
            {
                oEMEIVLength = 128;
            }
            else if (FkS.wi(algorithm, ct))
            {
                oEMEIVLength = 64;
            }
            else if (FkS.wi(algorithm, ca))
            {
                oEMEIVLength = 192;
            }
            else
            {
                oEMEIVLength = 256;
            }

            oEMEIVLength = oEMEIVLength / 8;

            GrowableByteBuffer randomContent = new GrowableByteBuffer();
            emeivContent.X();
            Fnp.g(randomContent, oEMEIVLength);
            emeivContent.L(randomContent.w(), randomContent.O());
        }

        /// <summary>
        /// Builds and writes the opening EncryptedData markup for the active element, choosing or
        /// generating the symmetric key and RSA-encrypting it when a recipient certificate is set.
        /// It then starts state.x with this object, the key and the algorithm. EncryptContent and
        /// WriteEncryptedData rely on that start.
        /// </summary>
        private void StartEncryptedData()
        {
            FnR currentRecipient = null;

            // The key XPath is read and then cleared before each EncryptedData is built, so a key
            // place from an earlier element is not used again.
            string keyXPath = V.Vk();
            V.Vq("");

            if (this.activeRecipientIndex != -1)
            {
                currentRecipient = (FnR)this.state.j.r(this.activeRecipientIndex);
            }

            // Get cipher algorithm.
            string algorithm = V.VI();

            GrowableByteBuffer encryptedKeyElement = new GrowableByteBuffer();

            // R is the reused EncryptedData template; Fe() is called before any of its parts are
            // filled for this element.
            R.Fe();

            if (this.activeRecipientIndex == -1)
            {
                R.l.m("");
            }
            else
            {
                R.l.m(currentRecipient.S());
                R.o.m(currentRecipient.v());
            }

            // Gets symmetric key
            FpS symmetricKey = null;
            FpS generatedKey = new FpS();
            // A symmetric key given by the caller is used as is; a new one is made for each
            // element only when it is empty and a certificate is present.
            if (this.state.t.K() > 0)
            {
                symmetricKey = this.state.t;
            }
            else
            {
                if (this.recipientCert != null)
                {
                    VF("SymmetricKey is empty, generating SymmetricKey using random bytes.");
                    GenerateSymmetricKey(algorithm, generatedKey);
                    symmetricKey = generatedKey;
                }
            }

            if (this.recipientCert != null)
            {
                VF("Starting to encrypt SymmetricKey using RecipientCert.");
                VF(wD("Algorithm: RSA. Using OAEP: {0}", (V.VR() ? "True" : "False")));
                
                GrowableByteBuffer cipherValueB64Content = new GrowableByteBuffer();
                // Encrypt the secret key with the public key
                RZC rsaEncryption = new RZC(null, new object());
                rsaEncryption.B(this.recipientCert);
                rsaEncryption.Q(V.VR());
                rsaEncryption.i(symmetricKey.u());
                
                // The MGF hash and the hash c default to "SHA1" when unset; OAEP parameters are
                // passed only when given.
                if (this.mgfAlgorithm.O() > 0)
                {
                    rsaEncryption.r(this.mgfAlgorithm.i());
                }
                else
                {
                    rsaEncryption.r("SHA1");
                }

                if (c.O() > 0)
                {
                    rsaEncryption.w(Vb(c.i()));
                }
                else
                {
                    rsaEncryption.w(Vb("SHA1"));
                }

                if (this.oaepParams.O() > 0)
                {
                    rsaEncryption.m(this.oaepParams.i());
                }

                rsaEncryption.vb();
                FpS cipherValue = new FpS();
                cipherValue.vv(rsaEncryption.Q());
                cipherValueB64Content.m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(cipherValue.u(), false)));

                VF("SymmetricKey encrypted.");
                VV(wD("Cipher value: {0}", cipherValueB64Content.i()));

                FkQ encryptedKeyInfoElem = new FkQ();
                encryptedKeyInfoElem.G = true;

                if (yx(V.VY()) > 0)
                {
                    encryptedKeyInfoElem.n.B.m(V.VY());
                }
                if (this.activeRecipientIndex != -1 && yx(currentRecipient.S()) > 0)
                {
                    encryptedKeyInfoElem.R.C(currentRecipient.S());
                }
                encryptedKeyInfoElem.Y.m(V.VR() ? cb : ce);

                if (c.O() > 0)
                {
                    GrowableByteBuffer tmpContent = new GrowableByteBuffer();
                    this.T(c.i(), tmpContent);
                    encryptedKeyInfoElem.p.m(tmpContent.i());
                }

                if (this.mgfAlgorithm.O() > 0)
                {
                    GrowableByteBuffer tmpContent = new GrowableByteBuffer();
                    FkS.v(this.mgfAlgorithm.i(), tmpContent);
                    encryptedKeyInfoElem.x.m(tmpContent.i());
                }

                if (this.oaepParams.O() > 0)
                {
                    GrowableByteBuffer oaepParamsContent = new GrowableByteBuffer();
                    Fnp.T(this.oaepParams.i(), oaepParamsContent);
                    encryptedKeyInfoElem.b.D();
                    encryptedKeyInfoElem.b.ul(oaepParamsContent.w(), oaepParamsContent.O());
                }

                encryptedKeyInfoElem.e.m(cipherValueB64Content.i());

                // XML element <EncryptedKey>.
                encryptedKeyInfoElem.L(encryptedKeyElement);
                VF("EncryptedKey element generated.");
                VV(wD("EncryptedKey element: {0}", encryptedKeyElement.i()));

                // With no key XPath the EncryptedKey goes inside this EncryptedData's key info;
                // otherwise the markup and its XPath are added at the same index to keys and
                // keyXPaths, and Fnk writes it at that XPath later.
                if (yx(keyXPath) == 0)
                {
                    R.n.A.m(encryptedKeyElement.i());
                }
                else
                {
                    // Stores xpath positions and contents.
                    this.keys.C(encryptedKeyElement.i());
                    this.state.M.C(keyXPath);
                }

            }
            else
            {
                // Without a certificate only the caller's key can be used, and only a key name, if
                // any, is written into the key info.
                if (this.state.t.K() == 0)
                {
                    throw new CodedException(612, "SymmetricKey or RecipientCert must be set.");
                }
                symmetricKey = this.state.t;
                if (yx(V.VY()) > 0)
                {
                    R.n.B.m(V.VY());
                }
            }

            this.g(algorithm, R.Y);

            K(this.activeEncryptMethod, R.d);

            R.G = false;

            GrowableByteBuffer encryptedDataStart = new GrowableByteBuffer();
            // The opening markup is written before state.x is started, so any output that state.x
            // writes through this object's pY comes after it.
            R.P(encryptedDataStart);
            this.pY(0, encryptedDataStart.i());

            this.state.x.f(this, symmetricKey, algorithm);
        }

        /// <summary>
        /// Sends one event's text to the cipher started in StartEncryptedData.
        /// </summary>
        private void EncryptContent(string fileContent)
        {
            this.state.x.i(fileContent);
        }

        /// <summary>
        /// Finishes the cipher first so its last piece is written before R.u writes the closing
        /// EncryptedData markup.
        /// </summary>
        private void WriteEncryptedData()
        {
            GrowableByteBuffer tmpContent = new GrowableByteBuffer();

            this.state.x.a();

            R.u(tmpContent);
            this.pY(0, tmpContent.i());
        }

        /// <summary>
        /// Done when base.K contains "/" by Sc, or no recipient is active. Otherwise the finished
        /// XPaths must match the recipient's list in count and each listed XPath must appear.
        /// Example: finished "/a,/a" against "/a,/b" have equal counts but "/b" is unflagged, so
        /// not done.
        /// </summary>
        private bool IsRecipientDone()
        {
            bool isDone;

            if (base.K.Sc("/") || (this.activeRecipientIndex == -1))
            {
                isDone = true;
            }
            else
            {
                Fpv doneXPaths = new Fpv();
                Fpv recipientXPaths = new Fpv();
                Fpv encryptedFlags = new Fpv();
                FnR recipient = (FnR)this.state.j.r(this.activeRecipientIndex);

                this.L(base.K.i(), ",", doneXPaths);
                this.L(recipient.X(), ",", recipientXPaths);
                if (recipientXPaths.r() != doneXPaths.r())
                {
                    isDone = false;
                }
                else
                {
                    encryptedFlags.u(recipientXPaths.r());
                    for (int i = 0; i < encryptedFlags.r(); i++)
                    {
                        encryptedFlags.T(i, 0);
                    }
                    for (int i = 0; i < doneXPaths.r(); i++)
                    {
                        int recipientXPathIndex = recipientXPaths.D(doneXPaths.w(i));
                        if (recipientXPathIndex != -1)
                        {
                            encryptedFlags.T(recipientXPathIndex, 1);
                        }
                    }
                    isDone = true;
                    for (int i = 0; i < encryptedFlags.r(); i++)
                    {
                        if (encryptedFlags.K(i) == 0)
                        {
                            isDone = false;
                            break;
                        }
                    }
                }
            }
            return isDone;
        }

        /// <summary>
        /// Runs after parsing; any recipient whose flag is still 0 had no matching element, and 610
        /// is thrown before base.Fs() completes the output.
        /// </summary>
        protected internal override void Fs()
        {
            // Show error for missing elements
            for (int i = 0; i < this.recipientStates.r(); i++)
            {
                if (this.recipientStates.K(i) == 0)
                {
                    FnR recipient = (FnR)this.state.j.r(i);
                    throw new CodedException(610, wD("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", recipient.X()));
                }
            }

            base.Fs();
        }

        /// <summary>
        /// Every write goes through here, so trace level 3 collects the whole output in base.H
        /// before it is passed on.
        /// </summary>
        protected internal override void pY(int byteIndex, string byteOrStringValue)
        {
            if ((y() != null) && (y().FM() == 3))
            {
                base.H.S(byteOrStringValue);
            }

            base.pY(byteIndex, byteOrStringValue);
        }

        /// <summary>
        /// Hash for the RSA key encryption, kept in c; StartEncryptedData uses "SHA1" when it is
        /// empty.
        /// </summary>
        public void a(string hashAlgorithm)
        {
            c.m(hashAlgorithm);
        }

        public string f()
        {
            return c.i();
        }

        public string S()
        {
            return this.mgfAlgorithm.i();
        }

        /// <summary>
        /// MGF hash name; empty means "SHA1" in StartEncryptedData.
        /// </summary>
        public void L(string mgfAlgorithm)
        {
            this.mgfAlgorithm.m(mgfAlgorithm);
        }

        public string i()
        {
            return this.oaepParams.i();
        }

        /// <summary>
        /// Text passed to rsaEncryption.m and, after Fnp.T, written into the EncryptedKey; ignored
        /// when empty.
        /// </summary>
        public void J(string oaepParams)
        {
            this.oaepParams.m(oaepParams);
        }
    }

    /// <summary>
    /// Inserts keys.
    /// </summary>
    internal sealed class Fnk : FkL
    {
        /// <summary>
        /// Key markup strings, index-paired with the XPaths in state.v as FkZ stored them.
        /// </summary>
        private Fpv encryptedKeys;
        private njw.t state;

        /// <summary>
        /// Second pass over the encrypted output: filters on the key XPaths, parses with Z(), and
        /// after each matching element's end writes the key markup stored at that XPath's index.
        /// </summary>
        public void y(FkX callback, Fpv keys, Fpv keysOriginalXPaths)
        {
            // Prepares keys
            this.state.dgv = callback;
            encryptedKeys = keys;
            this.state.v = keysOriginalXPaths;

            GrowableByteBuffer xpathList = new GrowableByteBuffer();

            // The key XPaths are joined with commas into one filter, e.g. "/r/a" and "/r/b" give
            // "/r/a,/r/b".
            for (int i = 0; i < this.state.v.r(); i++)
            {
                if (xpathList.O() > 0)
                {
                    xpathList.S(",");
                }
                xpathList.S(this.state.v.w(i));
            }

            P(xpathList.i());

            y(2);

            // Removes content before
            this.state.P.D();

            VF(wD("Starting to insert EncryptedKeys. XPaths: {0}.", xpathList.i()));

            this.wC(0, 0);
            
            Z();

            this.wC(100, 0);
            VF("EncryptedData generated.");

            TraceResult();
        }

        /// <summary>
        /// Logs the output collected at trace level 3, then clears it.
        /// </summary>
        private void TraceResult()
        {
            VV("Encrypted XML with encrypted keys:");
            VV(state.P.i());
            state.P.D();
        }

        protected internal override void lh(int eventType, string name, string localName, string nameSpaceUri, string prefix)
        {
            this.wM(TextByteUtil.HW(name).Length, 0);
            // The event is written first, so inserted keys follow the element's end markup.
            base.lh(eventType, name, localName, nameSpaceUri, prefix);

            // When "/" is among the key XPaths only the key stored for "/" is inserted, at an end
            // event where base.v() is 1; other entries are not used in this mode.
            if (this.state.v.D("/") != -1)
            {
                if ((eventType == 2) && (base.v() == 1))
                {
                    string insertedKeys = encryptedKeys.w(this.state.v.D("/"));
                    VF(wD("Inserting EncryptedKey at XPath \"/\", content: {0}.", insertedKeys));
                    this.pY(0, insertedKeys);
                }
            }
            else if (eventType == 2)
            {
                object element = this.Q();
                if ((element as FkE).a())
                {
                    // The element's XPath from N() is looked up in state.v to find the matching
                    // key string.
                    string insertedKeys = encryptedKeys.w(this.state.v.D(N()));

                    VF(v("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", N(), insertedKeys));
                    this.pY(0, insertedKeys);
                }
            }
        }

        /// <summary>
        /// Finishing this pass also calls Fs() on the callback, which completes the callback's
        /// output.
        /// </summary>
        protected internal override void Fs()
        {
            base.Fs();

            // Ends
            state.dgv.Fs();
        }

        /// <summary>
        /// All output is sent to the callback's pY, not to base.pY; at trace level 3 a copy also
        /// goes to state.P.
        /// </summary>
        protected internal override void pY(int byteIndex, string byteOrStringValue)
        {
            if ((y() != null) && (y().FM() == 3))
            {
                state.P.S(byteOrStringValue);
            }

            state.dgv.pY(byteIndex, byteOrStringValue);
        }
    }

    /// <summary>
    /// Encrypts and decrypts XML.
    /// </summary>
    internal sealed class FnE : FkX, Fnn, FkO
    {
        private GrowableByteBuffer encryptedKeyXPath;
        private Fpv keyXPaths;
        private Fpv keys;
        private GrowableByteBuffer algorithm;
        private RSS keyCert;
        private ObjectVector encryptedDataInfos;
        private EHE.ads options;

        /// <summary>
        /// Allocates every buffer and list, keeps the listener as i when it implements Fnn, and
        /// calls Fx() to set defaults; a CodedException from Fx() is caught here so construction
        /// completes.
        /// </summary>
        public FnE(object listener, object owner) : base(listener, owner)
        {
            this.options.h = new Fpv();
            t = new Fpv();
            f = new FpS();
            this.options.b = new GrowableByteBuffer();
            encryptedKeyXPath = new GrowableByteBuffer();
            this.keyXPaths = new Fpv();
            keys = new Fpv();
            this.options.F = new GrowableByteBuffer();
            this.algorithm = new GrowableByteBuffer();
            this.Y = new GrowableByteBuffer();
            this.d = new GrowableByteBuffer();
            base.O = new GrowableByteBuffer();
            this.options.N = new ObjectVector();
            this.ivb = new ObjectVector();
            this.encryptedDataInfos = new ObjectVector();
            this.ivc = new ObjectVector();

            this.i = null;
            if (listener is Fnn)
            {
                this.i = (Fnn)listener;
            }

            try
            {
                this.options.m = false;
                base.x = false;
                this.Fx();
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// This and the three overrides below forward messages and progress to the listener only
        /// when it implements Fnn; otherwise they are dropped.
        /// </summary>
        public override void YI(int type, string message)
        {
            if (this.i != null)
            {
                this.i.YI(type, message);
            }
        }

        public override void RF(string filePath, int type, string message)
        {
            if (this.i != null)
            {
                this.i.RF(filePath, type, message);
            }
        }

        public override void VW(string message)
        {
            if (this.i != null)
            {
                this.i.VW(message);
            }
        }

        public override void xd(long timeMillis, int currentSize, int totalSize, bool [] initStatus)
        {
            if (this.i != null)
            {
                this.i.xd(timeMillis, currentSize, totalSize, initStatus);
            }
        }

        /// <summary>
        /// The recipient certificate is stored in base.B, which EncryptData passes to FkZ.
        /// </summary>
        public RSS m()
        {
            return base.B as RSS;
        }

        public void r(RSS recipientCert)
        {
            base.B = recipientCert;
        }

        public RSS g()
        {
            return this.keyCert;
        }

        /// <summary>
        /// Certificate kept for decryption; DecryptData passes it to Fki.
        /// </summary>
        public void D(RSS keyCert)
        {
            this.keyCert = keyCert;
        }

        public ObjectVector T()
        {
            return this.options.N;
        }

        public byte[] C()
        {
            return f.u();
        }

        public ObjectVector S()
        {
            return this.ivb;
        }

        /// <summary>
        /// Key given to FkZ; when empty, FkZ makes a key for each element if a recipient
        /// certificate is set.
        /// </summary>
        public void B(byte[] symmetricKey)
        {
            f.vv(symmetricKey);
        }

        public override string VI()
        {
            return this.algorithm.i();
        }

        public override void Vp(string sbAlgorithm)
        {
            this.algorithm.m(sbAlgorithm);
        }

        public override void Vn(bool bIsUseOAEP)
        {
            this.options.m = bIsUseOAEP;
        }

        public override bool VR()
        {
            return this.options.m;
        }

        public override void Vo(string keyName)
        {
            this.options.b.m(keyName);
        }

        public override string VY()
        {
            return this.options.b.i();
        }

        /// <summary>
        /// StartEncryptedData reads this through Vk() and then empties it through Vq(""), so each
        /// value applies to one EncryptedData.
        /// </summary>
        public override void Vq(string bEncryptedKeyXPath)
        {
            encryptedKeyXPath.m(bEncryptedKeyXPath);
        }

        public override string Vk()
        {
            return encryptedKeyXPath.i();
        }

        public void y(string recipientMDAlgorithm)
        {
            this.Y.m(recipientMDAlgorithm);
        }

        public string X()
        {
            return this.Y.i();
        }

        public string N()
        {
            return this.d.i();
        }

        public void m(string mgfAlgorithm)
        {
            this.d.m(mgfAlgorithm);
        }

        public string w()
        {
            return base.O.i();
        }

        public void C(string oAEPParamsSaltB64)
        {
            base.O.m(oAEPParamsSaltB64);
        }

        /// <summary>
        /// Encrypts in two passes that must run in this order: EncryptData fills keys and
        /// keyXPaths, and InsertKeys writes them. The finally block always hands options.F to ze
        /// and clears it, even when a pass throws.
        /// </summary>
        public void K()
        {
            VM("Starting to encrypt XML.");
            
            this.L();

            try
            {
                zx(this.options.F);
                this.C(0, 100, 0, 0);
                EncryptData();
                InsertKeys();
                this.C(0, 100, 100, 0);
            }
            finally
            {
                VM("Finished encrypting XML.");
                ze(this.options.F.i());
                // Clears data
                this.options.F.D();
            }
        }

        /// <summary>
        /// Decrypts: optionally reads the input into text first, parses the EncryptedData elements,
        /// then runs Fki over them. The stored text is cleared in finally whether or not decryption
        /// succeeds.
        /// </summary>
        public void O()
        {
            VM("Starting to decrypt XML.");

            this.L();

            try
            {
                if ((((Fkv)this).G != null) || this.A)
                {
                    GrowableByteBuffer xmlData = new GrowableByteBuffer();
                    zx(xmlData);
                    f(xmlData.i());
                }
                
                this.C(0, 100, 0, 0);
                
                ParseEncryptedElements();

                this.DecryptData();

                this.C(0, 100, 100, 0);
            }
            finally
            {
                VM("Finished decrypting XML.");
                ze(((Fkv)this).u());
                // Clears data
                f("");
            }
        }

        /// <summary>
        /// Resets to defaults: recreates any null member, then sets the algorithm to cg, both hash
        /// names to "SHA1", no key certificate, and clears key, key name, key XPath, OAEP text and
        /// the paired key lists. y(2) is called as in the other passes.
        /// </summary>
        public override void Fx()
        {
            base.Fx();

            if (t == null)
            {
                t = new Fpv();
            }

            if (this.options.h == null)
            {
                this.options.h = new Fpv();
            }

            if (this.options.N == null)
            {
                this.options.N = new ObjectVector();
            }

            if (this.ivb == null)
            {
                this.ivb = new ObjectVector();
            }

            if (this.encryptedDataInfos == null)
            {
                this.encryptedDataInfos = new ObjectVector();
            }

            if (this.ivc == null)
            {
                this.ivc = new ObjectVector();
            }

            if (f == null)
            {
                f = new FpS();
            }

            if (this.options.b == null)
            {
                this.options.b = new GrowableByteBuffer();
            }

            if (this.keyXPaths == null)
            {
                this.keyXPaths = new Fpv();
            }

            if (this.keys == null)
            {
                this.keys = new Fpv();
            }

            if (this.encryptedKeyXPath == null)
            {
                this.encryptedKeyXPath = new GrowableByteBuffer();
            }

            if (this.options.F == null)
            {
                this.options.F = new GrowableByteBuffer();
            }

            if (this.algorithm == null)
            {
                this.algorithm = new GrowableByteBuffer();
            }

            if (this.Y == null)
            {
                this.Y = new GrowableByteBuffer();
            }

            if (this.d == null)
            {
                this.d = new GrowableByteBuffer();
            }

            if (base.O == null)
            {
                base.O = new GrowableByteBuffer();
            }

            this.keyCert = null;

            this.algorithm.m(cg);
            t.C();
            this.options.h.C();
            this.keyXPaths.C();
            this.keys.C();
            this.Y.m("SHA1");
            this.d.m("SHA1");
            base.O.D();

            RXH.a<System.Collections.ArrayList>(this.options.N, 0x153, ComponentCore.c);
            RXH.a<System.Collections.ArrayList>(this.ivb, 0x3b9, 0x3c5);
            RXH.a<System.Collections.ArrayList>(this.encryptedDataInfos, 0x1f5, 0x189);
            RXH.a<System.Collections.ArrayList>(this.ivc, 0x49, 0x35);

            f.X();
            this.options.b.D();
            encryptedKeyXPath.D();
            this.options.F.D();

            y(2);
        }

        /// <summary>
        /// FkB fills options.h and t from the input; each entry is parsed into an FkQ, with false
        /// for options.h entries going to encryptedDataInfos and true for t entries going to ivc.
        /// </summary>
        private void ParseEncryptedElements()
        {
            FkB xmlParser = new FkB();

            Vz(5);
            zA(20);

            xmlParser.Vh(this.y());
            xmlParser.tL(this);
            xmlParser.P(this.options.h, t);

            // At least one EncryptedData is required; otherwise 609 is thrown before any FkQ is
            // built.
            if (this.options.h.r() == 0)
            {
                throw new CodedException(609, "Required element \"<EncryptedData>\" is missing.");
            }

            RXH.a<System.Collections.ArrayList>(this.encryptedDataInfos, 0x38, 0x44);
            RXH.a<System.Collections.ArrayList>(this.ivc, 0x1d1, 0x1ad);

            Vz(25);
            zA(40);

            for (int i = 0; i < this.options.h.r(); i++)
            {
                FkQ keyInfo = new FkQ();
                ListAddProxy.R<object, System.Collections.ArrayList>(this.encryptedDataInfos, keyInfo, 0x1d0, 0x1b3);

                FkQ lastKeyInfo = (FkQ)this.encryptedDataInfos.r(this.encryptedDataInfos.v() - 1);

                // Calculate the percent for the current key info.
                int startPercent = 15 * i / this.options.h.r();
                int endPercent = 15 * (i + 1) / this.options.h.r();

                this.wC(startPercent, 0);
                lastKeyInfo.i(this.options.h.w(i), false);
                this.wC(endPercent, 0);
            }

            Vz(45);
            zA(55);

            for (int i = 0; i < t.r(); i++)
            {
                FkQ keyInfo = new FkQ();
                ListAddProxy.R<object, System.Collections.ArrayList>(this.ivc, keyInfo, 0x238, 0x25b);

                FkQ lastKeyInfo = (FkQ)this.ivc.r(this.ivc.v() - 1);

                // Calculate the percent for the current key info.
                int startPercent = 10 * i / t.r();
                int endPercent = 10 * (i + 1) / t.r();

                this.wC(startPercent, 0);
                lastKeyInfo.i(t.w(i), true);
                this.wC(endPercent, 0);
            }
        }

        /// <summary>
        /// Hands FkZ the MGF hash, RSA hash and OAEP text first, then starts it with the
        /// recipients, key, certificate and the shared key lists it fills.
        /// </summary>
        private void EncryptData()
        {
            FkZ encryptData = new FkZ();

            VI(5);
            VR(70);

            encryptData.Vh(this.y());
            encryptData.tL(this);
            ((Fkv)encryptData).r(this.options.F.i());
            encryptData.L(this.d.i());
            encryptData.a(this.Y.i());
            encryptData.J(base.O.i());
            encryptData.P(this, this.ivb, f, base.B, this.keys, this.keyXPaths);
        }

        /// <summary>
        /// Uses the same keys and keyXPaths that EncryptData filled, with this object as callback,
        /// so the final output is written through it.
        /// </summary>
        private void InsertKeys()
        {
            Fnk keysInserter = new Fnk();

            VI(75);
            VR(95);
            Vk(true);

            keysInserter.Vh(this.y());
            keysInserter.i(this.options.F.i());
            keysInserter.y(this, this.keys, this.keyXPaths);
        }

        /// <summary>
        /// Passes the parsed EncryptedData and key info lists, the symmetric key and the key
        /// certificate to Fki, which does the decryption.
        /// </summary>
        private void DecryptData()
        {
            Fki decryptor = new Fki();

            Vz(60);
            zA(95);
            Vk(true);

            decryptor.Vh(this.y());
            decryptor.tL(this);
            decryptor.Q(this, this.encryptedDataInfos, this.ivc, f, this.keyCert);
        }

        /// <summary>
        /// Handles named settings: pvp.a() chooses a read, which returns the current value, or a
        /// write, which stores pvp's value and returns "". Paired names such as "RSAHashAlgorithm"
        /// and "OAEPRSAHashAlgorithm" reach the same field; unknown names go to base.dx.
        /// </summary>
        protected internal override string dx(RTZ pvp)
        {
            string pVal;
            if (pvp.y("KeyName"))
            {
                if (pvp.a())
                {
                    pVal = VY();
                }
                else
                {
                    // Important: This does not validates key format.
                    Vo(pvp.C());
                    pVal = "";
                }
            }
            else if (pvp.y("UseOAEP"))
            {
                if (pvp.a())
                {
                    pVal = ConcatProxy.K<object, object>("", VR(), '\u0179', '\u0106');
                }
                else
                {
                    Vn(pvp.B());
                    pVal = "";
                }
            }
            else if (pvp.y("EncryptedKeyXPath"))
            {
                if (pvp.a())
                {
                    pVal = encryptedKeyXPath.i();
                }
                else
                {
                    encryptedKeyXPath.m(pvp.C());
                    pVal = "";
                }
            }
            else if (pvp.y("RSAHashAlgorithm") || pvp.y("OAEPRSAHashAlgorithm"))
            {
                if (pvp.a())
                {
                    pVal = TwoPartConcatProxy.B<string, string>("", X(), '\u03CE', 990);
                }
                else
                {
                    y(pvp.m());
                    pVal = "";
                }
            }
            else if (pvp.y("MGF1HashAlgorithm") || pvp.y("OAEPMGF1HashAlgorithm"))
            {
                if (pvp.a())
                {
                    pVal = TwoPartConcatProxy.B<string, string>("", N(), '\u00A4', 180);
                }
                else
                {
                    m(pvp.m());
                    pVal = "";
                }
            }
            else if (pvp.y("OAEPParams"))
            {
                if (pvp.a())
                {
                    pVal = TwoPartConcatProxy.B<string, string>("", w(), '\u0280', 656);
                }
                else
                {
                    this.C(pvp.m());
                    pVal = "";
                }
            }
            else
            {
                pVal = base.dx(pvp);
            }

            return pVal;
        }
    }
}
