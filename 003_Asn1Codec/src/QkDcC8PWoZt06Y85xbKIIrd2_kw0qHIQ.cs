/*
 * Encrypts and decrypts XML and computes XML signature values. XmlEncryptor keeps its settings in
 * buffers that Reset refills with defaults, and ParseTransformElement reads or writes them by
 * setting name. Encryption runs two passes in a fixed order: EncryptedDataWriter receives the
 * input text, the key lists and the XPath lists, and then EncryptedKeyInserter streams the
 * document again and writes each key's text at its matching element, sending all raw output back
 * through the encryptor. Decryption first builds EncryptedItem objects for every EncryptedData and
 * EncryptedKey found, then hands both lists to DecryptionProcessor. SignatureValueCalculator
 * canonicalizes SignedInfo and signs it with RSA, DSA or HMAC.
 */
using System;
using System.Collections;
namespace Asn1Codec
{
    internal sealed class EncryptedKeyInserter : NamespaceXmlWriter
    {
        /// <summary>
        /// XPaths to insert at. The value xpaths.V gives is compared with -1 and used as a position
        /// in context.F, so the XPath list and the key list must line up entry by entry.
        /// </summary>
        private StringList xpaths = null;
        private PatternMatcher.Y context;
        /// <summary>
        /// Must run before any DispatchNode or WriteRawText call, because both read context.O,
        /// context.F and xpaths, which are only set here.
        /// </summary>
        public void Insert(KeyInfoHandler encryptor, StringList encryptedKeys, StringList xpathList)
        {
            context.O = encryptor;
            context.F = encryptedKeys;
            xpaths = xpathList;
            ByteBuffer2 joined = new ByteBuffer2();
            // Joins the XPaths with commas and no leading comma, e.g. ["/a", "/b"] gives "/a,/b".
            // The joined text feeds both AddNamespaces and the log line.
            for (int i = 0; i < xpaths.r(); i++)
                {
                if (joined.S() > 0)
                    {
                    joined.O(",");
                    }
                joined.O(xpaths.a(i));
                }

            AddNamespaces(joined.Q());
            SetNamespaceMode(2);
            // Empties the text captured by WriteRawText, so WriteResultLog shows only this run's
            // output.
            context.v.K();
            r(jH("Starting to insert EncryptedKeys. XPaths: {0}.", joined.Q()));
            // FlushPending runs between the jW calls with 0 and 100.
            jW(0, 0);
            FlushPending();
            jW(100, 0);
            r("EncryptedData generated.");
            WriteResultLog();
        }

        /// <summary>
        /// Logs the captured text and then empties it, so a later run does not repeat it.
        /// </summary>
        private void WriteResultLog()
        {
            ((XmlAlgorithmMapper)this).W("Encrypted XML with encrypted keys:");
            ((XmlAlgorithmMapper)this).W(context.v.Q());
            context.v.K();
        }

        protected internal override void DispatchNode(int nodeType, string name, string namespaceUri, string prefix, string value)
        {
            // Passes the UTF-8 byte length of the node name to jA before the base handles the
            // node. For example, "Data" gives 4 and "Schlüssel" gives 10.
            jA(PemEncodingHelper.EncodeUtf8Bytes(name).Length, 0);
            base.DispatchNode(nodeType, name, namespaceUri, prefix, value);
            // When "/" is among the XPaths, only that branch runs and no other XPath is matched
            // here. The key goes in at a node of type 2 while GetElementCount returns 1.
            if (xpaths.V("/") != -1)
                {
                if (nodeType == 2 && GetElementCount() == 1)
                    {
                    string content = context.F.a(xpaths.V("/"));
                    r(jH("Inserting EncryptedKey at XPath \"/\", content: {0}.", content));
                    WriteRawText(0, content);
                    }
                }
            else if (nodeType == 2)
                {
                // For any other XPath, the key is written only when the element on top is active.
                // Its position in the key list comes from looking up GetNamespaceText in xpaths.
                object element = PeekElement();
                if ((element as NameMatchSet).GetIsActive())
                    {
                    string content = context.F.a(xpaths.V(GetNamespaceText()));
                    r(P("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", GetNamespaceText(), content));
                    WriteRawText(0, content);
                    }
                }
        }

        /// <summary>
        /// The base finishes first, and then the encryptor receiving the output finishes.
        /// </summary>
        protected internal override void FinishDocument()
        {
            base.FinishDocument();
            context.O.FinishDocument();
        }

        /// <summary>
        /// Output goes into the log buffer only at log level 3. It always goes to the encryptor,
        /// whatever the log level.
        /// </summary>
        protected internal override void WriteRawText(int kind, string text)
        {
            if (((XmlAlgorithmMapper)this).a() != null && ((XmlAlgorithmMapper)this).a().GetLogLevel() == 3)
                {
                context.v.O(text);
                }
            context.O.WriteRawText(kind, text);
        }
    }

    internal sealed class XmlEncryptor : KeyInfoHandler, IExtendedWriter, IKeyedWriter
    {
        /// <summary>
        /// Holds the value set through SetEncoding and the "EncryptedKeyXPath" setting, and is
        /// returned by GetCipherValue.
        /// </summary>
        private ByteBuffer2 encryptedKeyXPath = new ByteBuffer2();
        private StringList encryptedKeys = null;
        /// <summary>
        /// Defaults to "SHA1" on Reset and is changed through the RSAHashAlgorithm settings.
        /// EncryptElements hands it to SetCipherValue.
        /// </summary>
        private ByteBuffer2 rsaHashAlgorithm = null;
        private ElGamalCipher.CipherBuffers buffers = new ElGamalCipher.CipherBuffers();
        /// <summary>
        /// Every buffer is created here before Reset runs, so Reset's null checks find them already
        /// present.
        /// </summary>
        public XmlEncryptor(Object owner, Object state)
            : base(owner, state)
        {
            Names = new StringList();
            buffers.KeyBuffer = new StringList();
            DataBuffer = new ExtensionChecks();
            OutputText = new ByteBuffer2();
            encryptedKeyXPath = new ByteBuffer2();
            Nodes = new StringList();
            encryptedKeys = new StringList();
            buffers.InputBuffer = new ByteBuffer2();
            Digest = new ByteBuffer2();
            rsaHashAlgorithm = new ByteBuffer2();
            Cipher = new ByteBuffer2();
            buffers.OutputBuffer = new ByteBuffer2();
            buffers.FirstCounter = new EntryList();
            Input = new EntryList();
            buffers.SecondCounter = new EntryList();
            buffers.ThirdCounter = new EntryList();
            buffers.Marker = null;
            // The forwarding methods below do nothing unless the owner implements IExtendedWriter,
            // so their calls are dropped without error.
            if (owner is IExtendedWriter)
                {
                buffers.Marker = owner as IExtendedWriter;
                }

            // A OpmlException raised by Reset while the object is being built is swallowed, so
            // construction always succeeds. Its fields may then be only partly reset.
            try
            {
                IsEncrypted = false;
                IsDone = false;
                Reset();
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Forwards to the owner's writer when there is one. Otherwise the call is ignored.
        /// </summary>
        public override void WriteSurrogateChar(int code, string text)
        {
            if (buffers.Marker != null)
                {
                buffers.Marker.WriteSurrogateChar(code, text);
                }
        }

        public override void SetKeyInfo(string name, int kind, string value)
        {
            if (buffers.Marker != null)
                {
                buffers.Marker.SetKeyInfo(name, kind, value);
                }
        }

        public override void OnMessage(string message)
        {
            if (buffers.Marker != null)
                {
                buffers.Marker.OnMessage(message);
                }
        }

        public override void OnProgress(long position, int minimum, int maximum, bool[] cancel)
        {
            if (buffers.Marker != null)
                {
                buffers.Marker.OnProgress(position, minimum, maximum, cancel);
                }
        }

        /// <summary>
        /// Returns null when the stored context is not a ByteSource. EncryptElements passes the raw
        /// context on either way.
        /// </summary>
        public ByteSource GetNamespaceText()
        {
            return buffers.Context as ByteSource;
        }

        /// <summary>
        /// Stores the object that EncryptElements passes to WriteEncryptedData.
        /// </summary>
        public void SetStream(ByteSource value)
        {
            buffers.Context = value;
        }

        /// <summary>
        /// Result is set to null by every Reset. DecryptElements passes it to the processor.
        /// </summary>
        public ByteSource GetOutput()
        {
            return (ByteSource)Result;
        }

        public void SetOutput(ByteSource value)
        {
            Result = value;
        }

        public EntryList PeekElement()
        {
            return (EntryList)buffers.FirstCounter;
        }

        /// <summary>
        /// Returns the data bytes that SetDataBytes stored in DataBuffer.
        /// </summary>
        public byte[] IsClosed()
        {
            return (Byte[])DataBuffer.t();
        }

        public EntryList GetLastText()
        {
            return (EntryList)Input;
        }

        public void SetDataBytes(byte[] value)
        {
            DataBuffer.C(value);
        }
        /// <summary>
        /// Reads Digest, which Reset sets to KX.
        /// </summary>
        public override String GetName()
        {
            return Digest.Q() as String;
        }

        public override void SetAlgorithm(String value)
        {
            Digest.i(value);
        }

        public override void SetIsEncrypted(Boolean value)
        {
            IsEncrypted = value;
        }

        /// <summary>
        /// Returns the flag that the "UseOAEP" setting writes.
        /// </summary>
        public override Boolean HasDigest()
        {
            return IsEncrypted;
        }

        /// <summary>
        /// Stores into OutputText, the same buffer that GetEncoding reads and the "KeyName" setting
        /// uses.
        /// </summary>
        public override void SetDigestAlgorithm(String value)
        {
            OutputText.i(value);
        }

        public override String GetEncoding()
        {
            return (String)OutputText.Q();
        }

        public override void SetEncoding(String value)
        {
            encryptedKeyXPath.i(value);
        }

        public override String GetCipherValue()
        {
            return encryptedKeyXPath.Q() as String;
        }
        public void SetAlgorithm2(String value)
        {
            rsaHashAlgorithm.i(value);
        }

        public String GetElementCount()
        {
            return rsaHashAlgorithm.Q() as String;
        }

        /// <summary>
        /// Reads Cipher, which defaults to "SHA1" and is set through the MGF1 settings.
        /// EncryptElements hands it to SetEncryptionMethod.
        /// </summary>
        public String GetBufferText()
        {
            return Cipher.Q() as String;
        }

        public void AppendValueText(String value)
        {
            Cipher.i(value);
        }

        /// <summary>
        /// Returns the OAEPParams text. Reset empties it, and EncryptElements passes it to
        /// SetKeyName.
        /// </summary>
        public String LogInputInfo()
        {
            return (String)buffers.OutputBuffer.Q();
        }

        public void AppendLastText(String value)
        {
            buffers.OutputBuffer.i(value);
        }

        /// <summary>
        /// Runs encryption. Input is read into InputBuffer first, because both passes copy it.
        /// EncryptElements must come before InsertEncryptedKeys, since the inserter gets the same
        /// encryptedKeys and Nodes lists that were just passed to WriteEncryptedData.
        /// </summary>
        public void GetIndent()
        {
            O("Starting to encrypt XML.");
            base.LogInputInfo();
            try
            {
                this.Ag(buffers.InputBuffer);
                G(0, 100, 0, 0);
                EncryptElements();
                InsertEncryptedKeys();
                G(0, 100, 100, 0);
            }
            finally
            {
                O("Finished encrypting XML.");
                this.At(buffers.InputBuffer.Q());
                buffers.InputBuffer.K();
            }
        }

        /// <summary>
        /// Runs decryption. Input is read only when sourceStream is set or readFromProgressEvent is
        /// true. Otherwise the existing state text is used.
        /// </summary>
        public void Finish()
        {
            O("Starting to decrypt XML.");
            base.LogInputInfo();
            try
            {
                if (sourceStream != null || readFromProgressEvent)
                    {
                    ByteBuffer2 input = new ByteBuffer2();
                    this.Ag(input);
                    AppendStateName(input.Q());
                    }

                G(0, 100, 0, 0);
                // Must run before DecryptElements, which consumes the item lists this call fills.
                FindEncryptedItems();
                DecryptElements();
                G(0, 100, 100, 0);
            }
            finally
            {
                O("Finished decrypting XML.");
                this.At(GetStateName());
                AppendStateName("");
            }
        }

        /// <summary>
        /// Recreates any buffer that is still null before clearing it, so Reset works even after an
        /// interrupted construction. It then restores the defaults: no Result, Digest set to KX,
        /// and both hash names set to "SHA1".
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (buffers.KeyBuffer == null)
                {
                buffers.KeyBuffer = new StringList();
                }

            if (Names == null)
                {
                Names = new StringList();
                }

            if (buffers.FirstCounter == null)
                {
                buffers.FirstCounter = new EntryList();
                }

            if (Input == null)
                {
                Input = new EntryList();
                }

            if (buffers.SecondCounter == null)
                {
                buffers.SecondCounter = new EntryList();
                }

            if (buffers.ThirdCounter == null)
                {
                buffers.ThirdCounter = new EntryList();
                }

            if (DataBuffer == null)
                {
                DataBuffer = new ExtensionChecks();
                }

            if (OutputText == null)
                {
                OutputText = new ByteBuffer2();
                }

            if (Nodes == null)
                {
                Nodes = new StringList();
                }

            if (encryptedKeys == null)
                {
                encryptedKeys = new StringList();
                }

            if (encryptedKeyXPath == null)
                {
                encryptedKeyXPath = new ByteBuffer2();
                }

            if (buffers.InputBuffer == null)
                {
                buffers.InputBuffer = new ByteBuffer2();
                }

            if (Digest == null)
                {
                Digest = new ByteBuffer2();
                }

            if (rsaHashAlgorithm == null)
                {
                rsaHashAlgorithm = new ByteBuffer2();
                }

            if (Cipher == null)
                {
                Cipher = new ByteBuffer2();
                }

            if (buffers.OutputBuffer == null)
                {
                buffers.OutputBuffer = new ByteBuffer2();
                }

            Result = null;
            Digest.i(KX);
            buffers.KeyBuffer.K();
            Names.K();
            Nodes.K();
            encryptedKeys.K();
            rsaHashAlgorithm.i("SHA1");
            Cipher.i("SHA1");
            buffers.OutputBuffer.K();
            TableInfoCollection.ClearArrayList<ArrayList>(buffers.FirstCounter, 667, 760);
            TableInfoCollection.ClearArrayList<ArrayList>(Input, 914, 1009);
            TableInfoCollection.ClearArrayList<ArrayList>(buffers.SecondCounter, 208, 179);
            TableInfoCollection.ClearArrayList<ArrayList>(buffers.ThirdCounter, 550, 581);
            DataBuffer.b();
            OutputText.K();
            encryptedKeyXPath.K();
            buffers.InputBuffer.K();
            // Uses the same namespace mode that EncryptedKeyInserter.Insert sets.
            SetNamespaceMode(2);
        }

        /// <summary>
        /// Collects EncryptedData elements into Names and EncryptedKey elements into KeyBuffer,
        /// then builds one EncryptedItem per element. No EncryptedData at all raises error 609. No
        /// keys is allowed: that loop simply does not run.
        /// </summary>
        private void FindEncryptedItems()
        {
            ElementFinder finder = new ElementFinder();
            H(5);
            Ad(20);
            finder.X(((XmlAlgorithmMapper)this).a());
            finder.CopyStateFrom(this);
            finder.FindEncryptedElements(Names, buffers.KeyBuffer);
            if (Names.r() == 0)
                {
                throw new OpmlException(609, "Required element \"<EncryptedData>\" is missing.");
                }

            TableInfoCollection.ClearArrayList<ArrayList>(buffers.SecondCounter, 738, 641);
            TableInfoCollection.ClearArrayList<ArrayList>(buffers.ThirdCounter, 228, 135);
            H(25);
            Ad(40);
            // Each item advances progress by its share of 15 using integer division. With 4 items
            // the ranges are 0–3, 3–7, 7–11 and 11–15. The division cannot hit zero, because the
            // loop runs only when there is at least one item.
            for (Int32 i = 0; i < Names.r(); i++)
                {
                DavLockEntry.AddAndGetIndex<ArrayList, object>(buffers.SecondCounter, new EncryptedItem(), '\u03E1', 1009);
                // Fetches the item just added from the end of the list, so it can be built in
                // place.
                EncryptedItem item = (EncryptedItem)buffers.SecondCounter.GetItemAt(buffers.SecondCounter.ItemCount() - 1);
                Int32 progressStart = 15 * i / Names.r();
                Int32 progressEnd = 15 * (i + 1) / Names.r();
                jW(progressStart, 0);
                // Data elements are built with false, and key elements below with true.
                item.BuildElement(Names.a(i), false);
                jW(progressEnd, 0);
                }

            H(45);
            Ad(55);
            for (Int32 i = 0; i < buffers.KeyBuffer.r(); i++)
                {
                DavLockEntry.AddAndGetIndex<ArrayList, object>(buffers.ThirdCounter, new EncryptedItem(), '\u00C8', 216);
                EncryptedItem item = (EncryptedItem)buffers.ThirdCounter.GetItemAt(buffers.ThirdCounter.ItemCount() - 1);
                // Same split as above, but over a total of 10. For example, 3 keys give 0–3, 3–6
                // and 6–10.
                Int32 progressStart = 10 * i / buffers.KeyBuffer.r();
                Int32 progressEnd = 10 * (i + 1) / buffers.KeyBuffer.r();
                jW(progressStart, 0);
                item.BuildElement(buffers.KeyBuffer.a(i), true);
                jW(progressEnd, 0);
                }
        }
        /// <summary>
        /// Gives the writer the input text, the two hash settings and the OAEPParams, and passes
        /// the key and XPath lists, which InsertEncryptedKeys later hands to the inserter.
        /// </summary>
        private void EncryptElements()
        {
            EncryptedDataWriter writer = new EncryptedDataWriter();
            SetProgressMin(5);
            SetProgressMax(70);
            writer.X(((XmlAlgorithmMapper)this).a());
            writer.CopyStateFrom(this);
            ((XmlOutputWriter)writer).AppendValueText(buffers.InputBuffer.Q());
            writer.SetEncryptionMethod(Cipher.Q());
            writer.SetCipherValue(rsaHashAlgorithm.Q());
            writer.SetKeyName(buffers.OutputBuffer.Q());
            writer.WriteEncryptedData(this, Input, DataBuffer, buffers.Context, encryptedKeys, Nodes);
        }
        /// <summary>
        /// Makes the inserter send its output back to this encryptor, with keys and XPaths matched
        /// by position.
        /// </summary>
        private void InsertEncryptedKeys()
        {
            EncryptedKeyInserter inserter = new EncryptedKeyInserter();
            SetProgressMin(75);
            SetProgressMax(95);
            SetTrackProgress(true);
            inserter.X(((XmlAlgorithmMapper)this).a());
            inserter.AppendBufferText(buffers.InputBuffer.Q());
            inserter.Insert(this, encryptedKeys, Nodes);
        }

        /// <summary>
        /// Uses the item lists built by FindEncryptedItems, so it must run after that call.
        /// </summary>
        private void DecryptElements()
        {
            DecryptionProcessor processor = new DecryptionProcessor();
            H(60);
            Ad(95);
            SetTrackProgress(true);
            processor.X(((XmlAlgorithmMapper)this).a());
            processor.CopyStateFrom(this);
            processor.Start(this, buffers.SecondCounter, buffers.ThirdCounter, DataBuffer, Result);
        }

        /// <summary>
        /// For each known name, a true setting.t() returns the current value. Otherwise the value
        /// is taken from the setting, and an empty string is returned. Names not listed here go to
        /// the base.
        /// </summary>
        protected internal override String ParseTransformElement(IConfigReader setting)
        {
            if (setting.X("KeyName"))
                {
                if (setting.t())
                    {
                    return GetEncoding();
                    }
                SetDigestAlgorithm(setting.W());
                }
            else if (setting.X("UseOAEP"))
                {
                if (setting.t())
                    {
                    return NumberBlock.JoinPair<object, object>("", HasDigest(), 428, 489);
                    }
                SetIsEncrypted(setting.u());
                }
            else if (setting.X("EncryptedKeyXPath"))
                {
                if (setting.t())
                    {
                    return encryptedKeyXPath.Q();
                    }
                encryptedKeyXPath.i(setting.W());
                }
            else if (setting.X("RSAHashAlgorithm") || setting.X("OAEPRSAHashAlgorithm"))
                {
                if (setting.t())
                    {
                    return AtomFeed.ConcatValues<string, string>("", GetElementCount(), 498, 459);
                    }
                SetAlgorithm2(setting.b());
                }
            else if (setting.X("MGF1HashAlgorithm") || setting.X("OAEPMGF1HashAlgorithm"))
                {
                if (setting.t())
                    {
                    return AtomFeed.ConcatValues<string, string>("", GetBufferText(), 378, 323);
                    }
                AppendValueText(setting.b());
                }
            else if (setting.X("OAEPParams"))
                {
                if (setting.t())
                    {
                    return AtomFeed.ConcatValues<string, string>("", LogInputInfo(), 960, 1017);
                    }
                AppendLastText(setting.b());
                }
            else
                {
                return base.ParseTransformElement(setting);
                }

            return "";
        }
    }

    /// <summary>
    /// Holds one XPath match: an element name, a root path, a position and an optional value.
    /// </summary>
    internal sealed class XPathEntry : ICloneable
    {
        private Int32 position = 0;
        private ByteBuffer2 rootPath = new ByteBuffer2();
        private ByteBuffer2 name = new ByteBuffer2();
        private ByteBuffer2 value = new ByteBuffer2();
        public XPathEntry(String entryName, String path, Int32 entryPosition)
        {
            this.rootPath = new ByteBuffer2();
            this.name = new ByteBuffer2();
            this.value = new ByteBuffer2();
            this.position = entryPosition;
            this.rootPath.i(path);
            this.name.i(entryName);
        }

        public XPathEntry(String entryName, String path, Int32 entryPosition, String entryValue)
        {
            this.rootPath = new ByteBuffer2();
            this.name = new ByteBuffer2();
            this.value = new ByteBuffer2();
            this.position = entryPosition;
            this.rootPath.i(path);
            this.name.i(entryName);
            this.value.i(entryValue);
        }

        /// <summary>
        /// Reset gives a new entry the root path "/" and position 0.
        /// </summary>
        public XPathEntry()
        {
            rootPath = new ByteBuffer2();
            name = new ByteBuffer2();
            value = new ByteBuffer2();
            Reset();
        }
        public void Reset()
        {
            position = 0;
            rootPath.i("/");
            name.K();
            value.K();
        }
        public Int32 GetPosition()
        {
            return (Int32)position;
        }

        public String GetRootPath()
        {
            return rootPath.Q() as String;
        }

        public void SetPosition(int newPosition)
        {
            position = newPosition;
        }

        public void AddPath(String path)
        {
            rootPath.i(path);
        }

        public String GetName()
        {
            return (String)name.Q();
        }

        public void SetName(String newName)
        {
            name.i(newName);
        }

        public String GetValue()
        {
            return value.Q() as String;
        }

        public void SetValue(String newValue)
        {
            value.i(newValue);
        }

        /// <summary>
        /// Builds a new entry from the four current values through the four-argument constructor,
        /// so the clone gets its own buffers.
        /// </summary>
        public Object Clone()
        {
            return new XPathEntry(name.Q(),
                rootPath.Q(), position, value.Q());
        }
    }

    internal sealed class SignatureValueCalculator : XmlAlgorithmMapper
    {
        private const Int32 NoMethod = -1;
        private const Int32 RsaMethod = 0;
        private const Int32 DsaMethod = 1;
        private const Int32 HmacMethod = 2;
        /// <summary>
        /// Canonicalizes the SignedInfo element of xml with the chosen method and flags. The UTF-8
        /// bytes of the result are then signed by whichever method matches signatureMethod, and the
        /// text of the signature bytes is written into signatureValue.
        /// </summary>
        public void CalculateSignatureValue(String xml, String canonicalizationMethod, Boolean firstFlag, Boolean secondFlag,
            String signatureMethod, ByteSource certificate, ExtensionChecks hmacKey, ByteBuffer2 signatureValue)
        {
            ByteBuffer2 signedInfo = new ByteBuffer2();
            CmsProcessor rsa = new CmsProcessor(null, new Object());
            HandleReader dsa = new HandleReader(null, new Object());
            HashTransform hmac = new HashTransform(null, new Object());
            IIntStore transforms = new TransformChain();

            Int32 method = NoMethod;
            r("Starting to calculate signature value.");
            r(jH("Signature method: {0}", signatureMethod));
            (transforms as TransformChain).X(a());
            (transforms as TransformChain).AddConfiguredProcessor(canonicalizationMethod, "SignedInfo", firstFlag, secondFlag, "");
            (transforms as TransformChain).ProcessFirst(xml, true);
            signedInfo.i((transforms as TransformChain).GetResult());

            Byte[] data = (Byte[])PemEncodingHelper.EncodeUtf8Bytes((String)signedInfo.Q());
            // The method is chosen before any signing, so an unsupported name throws without doing
            // any work. Both RSA entries set the RSA method and differ only in the hash type, 2 or
            // 0.
            if (jO(signatureMethod, Qi))
                {
                rsa.SetHashType(2);
                method = RsaMethod;
                }
            else if (jO(signatureMethod, QU))
                {
                rsa.SetHashType(0);
                method = RsaMethod;
                }
            else if (jO(signatureMethod, QV))
                {
                dsa.t(0);
                method = DsaMethod;
                }
            else if (jO(signatureMethod, QY))
                {
                method = HmacMethod;
                }
            else
                {
                throw new OpmlException(m,
                    jH("Signature algorithm '{0}' is not supported.", signatureMethod));
                }

            if (method == RsaMethod)
                {
                rsa.SetSignerCertificate(certificate);
                rsa.SetInputData(data);
                rsa.ComputeHash();
                // Each branch turns its result bytes into text the same way, through
                // ConvertBytesWithFlag with false and then DecodeAsciiOrLatin1.
                signatureValue.i(PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ConvertBytesWithFlag(rsa.GetSignatureValue(), false)));
                }
            else if (method == DsaMethod)
                {
                dsa.S(certificate);
                dsa.b(data);
                dsa.bh();
                signatureValue.i(PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ConvertBytesWithFlag(dsa.G(), false)));
                }
            else if (method == HmacMethod)
                {
                hmac.SetInitialized(false);
                hmac.SetAlgorithm(11);
                // The canonical bytes go to SetKeyBytes. The contents of hmacKey go to SetBuffer
                // only when hmacKey.P() is above zero.
                hmac.SetKeyBytes(data);
                if (hmacKey.P() > 0)
                    {
                    hmac.SetBuffer(hmacKey.t());
                    }

                hmac.Process();
                signatureValue.i(PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ConvertBytesWithFlag(hmac.GetSignerCertificate(), false)));
                }

            r(jH("Signature value: {0}", signatureValue.Q()));
        }
    }
}
