/*
 * Decrypts an enveloped S/MIME message as it streams in, whether the input is raw binary or base64
 * text, and passes the plaintext to a CursorSource sink. Input enters through ReadDecrypted, which
 * feeds a ContentTypeChoice parser built with this object as its IRawSink; WriteRawBytes takes the
 * ciphertext bytes. The first WriteRawBytes call runs Initialize, which picks the matching
 * RecipientInfo, unwraps the content key with RSA and builds a symmetric decryptor. Ciphertext is
 * batched in a 64 KiB buffer and decrypted in whole blocks, with the last block always held back.
 * FinishDecryption must be called last to flush the buffers and strip the padding.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {

    /// <summary>
    /// An object that helps with decrypting S/MIME messages encrypted with a certificate.
    /// </summary>
    internal sealed class SmimeDecryptor : IRawSink {

        /// <summary>
        /// Number of leading bytes gathered before deciding whether the input is base64 text or
        /// binary.
        /// </summary>
        private const int BLOCK_SIZE = 512;
        /// <summary>
        /// Certificate holders to match against the message's RecipientInfos; the constructor puts
        /// the caller's digital id first and AddRecipient appends more.
        /// </summary>
        private EntryList recipients;
        private ContentTypeChoice content;
        /// <summary>
        /// Created by Initialize on the first WriteRawBytes call and null until then.
        /// </summary>
        private ICryptoTransform decryptor;

        /// <summary>
        /// A map of X520 OIDs to their corresponding RFC 2253 names
        /// </summary>
        protected internal Hashtable OidNames;

        /// <summary>
        /// Number of valid bytes in tailBuffer: 0 before the first chunk, then between 1 and the
        /// cipher block size.
        /// </summary>
        private int remainderLength;
        /// <summary>
        /// Input bytes the parser has not consumed yet, joined in front of the next ReadDecrypted
        /// input.
        /// </summary>
        private byte[] pending;

        /// <summary>
        /// True until the base64-or-binary decision has been made.
        /// </summary>
        private bool sniffPending;
        private ByteBuilder sniffBuffer;
        /// <summary>
        /// Non-null only when the sniffed input was printable; every later input chunk is then
        /// base64-decoded first.
        /// </summary>
        private Base64Decoder base64Decoder;
        private string certSubject;
        private bool allowFallback;

        private AttributeCollector events;
        private CursorSource sink;
        /// <summary>
        /// Holds back the last ciphertext block so TransformFinalBlock always has input from which
        /// to remove padding.
        /// </summary>
        private byte[] tailBuffer;
        /// <summary>
        /// Count of ciphertext bytes collected in workingBuffer, which holds up to 64 KiB before
        /// decrypting.
        /// </summary>
        private int workingCount;
        private byte[] workingBuffer;
        private string recipientCert;
        private bool usePkcs1Decryptor;
        /// <summary>
        /// Set when the content key could not be unwrapped and a random key was used instead.
        /// </summary>
        private bool usedFallbackKey;
        private bool requireOaep;
        /// <summary>
        /// Scratch builder reused by TransformChunk to join the held-back tail with new ciphertext.
        /// </summary>
        private ByteBuilder blockBuilder;
        /// <summary>
        /// Content-encryption OID and key-transport padding name, both recorded by Initialize and
        /// returned by the getters below.
        /// </summary>
        private string contentAlgorithm;
        private string keyAlgorithm;


        /// <summary>
        /// Sets up the state, registers myID as the first recipient and fills the attribute-name
        /// map that MatchIssuer uses.
        /// </summary>
        internal SmimeDecryptor(AttributeCollector caller, CursorSource sink, CertificateHolder myID, string strCertSubject, string overrideRecipient, bool usePkcs1Decryptor) {
            recipients = new EntryList();
            this.sink = null;
            content = null;
            decryptor = null;
            OidNames = new Hashtable();
            remainderLength = 0;
            tailBuffer = null;
            pending = new byte[0];
            workingCount = 0;
            workingBuffer = new byte[1024 * 64];
            sniffPending = true;
            sniffBuffer = new ByteBuilder();
            base64Decoder = null;
            recipientCert = "";
            this.usePkcs1Decryptor = true;
            allowFallback = true;
            usedFallbackKey = false;
            requireOaep = false;
            blockBuilder = new ByteBuilder();
            events = caller;
            this.sink = sink;

            recipients.Clear();
            recipients.Add(myID);

            content = new ContentTypeChoice(this);

            certSubject = strCertSubject;
            recipientCert = overrideRecipient;
            this.usePkcs1Decryptor = usePkcs1Decryptor;
            allowFallback = true;
            usedFallbackKey = false;


            // Attribute OIDs mapped to the short names MatchIssuer uses for a readable issuer
            // string; unmapped OIDs stay in dotted form.
            OidNames.Add("1.2.840.113549.1.9.1", "E");
            OidNames.Add("2.5.4.3", "CN");
            OidNames.Add("2.5.4.6", "C");
            OidNames.Add("2.5.4.7", "L");
            OidNames.Add("2.5.4.8", "S");
            OidNames.Add("2.5.4.9", "STREET");
            OidNames.Add("2.5.4.10", "O");
            OidNames.Add("2.5.4.11", "OU");
            OidNames.Add("2.5.4.12", "T");
            OidNames.Add("2.5.4.17", "PostalCode");

            // Fails with code 222 when myID is null or its Wz() returns false.
            if (myID == null || !myID.Wz())
                throw new OpmlException(222, "No digital id was specified.");

            object pk = myID.Ta();
            // Code 201 when there is nothing to match on: no subject, no recipient override, and
            // myID's Ta() is not a non-empty string.
            if ((strCertSubject == null || strCertSubject.Length == 0)
                && (overrideRecipient == null || overrideRecipient.Length == 0)
                && (!(pk is string) || ((String)pk).Length == 0))
                throw new OpmlException(201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
        }

        /// <summary>
        /// In Initialize's per-recipient search every entry is tried; with a subject or recipient
        /// override, the last-added entry supplies the key.
        /// </summary>
        public void AddRecipient(CertificateHolder certSubject) {
            recipients.Add(certSubject);
        }

        public string GetContentOid() {
            return contentAlgorithm;
        }


        public string GetKeyAlgorithmOid() {
            return keyAlgorithm;
        }

        /// <summary>
        /// Changing fallback also clears the flag that reports a random key was used.
        /// </summary>
        public void SetAllowFallback(bool b) {
            allowFallback = b;
            usedFallbackKey = false;
        }

        /// <summary>
        /// True after Initialize used a random content key because unwrapping failed.
        /// </summary>
        public bool HasFallbackKey() {
            return usedFallbackKey;
        }

        /// <summary>
        /// When set, a RecipientInfo using plain RSA key transport is rejected with code 192 rather
        /// than decrypted.
        /// </summary>
        public void SetRequireOaep(bool b) {
            requireOaep = b;
        }


        /// <summary>
        /// Returns how many bytes of the joined pending-plus-new buffer the parser consumed,
        /// counted in decoded bytes when the input is base64. Until 512 bytes have arrived it only
        /// collects them and returns 0. Then it tests the whole collection for printable bytes to
        /// choose base64. Example: with 10 pending bytes and 100 new ones, if ReadFrom stops at 90,
        /// the last 20 bytes become pending.
        /// </summary>
        public int ReadDecrypted(byte[] inbuf, int start, int length) {

            // inbuf will contain all of the input to decrypt
            if (sniffPending) {
                // sniffBuffer is null here only when FinishDecryption has already flushed a short
                // input, so that input is tested directly.
                if (sniffBuffer != null) {
                    sniffBuffer.AppendSegment(inbuf, start, length);
                    if (sniffBuffer.GetLength() < BLOCK_SIZE)
                        return 0;

                    inbuf = sniffBuffer.ToArray();
                    start = 0;
                    length = inbuf.Length;
                    sniffBuffer = null;
                }
                if (SmimeProcessor.IsPrintableBytes(inbuf, start, length))
                    base64Decoder = new Base64Decoder();
                sniffPending = false;
            }
            // Decoding happens before the join, so pending always holds decoded bytes.
            if (base64Decoder != null) {
                inbuf = base64Decoder.Decode(inbuf, start, length);
                start = 0;
                length = inbuf.Length;
            }

            byte[] temp = new byte[pending.Length + length];
            Array.Copy(pending, 0, temp, 0, pending.Length);
            Array.Copy(inbuf, start, temp, pending.Length, length);
            // ReadFrom returns the offset where parsing stopped; the bytes from there on are kept
            // for the next call.
            int encStart = content.ReadFrom(temp, 0);
            pending = new byte[temp.Length - encStart];
            Array.Copy(temp, encStart, pending, 0, temp.Length - encStart);

            return encStart;
        }

        /// <summary>
        /// Initialize reads the envelope from content, so it runs only when the first ciphertext
        /// arrives.
        /// </summary>
        public void WriteRawBytes(byte[] buffer, int start, int length) {

            if (decryptor == null)
                Initialize();

            // Small writes are only copied. Once the total would reach 65536, the buffered bytes
            // and the new ones are joined and decrypted together. Example: 65000 buffered plus
            // 1000 new gives 66000 bytes, which are transformed at once, and the buffer is
            // emptied.
            if (workingCount + length < workingBuffer.Length) {
                Array.Copy(buffer, start, workingBuffer, workingCount, length);
                workingCount += length;
            }
            else {
                byte[] bufToXform = new byte[workingCount + length];
                Array.Copy(workingBuffer, 0, bufToXform, 0, workingCount);
                Array.Copy(buffer, start, bufToXform, workingCount, length);
                TransformChunk(bufToXform, 0, bufToXform.Length);
                workingCount = 0;
            }
        }

        /// <summary>
        /// Returns true if some RDN under info.Header has every attribute value appearing in
        /// certSubject. It also builds a readable name in issuer[0], a one-element array used as an
        /// output. Each "NAME=value" is put in front, so the text comes out in the reverse of the
        /// encoded order.
        /// </summary>
        private static bool MatchIssuer(string certSubject, AlgorithmParser info, Hashtable X520Attributes, string[] issuer) {
            bool isMatching = false;
            EntryList rdns = info.Header.ItemEncoder.Items;

            for (int i = 0; i < rdns.GetCount(); i++) {
                EntryList attributes = ((RdnSequence)rdns.PeekItem(i)).Items;
                // An RDN with no attributes never matches; one with attributes counts as a match
                // until one of its values is missing from certSubject.
                bool unknownAttributes = attributes.GetCount() > 0;
                for (int j = 0; j < attributes.GetCount(); j++) {
                    RelativeDistinguishedName attribute = (RelativeDistinguishedName)attributes.PeekItem(j);
                    string newAttribute = attribute.AttributeType.Value;
                    string value = "";
                    // Tag 30 is the ASN.1 BMPString, whose content is UTF-16 big-endian.
                    if (attribute.AttributeValue.expectedTag == 30)
                        value = BufferHelper.hT(attribute.AttributeValue.content, "UTF-16BE");
                    else
                        value = BufferHelper.Us(attribute.AttributeValue.content);
                    // Plain substring test: the value "Bob" matches the subject "CN=Bob Smith",
                    // and an empty value always matches.
                    if (certSubject.IndexOf(value) == -1)
                        unknownAttributes = false;
                    if (X520Attributes[newAttribute] != null)
                        newAttribute = (String)X520Attributes[newAttribute];
                    // Example: the attributes C=AA and then O=Org give "O=Org, C=AA".
                    issuer[0] = newAttribute + "=" + value + (issuer[0].Length > 0 ? ", " + issuer[0] : issuer[0]);
                }
                isMatching |= unknownAttributes;
            }
            return isMatching;
        }

        /// <summary>
        /// Builds the content decryptor in order: choose the match criteria, check the content type
        /// and algorithm, read the IV, find the RecipientInfo, unwrap the key and create the
        /// cipher. Every failure, including an OpmlException, is rethrown as RecordException 192,
        /// with the original code added to the message.
        /// </summary>
        private void Initialize() {
            string matchSubject = "";
            BigNumber serialNumber = null;
            byte[] subjectKeyId = null;

            try {
                /* If certSubject is specified, use that override cert to decrypt data -- otherwise iterate through the recipients */
                CertificateHolder certFind;
                // The subject override wins over the recipient override. Either one builds a
                // CertificateHolder whose WP(), Ta() (parsed as hex) and Wi() values become the
                // match criteria.
                if (certSubject != null && certSubject.Length > 0) {
                    certFind = new CertificateHolder(7, certSubject, "", "*");
                    matchSubject = certFind.WP();
                    serialNumber = new BigNumber(certFind.Ta(), 16);
                    subjectKeyId = certFind.Wi();
                }
                else if (recipientCert != null && recipientCert.Length > 0) {
                    certFind = new CertificateHolder(6, recipientCert, "", "*");
                    matchSubject = certFind.WP();
                    serialNumber = new BigNumber(certFind.Ta(), 16);
                    subjectKeyId = certFind.Wi();
                }
                else {
                    // Without overrides, at least one recipient must offer a non-empty Ta() or
                    // Wi() value, or the call fails with code 201.
                    bool noSerialNumbers = true;
                    bool noKeyIds = true;
                    for (int i = 0; i < recipients.GetCount(); i++) {
                        CertificateHolder id = (CertificateHolder)recipients.PeekItem(i);
                        if (noSerialNumbers)
                            noSerialNumbers = BufferHelper.IsNullOrEmpty(id.Ta());
                        if (noKeyIds)
                            noKeyIds = id.Wi() == null || id.Wi().Length == 0;
                    }
                    if (noSerialNumbers && noKeyIds)
                        throw new OpmlException(201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
                }

                /* Decrypt */
                if (!(content.Recipient.Inner is CertificateSequence))
                    throw new OpmlException(193, "Data is not encrypted data!");

                CertificateSequence envelope = (CertificateSequence)content.Recipient.Inner;

                // The encrypted content type must be PKCS#7 data.
                if (!string.Equals(envelope.Signature.TimerOptions.Value, "1.2.840.113549.1.7.1"))
                    throw new OpmlException(193, "Unrecognized encrypted content type.");

                contentAlgorithm = envelope.Signature.ValueOptions.Oid.Value;

                if (!string.Equals(contentAlgorithm, "1.2.840.113549.3.7") /*3des*/
                    && !string.Equals(contentAlgorithm, "1.2.840.113549.3.2") /*rc2*/
                    && !string.Equals(contentAlgorithm, "1.2.840.113549.3.4") /*rc4*/
                    && !string.Equals(contentAlgorithm, "1.3.14.3.2.7") /*des*/
                    && !string.Equals(contentAlgorithm, "2.16.840.1.101.3.4.1.2") /*aes128cbc*/
                    && !string.Equals(contentAlgorithm, "2.16.840.1.101.3.4.1.22") /*aes192cbc*/
                    && !string.Equals(contentAlgorithm, "2.16.840.1.101.3.4.1.42") /*aes256cbc*/
                    )
                    throw new OpmlException(194, "Unrecognized encryption algorithm.");

                object encParam = envelope.Signature.ValueOptions.Payload;
                byte[] ivec = null;

                // DES, 3DES and AES carry the IV directly as the parameter content. RC2 wraps it
                // in a parameter structure whose Tail holds it. RC4 has no IV, so ivec stays null.
                if (string.Equals(contentAlgorithm, "1.2.840.113549.3.7")
                    || string.Equals(contentAlgorithm, "1.3.14.3.2.7")
                    || contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1"))
                    ivec = ((BerReader)encParam).content;
                else if (string.Equals(contentAlgorithm, "1.2.840.113549.3.2")) {
                    byte[] vecstuff = ((BerReader)encParam).ToBytes();
                    Rc2ParameterCoder ivs = new Rc2ParameterCoder();
                    ivs.ReadComplete(vecstuff);
                    ivec = ivs.Tail.content;
                }
                // AES IVs must be 16 bytes and DES, 3DES and RC2 IVs 8 bytes; RC4 skips both
                // checks.
                if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && ivec.Length != 16)
                    throw new OpmlException(192, "Length of initialization vector must be 16.");
                if (!string.Equals(contentAlgorithm, "1.2.840.113549.3.4") && !contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && ivec.Length != 8)
                    throw new OpmlException(192, "Length of initialization vector must be 8.");

                if (envelope.SerialNumber.CaptureTag() == 0)
                    throw new OpmlException(192, "No RecipientInfos specified!");

                // offset keeps the last RecipientInfo that matched even partly; issuerOffset picks
                // the recipient whose key will be used.
                PrivateKeyInfoCoder myri = null;
                int offset = -1;
                int issuerOffset = -1;
                string issuers = "";
                for (int i = 0; i < envelope.SerialNumber.CaptureTag(); i++) {
                    PrivateKeyInfoCoder r = (PrivateKeyInfoCoder)envelope.SerialNumber.GetItem(i);
                    byte[] serialNumberBytes = r.KeyAlgorithm.Body.content;
                    byte[] keyIdBytes = r.ContextTag.content;
                    byte[] issuerBytes = new BigNumber(1, serialNumberBytes).HE();
                    string issuerSerialNumber = MelmeTro.unauth_rst.NormalizeName<string>(new BigNumber(1, serialNumberBytes).ToRadixString(16), 90, 12);

                    // An odd-length hex string gets a leading zero so it reads as whole bytes, so
                    // "ABC" becomes "0ABC".
                    issuerSerialNumber = issuerSerialNumber.Length % 2 == 1 ? "0" + issuerSerialNumber : issuerSerialNumber;

                    String[] issuerName = new String[] { "" };

                    bool serialMatch = false;
                    bool subjectMatch = false;
                    bool keyIdMatch = false;
                    // The override's serial is tried first, then the override's key id, and only
                    // then each recipient in turn.
                    if (serialNumber != null && BytesEqual(issuerBytes, serialNumber.HE())) {
                        serialMatch = true;
                        subjectMatch = MatchIssuer(matchSubject, r.KeyAlgorithm, OidNames, issuerName);
                        offset = i;
                        // With an override, the key comes from the last recipient in the list.
                        issuerOffset = recipients.GetCount() - 1;
                    }
                    else if (subjectKeyId != null && subjectKeyId.Length > 0 && BytesEqual(keyIdBytes, subjectKeyId)) {
                        keyIdMatch = true;
                        offset = i;
                        issuerOffset = recipients.GetCount() - 1;
                    }
                    else {
                        // A recipient's serial match ends the search only if the issuer name also
                        // matches; a key id match ends it at once.
                        for (int j = 0; j < recipients.GetCount(); j++) {
                            CertificateHolder o = (CertificateHolder)recipients.PeekItem(j);
                            string ourSerial = o.Ta();
                            if (!BufferHelper.IsNullOrEmpty(ourSerial)) {
                                serialNumber = new BigNumber(ourSerial, 16);

                                if (BytesEqual(issuerBytes, serialNumber.HE())) {
                                    serialMatch = true;
                                    offset = i;
                                    issuerOffset = j;
                                    matchSubject = o.WP();
                                    subjectMatch = MatchIssuer(matchSubject, r.KeyAlgorithm, OidNames, issuerName);
                                    if (subjectMatch)
                                        break;
                                }
                            }
                            byte[] b = o.Wi();
                            if (b != null && b.Length > 0) {
                                if (BytesEqual(keyIdBytes, b)) {
                                    keyIdMatch = true;
                                    offset = i;
                                    issuerOffset = j;
                                    matchSubject = o.WP();
                                    break;
                                }
                            }
                        }
                    }

                    // MatchIssuer runs if no branch built the issuer name, so the event and the
                    // error text always get one.
                    if (BufferHelper.IsNullOrEmpty(issuerName[0]))
                        subjectMatch = MatchIssuer(matchSubject, r.KeyAlgorithm, OidNames, issuerName);

                    // Every RecipientInfo examined is reported, whether or not it matches.
                    if (events != null)
                        events.NotifyItemsAdded(issuerName[0], issuerSerialNumber, contentAlgorithm);

                    // A full match needs both serial and issuer, or the key id alone. Non-matching
                    // RecipientInfos are listed for the error text.
                    if ((serialMatch && subjectMatch) || keyIdMatch) {
                        myri = r;
                        break;
                    }

                    issuers += "\r\nRecipient SerialNumber: " + issuerSerialNumber + ";  ";
                    issuers += "Recipient Issuer: " + issuerName[0];
                }

                // With no full match, the last partial match is still used.
                if (myri == null && offset != -1)
                    myri = (PrivateKeyInfoCoder)envelope.SerialNumber.GetItem(offset);

                // The full list of possible certificates goes to the error event; the exception
                // carries only a short text.
                if (myri == null) {
                    String text = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + issuers;
                    if (events != null)
                        events.OnErrorReported(201, text);
                    throw new OpmlException(201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
                }

                byte[] encryptedKey = myri.Extensions.content;

                CertificateHolder matchedRecipient = (CertificateHolder)recipients.PeekItem(issuerOffset);
                byte[] keyBytes = null;

                keyAlgorithm = OidRegistry.EncryptionPaddingFromOid(myri.Attributes.Oid.Value);

                bool useOaep;

                // rsaEncryption selects PKCS#1 v1.5 and RSAES-OAEP selects OAEP; any other key
                // transport fails with code 194.
                if (string.Equals(myri.Attributes.Oid.Value, "1.2.840.113549.1.1.1"))
                    useOaep = false;
                else if (string.Equals(myri.Attributes.Oid.Value, "1.2.840.113549.1.1.7"))
                    useOaep = true;
                else
                    throw new OpmlException(194, "Unrecognized secret key encryption algorithm (OID: " + myri.Attributes.Oid.Value + "). Please use RSA.");

                // OAEP always goes through DecryptDataCore with the matched recipient's
                // RSAParameters; plain RSA takes this path only when usePkcs1Decryptor is false.
                if (!usePkcs1Decryptor || useOaep) {
                    RSAParameters key = (RSAParameters)CertificateKeyExtractor.S(matchedRecipient);
                    byte[] param = null;
                    string pHashAlg = null, mgfHashAlg = null;
                    if (useOaep) {
                        // The OAEP parameters are optional: absent fields leave the hash names and
                        // the label null, and they are passed to DecryptDataCore as they are.
                        HashAlgorithmCoder rparam = (HashAlgorithmCoder)myri.Attributes.Payload;
                        if (rparam != null) {
                            if (rparam.Algorithm != null)
                                pHashAlg = OidRegistry.HashNameFromOid(rparam.Algorithm.Oid.Value);

                            if (rparam.Curve != null)
                                mgfHashAlg = OidRegistry.HashNameFromOid(rparam.Curve.Digest.Oid.Value);

                            if (rparam.Digest != null && rparam.Digest.Payload != null
                                && rparam.Digest.Payload.content != null && rparam.Digest.Payload.content.Length > 0)
                                param = rparam.Digest.Payload.content;
                        }
                    }
                    else if (requireOaep) {
                        throw new OpmlException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
                    }

                    try {
                        keyBytes = CryptoHelper.DecryptDataCore(key, encryptedKey, useOaep, param, pHashAlg, mgfHashAlg);
                    }
                    catch (Exception exc) {
                        // Only a non-OAEP failure with fallback allowed is absorbed. A random key
                        // of KeySizeFromOid/8 bytes replaces the unwrapped one (128 gives 16
                        // bytes), and FinishDecryption later tolerates the padding failure that
                        // follows. A negative size rethrows the error.
                        if (!useOaep && allowFallback) {
                            // use a random key when the secret key cannot be decrypted
                            int key_size = OidRegistry.KeySizeFromOid(contentAlgorithm);
                            if (key_size < 0)
                                throw exc;
                            keyBytes = new byte[key_size / 8];
                            CryptoHelper.FillRandomBytes(keyBytes);
                            usedFallbackKey = true;
                        }
                        else {
                            throw exc;
                        }
                    }
                }
                else {
                    // This path is reached only for plain RSA, so requireOaep rejects it here.
                    if (requireOaep)
                        throw new OpmlException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
                    try {
                        keyBytes = RsaSigner.J(encryptedKey, matchedRecipient.TP(), matchedRecipient.TV());
                    }
                    catch (Exception exc) {
                        if (!useOaep && allowFallback) {
                            // use a random key when the secret key cannot be decrypted
                            int key_size = OidRegistry.KeySizeFromOid(contentAlgorithm);
                            if (key_size < 0)
                                throw exc;
                            keyBytes = new byte[key_size / 8];
                            CryptoHelper.FillRandomBytes(keyBytes);
                            usedFallbackKey = true;
                        } else {
                            throw exc;
                        }
                    }
                }

                SymmetricAlgorithm algo = null;
                if (string.Equals(contentAlgorithm, "1.2.840.113549.3.7"))
                    algo = CryptoHelper.CreateSymmetricAlgorithm("3des");
                else if (string.Equals(contentAlgorithm, "1.2.840.113549.3.2"))
                    algo = CryptoHelper.CreateSymmetricAlgorithm("rc2");
                else if (string.Equals(contentAlgorithm, "1.3.14.3.2.7"))
                    algo = CryptoHelper.CreateSymmetricAlgorithm("des");
                else if (string.Equals(contentAlgorithm, "1.2.840.113549.3.4"))
                    algo = CryptoHelper.CreateSymmetricAlgorithm("rc4");
                else if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1")) {
                    algo = CryptoHelper.CreateSymmetricAlgorithm("aes");
                }

                // PKCS7 padding is removed only by TransformFinalBlock, which is why
                // TransformChunk holds back the last block.
                CryptoHelper.SetPadding(algo, PaddingMode.PKCS7);

                decryptor = algo.CreateDecryptor(keyBytes, ivec);

                // tailBuffer must fit a whole block because TransformChunk may hold back exactly
                // one.
                tailBuffer = new byte[decryptor.InputBlockSize];
            }
            catch (Exception e) {
                String msg = "Unable to decrypt message: " + OpmlException.GetErrorText(e);
                if (e is OpmlException)
                    msg += " (Code " + ((OpmlException)e).GetCode() + ")";
                throw new RecordException(192, msg);
            }
        }

        /// <summary>
        ///	Decrypts the data that is still buffered, finishes the final block
        ///	and passes the plaintext on to the sink.
        /// </summary>
        public void FinishDecryption() {
            // Input shorter than 512 bytes never left sniffBuffer, so it is parsed here.
            if (sniffPending && sniffBuffer != null && sniffBuffer.GetLength() > 0) {
                byte[] buffered_in = sniffBuffer.ToArray();
                sniffBuffer = null;
                ReadDecrypted(buffered_in, 0, buffered_in.Length);
            }

            if (workingCount > 0)
                TransformChunk(workingBuffer, 0, workingCount);

            // The parser must have completed the structure; otherwise the call fails with code
            // 447.
            if (!content.complete)
                throw new RecordException(447, "No more data.");

            byte[] df = SessionBase.EmptyBytes;
            try {
                // Decrypting the held-back block removes the padding. A failure is ignored only
                // with a random fallback key, and then an empty final chunk is sent.
                df = decryptor.TransformFinalBlock(tailBuffer, 0, remainderLength);
            }
            catch (Exception) {
                if (!usedFallbackKey)
                    throw new RecordException(192, "Could not decode message.");
            }
            sink.ProcessDecryptChunk(df, 0, df.Length, true);
        }


        /// <summary>
        /// Decrypts all whole blocks of the held-back tail plus the new data. It keeps the last
        /// partial block, or a whole block when none is partial, in tailBuffer for the next call or
        /// for TransformFinalBlock. With 8-byte blocks, 3 held plus 20 new bytes make 23: 16 are
        /// decrypted and 7 kept. With 24 bytes, 16 are decrypted and 8 kept.
        /// </summary>
        private void TransformChunk(byte[] buffer, int start, int readCount) {
            blockBuilder.Reset();
            blockBuilder.AppendSegment(tailBuffer, 0, remainderLength);
            blockBuilder.AppendSegment(buffer, start, readCount + start);

            remainderLength = blockBuilder.GetLength() % decryptor.InputBlockSize;
            remainderLength = (remainderLength > 0 ? remainderLength : decryptor.InputBlockSize);
            int bsize = (blockBuilder.GetLength() - remainderLength);
            Array.Copy(blockBuilder.ToArray(), bsize, tailBuffer, 0, remainderLength);
            byte[] df = new byte[bsize];
            int sofar = 0;
            try {
                // TransformBlock's return value, not bsize, sets how many plaintext bytes reach
                // the sink.
                sofar = decryptor.TransformBlock(blockBuilder.ToArray(), 0, bsize, df, 0);
            }
            catch (Exception exc) {
                throw new RecordException(220, "Unknown crypto error: " + OpmlException.GetErrorText(exc));
            }

            sink.ProcessDecryptChunk(df, 0, sofar, false);
        }

        /// <summary>
        /// Utility method used to compare two byte arrays
        /// </summary>
        public static bool BytesEqual(byte[] a, byte[] b) {
            // Two nulls are equal and a single null is not; otherwise the lengths and then every
            // byte must agree.
            if (a == null && b == null)
                return true;
            else if (a == null || b == null)
                return false;
            else if (a.Length != b.Length)
                return false;

            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;

            return true;
        }
    }
}
