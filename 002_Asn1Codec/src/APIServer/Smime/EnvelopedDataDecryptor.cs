/*
 * Decrypts a BER-encoded enveloped-data stream with a recipient's RSA private key and streams the
 * plaintext to an IDataSink. Write detects base64 on the first 512 bytes, decodes if needed, and
 * feeds a BerParser that calls OnContent with encrypted content bytes. The first OnContent call
 * runs InitializeDecryptor, which picks the RecipientInfo matching a configured certificate,
 * unwraps the content key, and builds the symmetric decryptor. Content is then buffered and
 * decrypted block by block. Finish flushes everything and decrypts the final padded block, so it
 * must come after all writes.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace APIServer.Smime {
    internal sealed class EnvelopedDataDecryptor : IContentHandler
    {
        /// <summary>
        /// Number of bytes that must be collected before base64 detection runs; Write returns 0
        /// until then.
        /// </summary>
        private const int MinDetectLength = 512;

        private ObjectList certificates;
        private IDataSink sink;
        /// <summary>
        /// Maps attribute-type OIDs to the short labels used when MatchIssuer builds a readable
        /// issuer name; an unknown OID is shown as the OID itself.
        /// </summary>
        protected internal Hashtable oidNames;
        private bool detectEncoding;
        private Base64Decoder base64Decoder;
        private string keyEncryptionAlgorithm;
        private bool useRandomKeyOnFailure;
        private bool requireOaep;
        private ByteBuffer blockBuffer;

        private BerParser parser;
        private ICryptoTransform decryptor;
        /// <summary>
        /// remainder holds the trailing ciphertext that DecryptBlocks has not yet decrypted. It
        /// always holds 1 to InputBlockSize bytes, so the last block stays back for
        /// TransformFinalBlock.
        /// </summary>
        private int remainderLength;
        private byte[] remainder;
        private byte[] pending;
        private int bufferedCount;
        private byte[] buffer;
        private ByteBuffer detectBuffer;
        private string recipientCert;
        private string recipientCertFile;
        private bool useKeyProvider;
        /// <summary>
        /// Set when the content key could not be unwrapped and a random key was used instead.
        /// Finish then ignores a failure in the final block.
        /// </summary>
        private bool randomKeyUsed;
        private IDecryptionEvents events;
        private string contentEncryptionAlgorithm;

        /// <summary>
        /// Several fields are set to defaults and then set again from the arguments. The digital id
        /// becomes the first entry in certificates, and later AddCertificate calls add more
        /// candidates.
        /// </summary>
        internal EnvelopedDataDecryptor (IDecryptionEvents events, IDataSink sink, DigitalId digitalId, string recipientCert, string recipientCertFile, bool useKeyProvider)
        {
            certificates = new ObjectList ();
            this.sink = null;
            parser = null;
            decryptor = null;
            oidNames = new Hashtable ();
            remainderLength = 0;
            remainder = null;
            pending = new byte[0];
            bufferedCount = 0;
            buffer = new byte[65536];
            detectEncoding = true;
            detectBuffer = new ByteBuffer ();
            base64Decoder = null;
            this.recipientCertFile = "";
            this.useKeyProvider = true;
            useRandomKeyOnFailure = true;
            randomKeyUsed = false;
            requireOaep = false;
            blockBuffer = new ByteBuffer ();

            this.events = events;
            this.sink = sink;
            certificates.Clear ();
            certificates.Add (digitalId);
            parser = new BerParser (this);
            this.recipientCert = recipientCert;
            this.recipientCertFile = recipientCertFile;
            this.useKeyProvider = useKeyProvider;
            useRandomKeyOnFailure = true;
            randomKeyUsed = false;

            oidNames.Add ("1.2.840.113549.1.9.1", "E");
            oidNames.Add ("2.5.4.3", "CN");
            oidNames.Add ("2.5.4.6", "C");
            oidNames.Add ("2.5.4.7", "L");
            oidNames.Add ("2.5.4.8", "S");
            oidNames.Add ("2.5.4.9", "STREET");
            oidNames.Add ("2.5.4.10", "O");
            oidNames.Add ("2.5.4.11", "OU");
            oidNames.Add ("2.5.4.12", "T");
            oidNames.Add ("2.5.4.17", "PostalCode");

            // A missing digital id, or one with no private key, fails at once with code 222.
            if (digitalId == null || !digitalId.HasPrivateKey ())
                throw new SecureMessageException (222, "No digital id was specified.");

            string serialNumber = digitalId.GetSerialNumber ();
            bool canMatch;
            // When neither recipientCert nor recipientCertFile is given, matching can only use the
            // digital id's serial number, so an empty serial fails with code 201. Any configured
            // recipient certificate lets construction go ahead.
            if ((recipientCert == null || recipientCert.Length == 0) && (recipientCertFile == null || recipientCertFile.Length == 0))
                canMatch = serialNumber != null && serialNumber.Length != 0;
            else
                canMatch = true;

            if (!canMatch)
                throw new SecureMessageException (201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
        }

        public void AddCertificate (DigitalId digitalId)
        {
            certificates.Add (digitalId);
        }

        public string GetContentEncryptionAlgorithm ()
        {
            return contentEncryptionAlgorithm;
        }

        public string GetKeyEncryptionAlgorithm ()
        {
            return keyEncryptionAlgorithm;
        }

        /// <summary>
        /// Changing this setting also clears randomKeyUsed.
        /// </summary>
        public void SetUseRandomKeyOnFailure (bool value)
        {
            useRandomKeyOnFailure = value;
            randomKeyUsed = false;
        }

        public bool IsRandomKeyUsed ()
        {
            return randomKeyUsed;
        }

        public void SetRequireOaep (bool value)
        {
            requireOaep = value;
        }

        /// <summary>
        /// While detection is pending, input is collected in detectBuffer. When it reaches 512
        /// bytes, the whole collection is tested once for base64 and replaces the current data.
        /// After that detectBuffer is null and detectEncoding is false, so later calls skip this
        /// step.
        /// </summary>
        public int Write (byte[] data, int offset, int count)
        {
            if (detectEncoding) {
                if (detectBuffer != null) {
                    detectBuffer.Append (data, offset, count);
                    if (detectBuffer.GetLength () < MinDetectLength)
                        return 0;

                    data = detectBuffer.ToArray ();
                    offset = 0;
                    count = data.Length;
                    detectBuffer = null;
                }

                if (Base64Util.IsBase64 (data, offset, count))
                    base64Decoder = new Base64Decoder ();

                detectEncoding = false;
            }

            if (base64Decoder != null) {
                data = base64Decoder.Decode (data, offset, count);
                offset = 0;
                count = data.Length;
            }

            // As with compressed data, bytes the parser did not consume are kept in pending and
            // put in front of the next write. The return value counts bytes consumed from the
            // combined array.
            var combined = new byte[pending.Length + count];
            Array.Copy (pending, 0, combined, 0, pending.Length);
            Array.Copy (data, offset, combined, pending.Length, count);

            int consumed = parser.Parse (combined, 0);
            pending = new byte[combined.Length - consumed];
            Array.Copy (combined, consumed, pending, 0, combined.Length - consumed);

            return consumed;
        }

        /// <summary>
        /// The decryptor is built lazily on the first content bytes, because the parser has decoded
        /// the enveloped-data header by then. Content is buffered until adding count bytes would
        /// reach 65536. The buffer plus the new data is then decrypted in one DecryptBlocks call.
        /// </summary>
        public void OnContent (byte[] data, int offset, int count)
        {
            if (decryptor == null)
                InitializeDecryptor ();

            if (bufferedCount + count < buffer.Length) {
                Array.Copy (data, offset, buffer, bufferedCount, count);
                bufferedCount += count;
            } else {
                var combined = new byte[bufferedCount + count];
                Array.Copy (buffer, 0, combined, 0, bufferedCount);
                Array.Copy (data, offset, combined, bufferedCount, count);
                DecryptBlocks (combined, 0, combined.Length);
                bufferedCount = 0;
            }
        }

        /// <summary>
        /// Returns true when at least one RDN has every attribute value appearing as a substring of
        /// issuer. An RDN with no attributes never counts. As a side effect, every call puts
        /// "TYPE=value" entries at the front of issuerName[0], so the readable name lists
        /// attributes in reverse encoded order.
        /// </summary>
        private static bool MatchIssuer (string issuer, IssuerAndSerialNumber issuerAndSerialNumber, Hashtable names, string[] issuerName)
        {
            bool matched = false;
            var rdns = (ObjectList) issuerAndSerialNumber.Issuer.Rdns.Items;

            for (int i = 0; i < rdns.Size (); i++) {
                var rdn = (RelativeDistinguishedName) rdns.Get (i);
                var attributes = (ObjectList) rdn.Attributes;
                bool allFound = attributes.Size () > 0;

                for (int j = 0; j < attributes.Size (); j++) {
                    var attribute = (AttributeTypeAndValue) attributes.Get (j);
                    string type = attribute.Type.Value;
                    string value;

                    // Values tagged 30 are read as UTF-16BE; all others use the default string
                    // conversion.
                    if (attribute.Value.Tag == 30)
                        value = TextUtil.GetString (attribute.Value.Data, "UTF-16BE");
                    else
                        value = TextUtil.GetDefaultString (attribute.Value.Data);

                    if (issuer.IndexOf (value) == -1)
                        allFound = false;

                    if (names[type] != null)
                        type = (string) names[type];

                    issuerName[0] = string.Concat (type, "=", value, issuerName[0].Length > 0 ? ", " + issuerName[0] : issuerName[0]);
                }

                matched |= allFound;
            }

            return matched;
        }

        /// <summary>
        /// Works out which certificate to match, checks the content type, the algorithm and the IV,
        /// and picks a RecipientInfo. It then unwraps the content key with RSA and creates the
        /// symmetric decryptor. Any failure, including its own SecureMessageExceptions, is rethrown
        /// as DecryptionException 192, with the inner code added to the message.
        /// </summary>
        private void InitializeDecryptor ()
        {
            string issuer = "";
            BigInt serialNumber = null;
            byte[] subjectKeyId = null;

            try {
                // An explicit recipient certificate or certificate file takes precedence. Its
                // issuer, serial (read as hex) and subject key id become the first things each
                // RecipientInfo is compared against.
                if (recipientCert != null && recipientCert.Length > 0) {
                    var cert = new DigitalId (7, recipientCert, "", "*");
                    issuer = cert.GetIssuer ();
                    serialNumber = new BigInt (cert.GetSerialNumber (), 16);
                    subjectKeyId = cert.GetSubjectKeyId ();
                } else if (recipientCertFile != null && recipientCertFile.Length > 0) {
                    var cert = new DigitalId (6, recipientCertFile, "", "*");
                    issuer = cert.GetIssuer ();
                    serialNumber = new BigInt (cert.GetSerialNumber (), 16);
                    subjectKeyId = cert.GetSubjectKeyId ();
                } else {
                    // Without an explicit recipient, the stored certificates are used. At least
                    // one of them must have a serial number or a subject key id, or matching fails
                    // with code 201.
                    bool noSerialNumbers = true;
                    bool noSubjectKeyIds = true;

                    for (int i = 0; i < certificates.Size (); i++) {
                        var cert = (DigitalId) certificates.Get (i);
                        if (noSerialNumbers)
                            noSerialNumbers = TextUtil.IsEmpty (cert.GetSerialNumber ());
                        if (noSubjectKeyIds)
                            noSubjectKeyIds = cert.GetSubjectKeyId () == null || cert.GetSubjectKeyId ().Length == 0;
                    }

                    if (noSerialNumbers && noSubjectKeyIds)
                        throw new SecureMessageException (201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
                }

                if (!(parser.ContentInfo.Content is EnvelopedData))
                    throw new SecureMessageException (193, "Data is not encrypted data!");

                var envelopedData = (EnvelopedData) parser.ContentInfo.Content;

                if (((ObjectIdentifier) envelopedData.EncryptedContentInfo.ContentType).Value != "1.2.840.113549.1.7.1")
                    throw new SecureMessageException (193, "Unrecognized encrypted content type.");

                contentEncryptionAlgorithm = envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Value;

                // Only the seven OIDs that the algorithm selection below maps to 3des, rc2, des,
                // rc4 or aes are accepted; anything else fails with code 194.
                if (!(contentEncryptionAlgorithm == "1.2.840.113549.3.7" ||
                      contentEncryptionAlgorithm == "1.2.840.113549.3.2" ||
                      contentEncryptionAlgorithm == "1.2.840.113549.3.4" ||
                      contentEncryptionAlgorithm == "1.3.14.3.2.7" ||
                      contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.2" ||
                      contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.22" ||
                      contentEncryptionAlgorithm == "2.16.840.1.101.3.4.1.42"))
                    throw new SecureMessageException (194, "Unrecognized encryption algorithm.");

                object parameters = envelopedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters;
                byte[] iv = null;

                // For 3des, des and the aes family, the parameters' contents are the IV. For rc2,
                // the parameters are re-encoded and decoded as an Rc2Parameters structure to get
                // the IV. For rc4, iv stays null.
                if (contentEncryptionAlgorithm == "1.2.840.113549.3.7" || contentEncryptionAlgorithm == "1.3.14.3.2.7" || contentEncryptionAlgorithm.StartsWith ("2.16.840.1.101.3.4.1")) {
                    iv = ((Asn1Object) parameters).Data;
                } else if (contentEncryptionAlgorithm == "1.2.840.113549.3.2") {
                    byte[] encoded = ((Asn1Object) parameters).GetEncoded ();
                    var rc2Parameters = new Rc2Parameters ();
                    rc2Parameters.Decode (encoded);
                    iv = rc2Parameters.Iv.Data;
                }

                // The aes OIDs need a 16-byte IV. All other algorithms except rc4 need an 8-byte
                // IV.
                if (contentEncryptionAlgorithm.StartsWith ("2.16.840.1.101.3.4.1") && iv.Length != 16)
                    throw new SecureMessageException (192, "Length of initialization vector must be 16.");

                if (contentEncryptionAlgorithm != "1.2.840.113549.3.4" && !contentEncryptionAlgorithm.StartsWith ("2.16.840.1.101.3.4.1") && iv.Length != 8)
                    throw new SecureMessageException (192, "Length of initialization vector must be 8.");

                if (envelopedData.RecipientInfos.GetCount () == 0)
                    throw new SecureMessageException (192, "No RecipientInfos specified!");

                KeyTransRecipientInfo recipient = null;
                int matchedIndex = -1;
                int certIndex = -1;
                string recipientList = "";

                // Each RecipientInfo is tried in order, and every one examined is reported through
                // OnRecipientInfo. The loop stops at the first one matching both serial and
                // issuer, or matching the subject key id. Examined ones that do not match are
                // added to recipientList for the error details.
                for (int i = 0; i < envelopedData.RecipientInfos.GetCount (); i++) {
                    var info = (KeyTransRecipientInfo) envelopedData.RecipientInfos.GetItem (i);
                    byte[] serialBytes = info.IssuerAndSerialNumber.SerialNumber.Data;
                    byte[] keyId = info.SubjectKeyIdentifier.Data;
                    // The serial is read as an unsigned integer, so leading zero bytes do not
                    // affect the comparison. The hex form is padded to an even length, for example
                    // "ABC" becomes "0ABC".
                    byte[] serial = new BigInt (1, serialBytes).ToByteArrayUnsigned ();
                    string serialHex = new BigInt (1, serialBytes).ToString (16).ToUpper ();
                    serialHex = serialHex.Length % 2 == 1 ? "0" + serialHex : serialHex;

                    var issuerName = new string[] { "" };
                    bool serialMatched = false;
                    bool issuerMatched = false;
                    bool keyIdMatched = false;

                    // A serial match against the explicit recipient records this RecipientInfo
                    // even if the issuer then fails to match. certIndex points at the last stored
                    // certificate.
                    if (serialNumber != null && BytesEqual (serial, serialNumber.ToByteArrayUnsigned ())) {
                        serialMatched = true;
                        issuerMatched = MatchIssuer (issuer, info.IssuerAndSerialNumber, oidNames, issuerName);
                        matchedIndex = i;
                        certIndex = certificates.Size () - 1;
                    } else if (subjectKeyId != null && subjectKeyId.Length > 0 && BytesEqual (keyId, subjectKeyId)) {
                        keyIdMatched = true;
                        matchedIndex = i;
                        certIndex = certificates.Size () - 1;
                    } else {
                        // Otherwise each stored certificate is checked, serial first and then
                        // subject key id. A serial match records the index but stops the search
                        // only when the issuer also matches. A key id match always stops the
                        // search.
                        for (int j = 0; j < certificates.Size (); j++) {
                            var cert = (DigitalId) certificates.Get (j);
                            string certSerialNumber = cert.GetSerialNumber ();

                            if (!TextUtil.IsEmpty (certSerialNumber)) {
                                serialNumber = new BigInt (certSerialNumber, 16);
                                if (BytesEqual (serial, serialNumber.ToByteArrayUnsigned ())) {
                                    serialMatched = true;
                                    matchedIndex = i;
                                    certIndex = j;
                                    issuer = cert.GetIssuer ();
                                    issuerMatched = MatchIssuer (issuer, info.IssuerAndSerialNumber, oidNames, issuerName);
                                    if (issuerMatched)
                                        break;
                                }
                            }

                            byte[] certKeyId = cert.GetSubjectKeyId ();
                            if (certKeyId != null && certKeyId.Length > 0 && BytesEqual (keyId, certKeyId)) {
                                keyIdMatched = true;
                                matchedIndex = i;
                                certIndex = j;
                                issuer = cert.GetIssuer ();
                                break;
                            }
                        }
                    }

                    // If no serial match built a readable issuer name, MatchIssuer is run here so
                    // that events and error details still show one.
                    if (TextUtil.IsEmpty (issuerName[0]))
                        issuerMatched = MatchIssuer (issuer, info.IssuerAndSerialNumber, oidNames, issuerName);

                    if (events != null)
                        events.OnRecipientInfo (issuerName[0], serialHex, contentEncryptionAlgorithm);

                    if ((serialMatched && issuerMatched) || keyIdMatched) {
                        recipient = info;
                        break;
                    }

                    recipientList = string.Concat (recipientList, "\r\nRecipient SerialNumber: ", serialHex, ";  ");
                    recipientList = string.Concat (recipientList, "Recipient Issuer: ", issuerName[0], "");
                }

                // If no RecipientInfo matched fully, the last one whose serial matched without the
                // issuer is used as a fallback.
                if (recipient == null && matchedIndex != -1)
                    recipient = (KeyTransRecipientInfo) envelopedData.RecipientInfos.GetItem (matchedIndex);

                // The full list of recipients goes to OnError. The thrown exception carries only a
                // short message.
                if (recipient == null) {
                    string details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + recipientList;
                    if (events != null)
                        events.OnError (201, details);

                    throw new SecureMessageException (201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
                }

                byte[] encryptedKey = recipient.EncryptedKey.Data;
                var keyCert = (DigitalId) certificates.Get (certIndex);
                byte[] key = null;
                bool oaep;

                keyEncryptionAlgorithm = OidUtil.GetAlgorithmName (recipient.KeyEncryptionAlgorithm.Algorithm.Value);

                // Only the two RSA OIDs are accepted. The first means plain RSA and the second
                // means RSAES-OAEP; any other fails with code 194.
                if (recipient.KeyEncryptionAlgorithm.Algorithm.Value == "1.2.840.113549.1.1.1")
                    oaep = false;
                else if (recipient.KeyEncryptionAlgorithm.Algorithm.Value == "1.2.840.113549.1.1.7")
                    oaep = true;
                else
                    throw new SecureMessageException (194, string.Concat ("Unrecognized secret key encryption algorithm (OID: ", recipient.KeyEncryptionAlgorithm.Algorithm.Value, "). Please use RSA."));

                // OAEP always goes through explicit RSA parameters from the certificate, as does
                // any key when useKeyProvider is false. OAEP hash, mask-generation hash and label
                // come from the parameters, and each stays null when absent. requireOaep rejects
                // plain RSA on either path.
                if (!useKeyProvider || oaep) {
                    RSAParameters rsaParameters = KeyUtil.GetRsaParameters (keyCert);
                    byte[] label = null;
                    string hashAlgorithm = null;
                    string maskHashAlgorithm = null;

                    if (oaep) {
                        var oaepParameters = recipient.KeyEncryptionAlgorithm.Parameters as RsaesOaepParameters;
                        if (oaepParameters != null) {
                            if (oaepParameters.HashAlgorithm != null)
                                hashAlgorithm = OidUtil.GetHashName (oaepParameters.HashAlgorithm.Algorithm.Value);

                            if (oaepParameters.MaskGenAlgorithm != null)
                                maskHashAlgorithm = OidUtil.GetHashName (oaepParameters.MaskGenAlgorithm.HashAlgorithm.Algorithm.Value);

                            if (oaepParameters.PSourceAlgorithm != null && oaepParameters.PSourceAlgorithm.Parameters != null &&
                                oaepParameters.PSourceAlgorithm.Parameters.Data != null && oaepParameters.PSourceAlgorithm.Parameters.Data.Length > 0)
                                label = oaepParameters.PSourceAlgorithm.Parameters.Data;
                        }
                    } else if (requireOaep) {
                        throw new SecureMessageException (192, "S/MIME message was not encrypted with RSAES-OAEP.");
                    }

                    try {
                        key = CryptoUtil.RsaDecrypt (rsaParameters, encryptedKey, oaep, label, hashAlgorithm, maskHashAlgorithm);
                    } catch (Exception) {
                        if (oaep || !useRandomKeyOnFailure)
                            throw;

                        int keySize = OidUtil.GetKeySize (contentEncryptionAlgorithm);
                        if (keySize < 0)
                            throw;

                        key = new byte[keySize / 8];
                        CryptoUtil.FillRandom (key);
                        randomKeyUsed = true;
                    }
                } else {
                    if (requireOaep)
                        throw new SecureMessageException (192, "S/MIME message was not encrypted with RSAES-OAEP.");

                    try {
                        key = RsaKeyDecryptor.Decrypt (encryptedKey, keyCert.GetPrivateKey (), keyCert.GetKeyPassword ());
                    } catch (Exception) {
                        if (oaep || !useRandomKeyOnFailure)
                            throw;

                        int keySize = OidUtil.GetKeySize (contentEncryptionAlgorithm);
                        if (keySize < 0)
                            throw;

                        key = new byte[keySize / 8];
                        CryptoUtil.FillRandom (key);
                        randomKeyUsed = true;
                    }
                }

                SymmetricAlgorithm algorithm = null;
                if (contentEncryptionAlgorithm == "1.2.840.113549.3.7")
                    algorithm = CryptoUtil.CreateSymmetricAlgorithm ("3des");
                else if (contentEncryptionAlgorithm == "1.2.840.113549.3.2")
                    algorithm = CryptoUtil.CreateSymmetricAlgorithm ("rc2");
                else if (contentEncryptionAlgorithm == "1.3.14.3.2.7")
                    algorithm = CryptoUtil.CreateSymmetricAlgorithm ("des");
                else if (contentEncryptionAlgorithm == "1.2.840.113549.3.4")
                    algorithm = CryptoUtil.CreateSymmetricAlgorithm ("rc4");
                else if (contentEncryptionAlgorithm.StartsWith ("2.16.840.1.101.3.4.1"))
                    algorithm = CryptoUtil.CreateSymmetricAlgorithm ("aes");

                // PKCS7 padding is removed by TransformFinalBlock in Finish, so only the final
                // block is stripped.
                CryptoUtil.SetPadding (algorithm, PaddingMode.PKCS7);
                decryptor = algorithm.CreateDecryptor (key, iv);
                // remainder is sized to one cipher block; DecryptBlocks relies on this when it
                // copies the held-back tail.
                remainder = new byte[decryptor.InputBlockSize];
            } catch (Exception ex) {
                string message = "Unable to decrypt message: " + SecureMessageException.GetMessage (ex);
                if (ex is SecureMessageException)
                    message = string.Concat (new object[] { message, " (Code ", ((SecureMessageException) ex).GetCode (), ")" });

                throw new DecryptionException (192, message);
            }
        }

        /// <summary>
        /// The order of steps matters. Any input still in the detection buffer is written, then
        /// buffered content is decrypted, the parser must be complete (447 otherwise), and the
        /// held-back final block is decrypted and written as the final output.
        /// </summary>
        public void Finish ()
        {
            // Input shorter than 512 bytes never triggered detection. detectBuffer is cleared
            // before the call, so Write runs base64 detection on this data directly instead of
            // buffering it again.
            if (detectEncoding && detectBuffer != null && detectBuffer.GetLength () > 0) {
                byte[] data = detectBuffer.ToArray ();
                detectBuffer = null;
                Write (data, 0, data.Length);
            }

            if (bufferedCount > 0)
                DecryptBlocks (buffer, 0, bufferedCount);

            if (!parser.IsComplete)
                throw new DecryptionException (447, "No more data.");

            byte[] final = EmptyArray.Bytes;
            try {
                final = decryptor.TransformFinalBlock (remainder, 0, remainderLength);
            } catch (Exception) {
                // A final-block failure is ignored only when a random key was used. In that case
                // an empty final write is sent; otherwise it fails with code 192.
                if (!randomKeyUsed)
                    throw new DecryptionException (192, "Could not decode message.");
            }

            sink.WriteData (final, 0, final.Length, true);
        }

        /// <summary>
        /// Joins the held-back remainder with the new data and decrypts all whole blocks except the
        /// last, which is kept in remainder. Example with 16-byte blocks: 16 held plus 100 new is
        /// 116 bytes, so 4 are kept and 112 are decrypted. With 16 plus 112, the total is 128, so a
        /// full 16-byte block is kept and 112 are decrypted.
        /// </summary>
        private void DecryptBlocks (byte[] data, int offset, int count)
        {
            blockBuffer.Clear ();
            blockBuffer.Append (remainder, 0, remainderLength);
            blockBuffer.Append (data, offset, offset + count);

            remainderLength = blockBuffer.GetLength () % decryptor.InputBlockSize;
            remainderLength = remainderLength > 0 ? remainderLength : decryptor.InputBlockSize;

            int length = blockBuffer.GetLength () - remainderLength;
            Array.Copy (blockBuffer.ToArray (), length, remainder, 0, remainderLength);

            var decrypted = new byte[length];
            int written = 0;
            try {
                written = decryptor.TransformBlock (blockBuffer.ToArray (), 0, length, decrypted, 0);
            } catch (Exception ex) {
                throw new DecryptionException (220, "Unknown crypto error: " + SecureMessageException.GetMessage (ex));
            }

            sink.WriteData (decrypted, 0, written, false);
        }

        /// <summary>
        /// Two null arrays count as equal. A null and a non-null array count as unequal. Otherwise
        /// the arrays must have the same length and the same bytes.
        /// </summary>
        public static bool BytesEqual (byte[] x, byte[] y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            if (x.Length != y.Length)
                return false;

            for (int i = 0; i < x.Length; i++) {
                if (x[i] != y[i])
                    return false;
            }

            return true;
        }

        internal sealed class EntryData
        {
            internal string Id;
            internal string Name;
            internal string Type;
            internal string Value;
            internal string Path;
            internal ObjectList Items;
            internal string Source;
            internal string Target;
            internal long Size;
            internal ByteBuffer Data;
            internal string Location;
            internal bool Enabled;
            internal long Offset;
            internal bool IsNew;
            internal bool IsOpen;
            internal bool IsQueued;
            internal string Group;
            internal string Description;
            internal string Key;
            internal ItemContext Context;
            internal int Status;
            internal int Index;
            internal ObjectList Headers;
            internal ObjectList Fields;
            internal ObjectList Values;
            internal string Tag;
            internal bool IsLocked;

            internal EntryData ()
            {
            }
        }
    }
}
