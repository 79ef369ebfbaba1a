/*
 * Builds and unpacks S/MIME message bodies using Windows CryptoAPI structures and handles.
 * AlgorithmNameMap converts between short algorithm names and OID strings, and SmimeEncoder does
 * the work for an owning SmimeMessage. Each public operation reads its whole input with
 * ReadStreamBytes, checks that the certificate handle or recipient list it needs is present, runs
 * the crypto call, passes the relevant bytes to the owner's ComputeDigest and writes the result to
 * the target stream. Outer headers come back either by clearing and refilling the caller's
 * EntryList or through the owner's AddTransferHeader. SignAndWrapMime and ReencryptMessage chain
 * two other operations through an in-memory buffer. State such as ContentHeader, the identities
 * and the encoding flags lives on the shared owner, so each call reads it and overwrites it.
 */
namespace Asn1Codec
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    using nsoftware.Sys.Internal.Public;
    using SystemCrypto = nsoftware.Sys.Internal.Public.SystemCrypto;

    /// <summary>
    /// Two-way lookup table between algorithm names and OID strings; several names share one OID,
    /// so a round trip does not always return the name you started with.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA5350:DoNotUseWeakCryptographicAlgorithms", Justification = "Supporting this is the purpose of this class")]
    internal sealed class AlgorithmNameMap
    {
        public const string RsaEncryptionOid = "1.2.840.113549.1.1.1";

        public const string Md2WithRsaOid = "1.2.840.113549.1.1.2";

        public const string Md4WithRsaOid = "1.2.840.113549.1.1.3";

        public const string Md5WithRsaOid = "1.2.840.113549.1.1.4";

        public const string Sha1WithRsaOid = "1.2.840.113549.1.1.5";

        public const string RsaOaepOid = "1.2.840.113549.1.1.6";

        public const string Mgf1Oid = "1.2.840.113549.1.1.8";

        public const string Md2Oid = "1.2.840.113549.2.2";

        public const string Md4Oid = "1.2.840.113549.2.4";

        public const string Md5Oid = "1.2.840.113549.2.5";

        public const string Rc2CbcOid = "1.2.840.113549.3.2";

        public const string Rc4Oid = "1.2.840.113549.3.4";

        public const string TripleDesCbcOid = "1.2.840.113549.3.7";

        public const string Rc5CbcPadOid = "1.2.840.113549.3.9";

        public const string Sha1Oid = "1.3.14.3.2.26";

        public const string DesCbcOid = "1.3.14.3.2.7";

        public const string AesOid = "2.16.840.1.101.3.4.1";

        public const string Aes128GcmOid = "2.16.840.1.101.3.4.1.6";

        public const string Aes192GcmOid = "2.16.840.1.101.3.4.1.26";

        public const string Aes256GcmOid = "2.16.840.1.101.3.4.1.46";

        public const string Aes128CbcOid = "2.16.840.1.101.3.4.1.2";

        public const string Aes192CbcOid = "2.16.840.1.101.3.4.1.22";

        public const string Aes256CbcOid = "2.16.840.1.101.3.4.1.42";

        public const string Sha256Oid = "2.16.840.1.101.3.4.2.1";

        public const string Sha384Oid = "2.16.840.1.101.3.4.2.2";

        public const string Sha512Oid = "2.16.840.1.101.3.4.2.3";

        public const string Sha224Oid = "2.16.840.1.101.3.4.2.4";

        /// <summary>
        /// Order matters: OidToName returns the first entry with a matching OID. For example,
        /// Rc2CbcOid maps back to "RC2", TripleDesCbcOid to "3DES", Aes128CbcOid to "AES" and
        /// Sha256Oid to "SHA256". OIDs with no entry here, such as the GCM, RC5, RSA-OAEP and MD4
        /// ones, pass through both lookups unchanged.
        /// </summary>
        private static AlgorithmNameMap[] entries = new AlgorithmNameMap[]
        {
            new AlgorithmNameMap("RC2", Rc2CbcOid), new AlgorithmNameMap("RC2CBC40", Rc2CbcOid), new AlgorithmNameMap("RC2CBC64", Rc2CbcOid), new AlgorithmNameMap("RC2CBC128", Rc2CbcOid), new AlgorithmNameMap("SHA1", Sha1Oid), new AlgorithmNameMap("MD2", Md2Oid), new AlgorithmNameMap("MD5", Md5Oid), new AlgorithmNameMap("MD2RSA", Md2WithRsaOid), new AlgorithmNameMap("MD4RSA", Md4WithRsaOid),
            new AlgorithmNameMap("MD5RSA", Md5WithRsaOid), new AlgorithmNameMap("SHA1RSA", Sha1WithRsaOid), new AlgorithmNameMap("RC2CBC", Rc2CbcOid), new AlgorithmNameMap("RC4", Rc4Oid), new AlgorithmNameMap("DES", DesCbcOid), new AlgorithmNameMap("3DES", TripleDesCbcOid), new AlgorithmNameMap("DESCBC", DesCbcOid), new AlgorithmNameMap("3DESCBC", TripleDesCbcOid), new AlgorithmNameMap("DES_EDE3_CBC", TripleDesCbcOid), new AlgorithmNameMap("AES", Aes128CbcOid), new AlgorithmNameMap("AESCBC128", Aes128CbcOid),
            new AlgorithmNameMap("AESCBC192", Aes192CbcOid), new AlgorithmNameMap("AESCBC256", Aes256CbcOid), new AlgorithmNameMap("SHA256", Sha256Oid), new AlgorithmNameMap("SHA-256", Sha256Oid), new AlgorithmNameMap("SHA384", Sha384Oid), new AlgorithmNameMap("SHA-384", Sha384Oid), new AlgorithmNameMap("SHA512", Sha512Oid), new AlgorithmNameMap("SHA-512", Sha512Oid), new AlgorithmNameMap("SHA224", Sha224Oid), new AlgorithmNameMap("SHA-224", Sha224Oid)
        };

        public string AlgorithmName = "";

        public string AlgorithmOid = "";

        public AlgorithmNameMap(string staticTypeName, string strOid)
        {
            this.AlgorithmName = staticTypeName;
            this.AlgorithmOid = strOid;
        }

        /// <summary>
        /// Case-sensitive exact match on the name; the first hit wins. Null, empty or unknown input
        /// is returned as is, so "sha1" comes back as "sha1" while "SHA1" becomes Sha1Oid. Callers
        /// can therefore pass either a name or an OID.
        /// </summary>
        internal static string NameToOid(string d)
        {
            if (d != null && d.Length > 0)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    if (d == entries[i].AlgorithmName)
                    {
                        return entries[i].AlgorithmOid;
                    }
                }
            }

            return d;
        }

        /// <summary>
        /// Reverse of NameToOid with the same rules: null, empty or unknown input is returned
        /// unchanged, and the earliest table entry for a shared OID supplies the name.
        /// </summary>
        internal static string OidToName(string d)
        {
            if (d != null && d.Length > 0)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    if (d == entries[i].AlgorithmOid)
                    {
                        return entries[i].AlgorithmName;
                    }
                }
            }

            return d;
        }
    }

    internal sealed partial class SmimeEncoder
    {
        /// <summary>
        /// Multicast delegate built by the event accessors below; VerifyOrDecrypt hands it to
        /// CryptoAPI as pfnGetSignerCertificate when an envelope certificate is present.
        /// </summary>
        private SystemCrypto.CryptGetSignerCertificateCallbackDelegate signerCertificateCallback;

        /// <summary>
        /// Add and remove are synchronized, so concurrent subscriptions cannot lose a
        /// Delegate.Combine or Delegate.Remove result.
        /// </summary>
        private event SystemCrypto.CryptGetSignerCertificateCallbackDelegate SignerCertificateRequested
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.signerCertificateCallback = (SystemCrypto.CryptGetSignerCertificateCallbackDelegate)Delegate.Combine(this.signerCertificateCallback, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.signerCertificateCallback = (SystemCrypto.CryptGetSignerCertificateCallbackDelegate)Delegate.Remove(this.signerCertificateCallback, value);
            }
        }

        private SmimeMessage message = null;

        public SmimeEncoder(SmimeMessage owner)
        {
            this.message = owner;
        }

        protected internal void Setup()
        {
        }

        /// <summary>
        /// Drains the adapter in 64 KiB chunks until Read returns zero or less, so an empty stream
        /// yields an empty array. IOExceptions are rethrown wrapped in OpmlException.
        /// </summary>
        public static byte[] ReadStreamBytes(StreamAdapter target)
        {
            ByteBuilder cryptSerializeByte = new ByteBuilder();
            int read = 0;
            byte[] dataToRead = new byte[65536];
            try
            {
                while ((read = target.Read(dataToRead)) > 0)
                {
                    cryptSerializeByte.AppendSegment(dataToRead, 0, read);
                }
            }
            catch (IOException te)
            {
                throw new OpmlException(te);
            }

            return cryptSerializeByte.ToArray();
        }

        protected internal void Teardown()
        {
        }

        /// <summary>
        /// Envelopes the body for every recipient certificate. The plaintext is the body's MIME
        /// headers, a blank line and the raw source. The ciphertext goes to target, and
        /// extraHeaders is replaced with the outer application/pkcs7-mime headers.
        /// </summary>
        public void EncryptEnveloped(StreamAdapter source, StreamAdapter target, EntryList additionalHeaders, EntryList extraHeaders)
        {
            this.EnsureRecipientCertificates();

            EntryList bodyHeaders = additionalHeaders.Clone() as EntryList;

            // With no caller headers the inner part defaults to 8-bit ISO-8859-1 plain text, so
            // the decrypted entity is still valid MIME.
            if (bodyHeaders.GetCount() == 0)
            {
                bodyHeaders.Add(new TextAccumulator("Content-Type", "text/plain; charset=\"iso-8859-1\""));
                bodyHeaders.Add(new TextAccumulator("Content-Transfer-Encoding", "8bit"));
            }

            // Header block, then CRLF, then body: the bytes that get encrypted and digested form a
            // complete MIME entity.
            byte[] attachment = new ByteBuilder()
                .Append(BufferHelper.ToAsciiBytes(this.message.BuildHeaderBlock(bodyHeaders)))
                .Append(SessionBase.CrLfBytes)
                .Append(ReadStreamBytes(source))
                .ToArray();

            byte[] result = this.EncryptForRecipients(attachment);
            // The digest is computed over the plaintext entity, not over the ciphertext in result.
            this.message.ComputeDigest(attachment);
            attachment = null;

            this.message.ContentHeader = this.message.BuildHeaderBlock(bodyHeaders);
            // The caller's list is cleared first, so any outer headers it held before are dropped.
            extraHeaders.Clear();
            extraHeaders.Add(new TextAccumulator("Mime-Version", "1.0"));
            extraHeaders.Add(new TextAccumulator("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\""));

            if (this.message.ApplyBase64Encoding)
            {
                extraHeaders.Add(new TextAccumulator("Content-Transfer-Encoding", "base64"));
            }

            extraHeaders.Add(new TextAccumulator("Content-Disposition", "attachment; filename=\"smime.p7m\""));

            // The output passes through BufferHelper.e exactly when the base64
            // Content-Transfer-Encoding header was added above, keeping the header and the bytes
            // in agreement.
            if (this.message.ApplyBase64Encoding)
            {
                target.WriteBytes(BufferHelper.e(result, 0, result.Length));
            }
            else
            {
                target.WriteBytes(result);
            }
        }

        /// <summary>
        /// Signs the body read from c and writes it to d, either as a detached multipart/signed
        /// message (IncludeSigningCertificate set) or as an opaque application/pkcs7-mime
        /// signed-data blob whose outer headers replace k. f only decides whether part 0 gets
        /// default headers.
        /// </summary>
        public void SignMessage(StreamAdapter c, StreamAdapter d, EntryList f, EntryList k)
        {
            EnsureSigningIdentity();

            MimeMultipartWriter cmsg = (MimeMultipartWriter)this.message.MimeWriter;

            cmsg.RunAction(5);
            cmsg.SetCharset("");

            // The writer is reset to exactly two parts: part 0 holds the signed content and part 1
            // the signature.
            cmsg.GetPartsList().Clear();
            cmsg.GetPartsList().Add(new MimePart());
            cmsg.GetPartsList().Add(new MimePart());

            EntryList bodyHeaders = f.Clone() as EntryList;

            // With no caller headers, part 0 becomes ISO-8859-1 plain text. Otherwise it takes its
            // header text from the owner message's header text, not from f.
            if (bodyHeaders.GetCount() == 0)
            {
                cmsg.GetPart(0).SetTransferEncodingIndex(0);
                cmsg.GetPart(0).SetMediaType("text/plain");
                cmsg.GetPart(0).ParseContentTypeParams("charset=\"iso-8859-1\"");
            }
            else
            {
                cmsg.GetPart(0).SetTransferEncodingIndex(3);
                cmsg.GetPart(0).LoadHeaderText(this.message.GetMessageHeaderText());
            }

            this.message.ContentHeader = cmsg.GetPart(0).GetHeaderText();

            byte[] uvpy;

            // Detached path: the writer serializes the whole multipart message with an empty
            // signature part, and the signed bytes are cut out of that serialization. The hashed
            // bytes are then byte-for-byte what the recipient sees between the boundaries.
            if (this.message.IncludeSigningCertificate)
            {
                cmsg.SetBoundaryText("boundary");

                string hashAlgo = "";

                // The micalg parameter follows DigestAlgorithm; any OID not listed here leaves it
                // off the Content-Type.
                if (this.message.DigestAlgorithm == AlgorithmNameMap.Sha1Oid)
                {
                    hashAlgo = "; micalg=sha1";
                }
                else if (this.message.DigestAlgorithm == AlgorithmNameMap.Md5Oid)
                {
                    hashAlgo = "; micalg=md5";
                }
                else if (this.message.DigestAlgorithm == AlgorithmNameMap.Sha256Oid)
                {
                    hashAlgo = "; micalg=sha-256";
                }
                else if (this.message.DigestAlgorithm == AlgorithmNameMap.Sha384Oid)
                {
                    hashAlgo = "; micalg=sha-384";
                }
                else if (this.message.DigestAlgorithm == AlgorithmNameMap.Sha512Oid)
                {
                    hashAlgo = "; micalg=sha-512";
                }
                else if (this.message.DigestAlgorithm == AlgorithmNameMap.Sha224Oid)
                {
                    hashAlgo = "; micalg=sha-224";
                }

                cmsg.SetCurrentContentId("multipart/signed; protocol=\"application/pkcs7-signature\"" + hashAlgo);

                // Part 0's body is the raw input, read only here on this path; the opaque path
                // reads it separately below.
                cmsg.GetPart(0).SetBody(ReadStreamBytes(c));

                // Empty placeholder body: its position is later replaced by the real signature,
                // relying on nothing lying between it and the closing delimiter.
                cmsg.GetPart(1).SetBody(SessionBase.EmptyBytes);

                if (this.message.Base64Disabled)
                {
                    cmsg.GetPart(1).SetTransferEncodingIndex(4);
                }
                else
                {
                    cmsg.GetPart(1).SetTransferEncodingIndex(2);
                }

                cmsg.GetPart(1).SetMediaType("application/pkcs7-signature");
                cmsg.GetPart(1).ParseContentTypeParams("name=\"smime.p7s\"");
                cmsg.GetPart(1).SetDisposition("attachment; filename=\"smime.p7s\"");

                // After this action GetCurrentPartBytes is used as the full serialized message,
                // which the boundary search below depends on.
                cmsg.RunAction(4);

                ByteBuilder tempArrOut = new ByteBuilder();
                tempArrOut.Assign(cmsg.GetCurrentPartBytes());

                byte[] output1 = BufferHelper.ToAsciiBytes(cmsg.GetCurrentBoundary());

                // FindFirst returns the start of the boundary text after its leading dashes, so
                // adding the boundary length and 2 skips that text and its CRLF to reach part 0's
                // first header byte.
                int idx1 = tempArrOut.FindFirst(output1) + cmsg.GetCurrentBoundary().Length + 2; // Start after LF
                // The second boundary occurrence is preceded by CRLF and "--", so subtracting 4
                // ends the signed range at the last byte of part 0's body.
                int lastpos = tempArrOut.FindFrom(output1, idx1) - 2 - 2; // End before \r\n--

                uvpy = (byte[])tempArrOut.Slice(idx1, lastpos);
            }
            else
            {
                uvpy = new ByteBuilder()
                    .Append(BufferHelper.ToAsciiBytes(cmsg.GetPart(0).GetHeaderText()))
                    .Append(SessionBase.CrLfBytes)
                    .Append(ReadStreamBytes(c))
                    .ToArray();
            }

            // Opaque path: the signed bytes are part 0's header text, a blank line and the body.
            this.message.ComputeDigest(uvpy);

            byte[] oid = null;
            // A precomputed digest from OutputData is passed only when HashAlgorithmId and
            // DigestAlgorithm name the same hash (1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384,
            // 6 SHA-512). Any other pairing passes null.
            if (this.message.HashAlgorithmId == 1 && this.message.DigestAlgorithm ==
                "1.3.14.3.2.26")
            {
                oid = this.message.OutputData;
            } /* SHA-1 */
            else if (this.message.HashAlgorithmId == 2 && this.message.DigestAlgorithm ==
                "1.2.840.113549.2.5")
            {
                oid = this.message.OutputData;
            } /* MD-5 */
            else if (this.message.HashAlgorithmId == 4 && this.message.DigestAlgorithm ==
                "2.16.840.1.101.3.4.2.1")
            {
                oid = this.message.OutputData;
            } /* SHA-256 */
            else if (this.message.HashAlgorithmId == 5 && this.message.DigestAlgorithm ==
                "2.16.840.1.101.3.4.2.2")
            {
                oid = this.message.OutputData;
            } /* SHA-384 */
            else if (this.message.HashAlgorithmId == 6 && this.message.DigestAlgorithm ==
                "2.16.840.1.101.3.4.2.3")
            {
                oid = this.message.OutputData;
            } /* SHA-512 */
            else if (this.message.HashAlgorithmId == 3 && this.message.DigestAlgorithm ==
                "2.16.840.1.101.3.4.2.4")
            {
                oid = this.message.OutputData;
            } /* SHA-224 */

            byte[] signedBytes = (byte[])MimeMessageBuilder.SignMessage(
                uvpy,
                oid,
                this.message.SigningIdentity.Ts(),
                this.message.ProcessInParts,
                BufferHelper.ToAsciiBytes(this.message.DigestAlgorithm),
                this.message.IncludeSigningCertificate,
                516,
                617);

            // Splices the signature into the serialized multipart message in place of the empty
            // part 1 body.
            if (this.message.IncludeSigningCertificate)
            {
                ByteBuilder tempArr = new ByteBuilder();
                tempArr.Assign(cmsg.GetCurrentPartBytes());

                // The cut length, boundary length plus 8, equals the closing delimiter "\r\n--" +
                // boundary + "--\r\n" appended two lines down. With an 8-character boundary, 16
                // bytes are removed and 16 are added back after the signature.
                tempArr.RemoveFrom(cmsg.GetCurrentPartBytes().Length - cmsg.GetCurrentBoundary().Length - 8);

                // The detached path chooses the encoding from Base64Disabled, while the opaque
                // path below uses ApplyBase64Encoding, which matches part 1's transfer-encoding
                // setting above.
                tempArr.Append(this.message.Base64Disabled ? signedBytes : BufferHelper.e(signedBytes, 0, signedBytes.Length));
                tempArr.Append(BufferHelper.ToAsciiBytes("\r\n--" + cmsg.GetCurrentBoundary() + "--\r\n"));

                d.WriteBytes(tempArr.ToArray());

                // The multipart's own top-level headers go to the owner rather than into k, which
                // stays untouched on this path.
                this.message.AddTransferHeader(cmsg.GetCurrentPartValue());
            }
            else
            {
                // The caller's list is replaced with the outer signed-data headers, with the
                // base64 line present exactly when the output is passed through BufferHelper.e.
                k.Clear();
                k.Add(new TextAccumulator("Mime-Version", "1.0"));
                k.Add(new TextAccumulator("Content-Type", "application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\""));

                if (this.message.ApplyBase64Encoding)
                {
                    k.Add(new TextAccumulator("Content-Transfer-Encoding", "base64"));
                }

                k.Add(new TextAccumulator("Content-Disposition", "attachment; filename=\"smime.p7m\""));

                if (this.message.ApplyBase64Encoding)
                {
                    d.WriteBytes(BufferHelper.e(signedBytes, 0, signedBytes.Length));
                }
                else
                {
                    d.WriteBytes(signedBytes);
                }
            }
        }

        /// <summary>
        /// Signs, then envelopes: SignMessage is forced into opaque mode and writes to memory, and
        /// that blob becomes the plaintext for EncryptEnveloped. The signed-data headers it
        /// produced serve as the inner body headers.
        /// </summary>
        public void SignAndWrapMime(StreamAdapter c, StreamAdapter d, EntryList f, EntryList k)
        {
            bool originalIsMultipart = this.message.IncludeSigningCertificate;
            // Opaque signing is needed so the inner entity is one self-contained pkcs7-mime blob;
            // the caller's setting is restored right after signing.
            this.message.IncludeSigningCertificate = false;

            Stream signingSource = new MemoryStream();
            EntryList signingSourceExtraHeaders = new EntryList();
            this.SignMessage(c, (StreamAdapter)signingSource, f, signingSourceExtraHeaders);
            this.message.IncludeSigningCertificate = originalIsMultipart;

            this.message.ContentHeader = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";

            if (this.message.ApplyBase64Encoding)
            {
                this.message.ContentHeader += "Content-Transfer-Encoding: base64\r\n";
            }

            this.message.ContentHeader += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";

            // Rewinds the buffer SignMessage just wrote, so EncryptEnveloped reads it from the
            // start instead of at end of stream.
            signingSource.Position = 0L;

            this.EncryptEnveloped(
                (StreamAdapter)signingSource,
                d,
                signingSourceExtraHeaders,
                k);
        }

        /// <summary>
        /// Despite its name, this reads the whole input, normalizes it, decrypts it with the
        /// signing identity's certificate store, and writes the result through WriteContent, which
        /// splits off any leading headers. Fails with code 222 when no signing identity is loaded.
        /// </summary>
        public void EncryptToCertStore(StreamAdapter c, StreamAdapter d, EntryList f, EntryList k)
        {
            EnsureSigningIdentity();

            byte[] payload = ReadStreamBytes(c);

            MemoryStream encArray = new MemoryStream();

            DecryptWithCertStore(NormalizeBase64(payload), encArray);

            // The digest covers the raw input as received, not the decrypted output.
            this.message.ComputeDigest(payload);

            this.WriteContent(encArray.ToArray(), (Stream)d);
        }

        /// <summary>
        /// Parses the input as MIME. A single-part message is treated as opaque signed data,
        /// verified, and its embedded content extracted. A multipart message is treated as
        /// detached: the signature in part 1 is checked against part 0's headers and data. The
        /// content goes to d, with any leading headers split off by WriteContent.
        /// </summary>
        public void VerifyOrDecrypt(StreamAdapter c, StreamAdapter d, EntryList f, EntryList k)
        {
            int tempOutPutLen = 0;

            uint failIfZeroInt = 0;

            MimeMultipartWriter cmsg = (MimeMultipartWriter)this.message.MimeWriter;

            SMIMECryptProv lxi =
                new SMIMECryptProv(
                    this.message.CspName,
                    4026531840u);

            IntPtr pCertContext = IntPtr.Zero;
            byte[] content = ReadStreamBytes(c);

            try
            {
                CRYPT_VERIFY_MESSAGE_PARA cryptVerifyMsgPara = default(CRYPT_VERIFY_MESSAGE_PARA);
                cryptVerifyMsgPara.cbSize = SocketInterruptedException.GetMarshalSize<object>((object)cryptVerifyMsgPara, 10, 89);
                cryptVerifyMsgPara.dwMsgAndCertEncodingType = 65537;
                cryptVerifyMsgPara.hCryptProv = BufferedCodec.DerefHandle<SMIMECryptProv>(lxi, 42, ':');

                // With an envelope certificate present, the callback and its handle let
                // verification look up the signer. Otherwise EnvelopeIdentity is replaced with an
                // empty holder and no callback is given.
                if (this.HasSignerCertificate())
                {
                    cryptVerifyMsgPara.pfnGetSignerCertificate = this.signerCertificateCallback;

                    cryptVerifyMsgPara.pvGetArg = this.message.EnvelopeIdentity.Ts();
                }
                else
                {
                    this.message.EnvelopeIdentity = new CertificateHolder();
                    cryptVerifyMsgPara.pfnGetSignerCertificate = null;
                    cryptVerifyMsgPara.pvGetArg = IntPtr.Zero;
                }

                // The handle taken here is freed in the finally block whenever it is nonzero, on
                // success and on exception alike.
                pCertContext = this.message.EnvelopeIdentity.Ts();

                cmsg.RunAction(5);
                cmsg.SetCurrentPartBytes(content);
                cmsg.SetCurrentPartValue(this.message.GetMessageHeaderText());

                // The input is loaded as the writer's current part along with the owner's header
                // text before parsing, so the part count below reflects the parsed message.
                cmsg.RunAction(2);

                // One part or none means no separate signature part exists, so the signature must
                // be embedded in the content.
                if (cmsg.GetPartCount() <= 1)
                {
                    content = EnsureBase64(content);

                    // The first call passes no output buffer; the length it leaves in
                    // tempOutPutLen sizes jxI for the second call, which performs the check again
                    // and fills the buffer.
                    if (!VerifyStream.VerifyMessageSignature(ref cryptVerifyMsgPara, failIfZeroInt, content, ref tempOutPutLen, pCertContext, 719, '\u02EA'))
                    {
                        throw new OpmlException(NameValidator.k('\u0328', 821), "Error Validating Signature.");
                    }

                    byte[] jxI = new byte[tempOutPutLen];
                    if (!ChaChaEncryptor.c(ref cryptVerifyMsgPara, failIfZeroInt, content, jxI, tempOutPutLen, pCertContext, 120, 'o'))
                    {
                        throw new OpmlException(NameValidator.k('\u02F3', 750), "Error Validating Signature.");
                    }

                    // Copies only tempOutPutLen bytes, the length left after the second call, so
                    // any unused tail of jxI is dropped.
                    content = new byte[tempOutPutLen];
                    Array.Copy(jxI, 0, content, 0, tempOutPutLen);

                    this.message.ComputeDigest(content);
                    this.WriteContent(content, (Stream)d);
                }
                else
                {
                    // Rebuilds the signed entity as header text, CRLF and data, the same shape
                    // SignMessage hashes on its opaque path.
                    byte[] sign =
                        new ByteBuilder().Assign(BufferHelper.ToAsciiBytes(cmsg.GetPart(0).GetHeaderText()))
                            .Append(SessionBase.CrLfBytes)
                            .Append((byte[])cmsg.GetPartData(0))
                            .ToArray();

                    tempOutPutLen = sign.Length; // Detached

                    byte[] sBytes =
                        (byte[])cmsg.GetPart(1).GetBody();

                    // A detached check only confirms the signature; the output is the rebuilt
                    // entity itself, copied in full because tempOutPutLen was set to its length.
                    if (!SignatureCheck.VerifyDetachedSignature(ref cryptVerifyMsgPara, failIfZeroInt, sBytes, sign, tempOutPutLen, pCertContext, '\u02F4', 695))
                    {
                        throw new OpmlException(NameValidator.k('\u02AC', 689), "Error Validating Detached Signature.");
                    }

                    content = new byte[tempOutPutLen];

                    Array.Copy(sign, 0, content, 0, tempOutPutLen);

                    this.message.ComputeDigest(content);
                    this.WriteContent(content, (Stream)d);
                }

                this.message.EnvelopeIdentity.x(pCertContext);
            }
            finally
            {
                // The provider is released on every exit, including when verification throws.
                lxi.Release();

                if (pCertContext != IntPtr.Zero)
                {
                    WinSSL.CertFreeCertificateContext(pCertContext);
                }
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct KeyBuffers
        {
            internal uint[] First;

            internal uint[] Second;
        }

        /// <summary>
        /// Runs EncryptToCertStore into a memory buffer, then VerifyOrDecrypt on that buffer, so
        /// the second step sees the first step's output.
        /// </summary>
        public void ReencryptMessage(StreamAdapter c, StreamAdapter d, EntryList f, EntryList k)
        {
            StreamBuffer lxT = new StreamBuffer();

            EntryList lxt = new EntryList();

            EncryptToCertStore(c, lxT, f, lxt);

            StreamAdapter temp = new ByteStream2(lxT.ToBytes());
            VerifyOrDecrypt(temp, d, lxt, k);
        }

        /// <summary>
        /// Builds one certificate handle per recipient entry, in list order, and encrypts c for all
        /// of them with the owner's CipherAlgorithm and KeyBits. Entries whose P() is null or empty
        /// contribute a zero handle.
        /// </summary>
        private byte[] EncryptForRecipients(byte[] c)
        {
            SMIMECryptProv lxM =
                new SMIMECryptProv(
                    this.message.CspName);

            IntPtr[] fCspPub =
                new IntPtr[this.message.RecipientCertificates.GetCount()];

            for (int i = 0; i < this.message.RecipientCertificates.GetCount(); i++)
            {
                CertificateHolder recipient = (CertificateHolder)this.message.RecipientCertificates.GetItem(i);

                if (recipient.P() != null && recipient.P().Length > 0)
                {
                    byte[] pBinary = recipient.P();

                    ByteBuilder crypsbwy = new ByteBuilder().Assign(pBinary);

                    byte[] begIdx = BufferHelper.ToAsciiBytes("-----BEGIN CERTIFICATE-----");
                    // PEM armour is stripped only when both the BEGIN and the END markers are
                    // found; the slice keeps the text between the end of the BEGIN line and the
                    // start of the END line.
                    int i1v = crypsbwy.FindFirst(begIdx);

                    if (i1v != -1)
                    {
                        byte[] endIdx = BufferHelper.ToAsciiBytes("-----END CERTIFICATE-----");
                        int ni6 = crypsbwy.FindFirst(endIdx);

                        if (ni6 != -1)
                        {
                            pBinary =
                                (byte[])crypsbwy.Slice(i1v + begIdx.Length, ni6);
                        }
                    }

                    // Bytes with no value above 127 are treated as text and passed through
                    // ToBase64 before the handle is created; bytes containing any high value are
                    // used as they are.
                    bool isCertBin = HasNonAsciiBytes(pBinary);
                    if (!isCertBin)
                    {
                        pBinary =
                            ToBase64(pBinary);
                    }

                    fCspPub[i] =
                        XCD.P(65537,
                        pBinary,
                        pBinary.Length,
                        46,
                        99);

                    // A zero handle aborts the whole encryption with code 10280, including the
                    // error value in hex.
                    if (fCspPub[i] == IntPtr.Zero)
                    {
                        int lastError = NameValidator.k('\u015D', 320);
                        throw new OpmlException(10280,
                            " Error " + lastError.ToString("x") + ".");
                    }
                }
                else
                {
                    fCspPub[i] = IntPtr.Zero;
                }
            }

            // The algorithm is passed as ASCII bytes of the owner's CipherAlgorithm string, which
            // can be an OID or a table name.
            var output = SystemCrypto.EncryptData(
                BufferHelper.ToAsciiBytes(message.CipherAlgorithm),
                c,
                fCspPub,
                message.KeyBits,
                lxM);
            return (byte[])output;
        }

        /// <summary>
        /// Opens a certificate store from the signing identity's data and decrypts c with it,
        /// writing the plaintext to d. Code 271 is thrown when the store handle is zero.
        /// </summary>
        private void DecryptWithCertStore(byte[] c, Stream d)
        {
            CertStore certStore = new CertStore();

            certStore.SendBytes(this.message.SigningIdentity.r(), this.message.SigningIdentity.c(), this.message.SigningIdentity.o());
            IntPtr win32CryptoMstore = certStore.GetSyncRoot();

            if (win32CryptoMstore == IntPtr.Zero)
            {
                throw new OpmlException(271, "Error opening certificate store.");
            }

            try
            {
                byte[] si8 =
                    (byte[])JwsContext.DecryptBytes(c, win32CryptoMstore, '\u02D2', 660);

                d.Write(si8, 0, si8.Length);
            }
            finally
            {
                // Disconnects on every path after a successful open; the zero-handle case throws
                // before the try and never reaches here.
                certStore.Disconnect();
            }
        }

        private IntPtr ReturnSignerCertificate(IntPtr hModule, uint ordinal, IntPtr pszProcName, IntPtr pvReserved)
        {
            var result = hModule;

            return result;
        }

        /// <summary>
        /// Returns true at the first byte above 127; an empty array gives false.
        /// </summary>
        internal static bool HasNonAsciiBytes(byte[] c)
        {
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] > 127)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks at no more than the first 5000 bytes. Any byte outside 43–122 other than space,
        /// CR, LF or tab means binary, and the input is returned unchanged. Otherwise the whole
        /// array goes through ToBase64. For example, a 0x00 or 0x80 anywhere in that window keeps
        /// the input as is, while an empty array goes to ToBase64.
        /// </summary>
        internal static byte[] EnsureBase64(byte[] c)
        {
            int bLength = 5000;

            if (c.Length < 5000)
            {
                bLength = c.Length;
            }

            for (int i = 0; i < bLength; i++)
            {
                // The allowed set covers '+', '/', digits, '=', letters and whitespace, but also
                // rejects '!' through '*' and every byte above 'z'.
                if (!((c[i] >= 43 || c[i] == 32 || c[i] == 13 || c[i] == 10 || c[i] == 9) && c[i] <= 122))
                {
                    return c;
                }
            }

            return ToBase64(c);
        }

        /// <summary>
        /// Feeds c as the codec's output bytes, runs operation 1 and returns the codec's input
        /// bytes; ToBase64Range below runs the opposite direction with operation 2 over a
        /// sub-range.
        /// </summary>
        internal static byte[] ToBase64(byte[] c)
        {
            TextCodec2 r30 = new TextCodec2(null, new object());
            r30.SetOutputBytes(c);
            r30.SetProgressState(1);
            r30.RunOperation(1);

            byte[] output = (byte[])r30.GetInputBytes();

            return output;
        }

        internal static byte[] ToBase64Range(byte[] c, int d, int f)
        {
            TextCodec2 lxL = new TextCodec2(null, new object());
            lxL.SetInputBytesRange(c, d, f);
            lxL.SetProgressState(1);
            lxL.RunOperation(2);

            byte[] png = (byte[])lxL.GetOutputBytes();

            return png;
        }

        /// <summary>
        /// Throws code 222 when the signing identity has no native handle; it guards every path
        /// that signs or opens the signing store.
        /// </summary>
        private void EnsureSigningIdentity()
        {
            if (this.message.SigningIdentity.Ts() == IntPtr.Zero)
            {
                throw new OpmlException(222, "The digital id could not be found.");
            }
        }

        /// <summary>
        /// Only the first recipient is checked. Later entries with no bytes are not rejected here
        /// and get a zero handle in EncryptForRecipients.
        /// </summary>
        private void EnsureRecipientCertificates()
        {
            if (((CertificateHolder)this.message.RecipientCertificates.GetItem(0)).P() == null)
            {
                throw new OpmlException(199, "The encryption certificate(s) could not be found.");
            }
        }

        /// <summary>
        /// False when there is no envelope identity or it holds a zero handle; VerifyOrDecrypt uses
        /// this to decide whether to supply the signer callback.
        /// </summary>
        private bool HasSignerCertificate()
        {
            if (message.EnvelopeIdentity == null)
            {
                return false;
            }

            return message.EnvelopeIdentity.Ts() != IntPtr.Zero;
        }

        /// <summary>
        /// Splits c at its first blank line: the text before it goes to the owner as transfer
        /// headers, and only the rest is written to d. With no blank line the whole buffer is
        /// written and no headers are added.
        /// </summary>
        private void WriteContent(byte[] c, Stream d)
        {
            int startIdx;

            ByteBuilder tempOut = new ByteBuilder();
            tempOut.Assign(c);

            startIdx = tempOut.FindFirst(SessionBase.DoubleCrLfBytes);

            if(startIdx == -1)
            {
                startIdx = 0;
            }
            else
            {
                // Skips the four CRLFCRLF bytes. For "A: b\r\n\r\nbody" the match is at 4, so the
                // body starts at 8 and the header slice runs to 6, "A: b\r\n", keeping the last
                // header's CRLF.
                startIdx += 4;
            }

            if(startIdx >= 2)
            {
                this.message.AddTransferHeader(
                    BufferHelper.Uk(
                        tempOut.Slice(0,
                        startIdx - 2)));
            }

            byte[] buffer = (byte[])tempOut.SliceFrom(
                startIdx);
            d.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Uses the same 5000-byte scan as EnsureBase64, but binary input goes through
        /// BufferHelper.e and text-like input through BufferHelper.Y, so the result is always a
        /// processed array, never the input itself.
        /// </summary>
        internal static byte[] NormalizeBase64(byte[] c)
        {
            int bLength = 5000;

            if (c.Length < 5000)
            {
                bLength = c.Length;
            }

            for (int i = 0; i < bLength; i++)
            {
                if (!((c[i] >= 43 || c[i] == 32 || c[i] == 13 || c[i] == 10 || c[i] == 9) && c[i] <= 122))
                {
                    return (byte[])BufferHelper.e(c);
                }
            }

            return (byte[])BufferHelper.Y(c);
        }
    }
}
