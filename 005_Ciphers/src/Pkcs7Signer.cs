/*
 * Reads a PKCS#7 certificate bundle and can write one. The bundle comes from bytes or, for store
 * type 11, from a file, and may be PEM text or binary. Each certificate it holds becomes a
 * SignerEntry in the inherited Entries list. LoadKeyBytes then picks one entry by subject or raw
 * bytes, fills an EntryMetadata from it, and sets the inherited Subject and RawKeyData.
 * CreateEmptyBlob and AppendCertificate build a new signed-data blob. SelectCertificateBytes picks
 * the end certificate of a loaded chain.
 */
namespace Ciphers
{
    using System;
    using System.Collections;
    using System.Net.Mail;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    internal sealed class Pkcs7Signer : CertificateStore2, IRemoteStore
    {
        protected internal Pkcs7Signer() { }

        public override void WriteEntry(int storeType, byte[] data, string password)
        {
            // For store type 11, data holds an encoded file path rather than the blob itself, and
            // the file's bytes replace data before any parsing.
            if (storeType == 11)
            {
                Asn1Codec.FileItem file = new Asn1Codec.FileItem(Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(data));
                if (!file.IsAccessible())
                    throw new CodecException(303, "Could not open file (" + file.GetDirectoryName() + ").");

                ByteBuffer contents = new ByteBuffer();
                byte[] buffer = new byte[BufferSize64KAlt];
                int read;

                try
                {
                    StreamWrapper reader = new ByteStreamReader(file);
                    // Reads 64K chunks into the growing buffer until Read returns zero or less.
                    while ((read = reader.Read(buffer)) > 0)
                        contents.n(buffer, 0, read);
                    reader.Flush();
                }
                catch (Exception)
                {
                    // Any failure while reading becomes error 305, and the original exception is
                    // dropped.
                    throw new CodecException(305, "Could not read file (" + file.GetDirectoryName() + ").");
                }

                data = contents.B();
            }

            byte[] beginMarker = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----");
            byte[] endMarker = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----END PKCS7-----");
            // Only input that starts with the BEGIN marker is treated as PEM. Anything else goes
            // to LoadCertificates unchanged, as binary.
            if (ByteBuffer.A(beginMarker, 0, data, 0, beginMarker.Length))
            {
                int start;
                // Skips the CR (13) and LF (10) bytes after the 21-byte marker. For "-----BEGIN
                // PKCS7-----\r\nMII…", start ends at 23, the first Base64 character.
                for (start = beginMarker.Length;
                    start < data.Length && (data[start] == 13 || data[start] == 10);
                    start++)
                    ;
                // A negative result means the END marker is missing, which is error 0.
                int end = ByteBuffer.P(data, endMarker);
                if (end < 0)
                    throw new CodecException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");

                // Steps back over the line break before the END marker so that end is the index of
                // the last Base64 byte, inclusive, which is why the length below adds 1. Line
                // breaks inside the Base64 body are left for the decoder.
                for (end--; end >= 0 && (data[end] == 13 || data[end] == 10); end--)
                    ;
                data = Asn1Codec.PemEncodingHelper.DecodeBase64Bytes(Asn1Codec.PemEncodingHelper.CopyRange(data, start, end - start + 1));
            }

            // Entries are appended, so calling WriteEntry again adds to the certificates already
            // loaded.
            LoadCertificates(data);
        }

        /// <summary>
        /// Parses the blob as a ContentInfo and rejects it with error 271 unless its inner content
        /// is signed data. Each certificate in that signed data becomes a SignerEntry, and its
        /// Fingerprint is set to the certificate's subject string.
        /// </summary>
        private void LoadCertificates(byte[] blob)
        {
            ContentInfo info = new ContentInfo();
            info.ReadExact(blob);

            if (!(info.Recipients.Inner is SignedDataSequence)) throw new CodecException(271, "Blob is not a correct PKCS7 structure.");

            SignedDataSequence signedData = (SignedDataSequence)info.Recipients.Inner;
            for (int index = 0; index < signedData.Certificates.n(); index++)
            {
                SignerEntry entry = new SignerEntry();
                entry.Certificate = (CertificateChoice)signedData.Certificates.M(index);
                entry.Fingerprint = CertificateStore2.GetSubject(entry.Certificate);
                FinallyElement.AppendItem<object, System.Collections.ArrayList>(Entries, entry, 152, 'Ý');
            }
        }

        /// <summary>
        /// Scans every entry with no early exit, so a later match replaces an earlier one. With
        /// "*", the last entry wins. Matching is tried in order: exact subject ignoring case, then
        /// normalized DN ignoring case, then the fallback text comparison, then equal raw bytes. If
        /// nothing matches, error 272 is thrown.
        /// </summary>
        public override EntryMetadata LoadKeyBytes(string subject, byte[] rawData)
        {
            SignerEntry match = null;
            for (int index = 0; index < Entries.Y(); index++)
            {
                SignerEntry entry = (SignerEntry)Entries.x(index);
                string entrySubject = CertificateStore2.GetSubject(entry.Certificate);

                if (ObjectStack.AreStringsEqual<string, string>(subject, "*", 216, 166))
                {
                    match = entry;
                    continue;
                }
                if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(entrySubject, subject)
                    || Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(CertificateHelper.NormalizeDnString(entrySubject), CertificateHelper.NormalizeDnString(subject)))
                {
                    match = entry;
                    continue;
                }
                // This looser comparison counts only while no earlier entry has matched, so it
                // never overrides a stricter match.
                if (match == null
                    && (CatchKeyword.CompareText<string, string>(CsvWriter.TransformValue<string>(entrySubject, 256, 282), CsvWriter.TransformValue<string>(subject, 698, 672), 156, 168) > -1
                        || CatchKeyword.CompareText<string, string>(CsvWriter.TransformValue<string>(CertificateHelper.NormalizeDnString(entrySubject), 113, 107), CertificateHelper.NormalizeDnString(CsvWriter.TransformValue<string>(subject, 982, 972)), 207, 251) > -1))
                {
                    match = entry;
                    continue;
                }
                if (Asn1Codec.PemEncodingHelper.BytesEqual(rawData, this.GetRawData(entry.Certificate)))
                {
                    match = entry;
                    continue;
                }
            }

            // The setter names do not describe what they receive. For example, SetName gets the
            // valid-from value and SetComment the valid-to value.
            EntryMetadata result = new EntryMetadata();
            if (match != null)
            {
                Subject = CertificateStore2.GetSubject(match.Certificate);
                byte[] raw = this.GetRawData(match.Certificate);

                result.SetPayload(raw);
                result.SetName(this.GetValidFrom(match.Certificate));
                result.SetComment(GetValidTo(match.Certificate));
                result.SetSettings(this.GetExtensions(match.Certificate));
                result.SetPath(GetIssuer(match.Certificate));
                result.SetLocation(match.Fingerprint);
                result.SetTitle(base.GetSerialNumberHex(match.Certificate));
                result.SetRevision(GetVersionNumber(match.Certificate));
                result.SetHash(GetSubjectKeyHash(match.Certificate));
                result.SetOwner(this.GetThumbprint(match.Certificate));
                result.SetCategory(Subject);
                // The MD5, SHA1 and SHA256 digests are all taken over the same raw certificate
                // bytes.
                result.SetVersion(CertificateHelper.ComputeKeyHash("MD5", raw));
                result.SetSignature(CertificateHelper.ComputeKeyHash("SHA1", raw));
                result.SetKeyword(CertificateHelper.ComputeKeyHash("SHA256", raw));
                result.SetTags(this.GetVersionString(match.Certificate));
                result.SetDescription(match.Description);
            }
            else throw new CodecException(272, "Cannot find specified certificate.");
            
            RawKeyData = result.GetPayload();
            return result;
        }

        /// <summary>
        /// Builds a ContentInfo with an empty signed-data body. The inner content type is set to
        /// the PKCS#7 data OID and the outer one to the signed-data OID, with the BER flag cleared
        /// on the inner elements.
        /// </summary>
        public static ContentInfo CreateEmptyBlob()
        {
            ContentInfo info = new ContentInfo();
            info.Recipients = new ContentWrapper();
            SignedDataSequence signedData = new SignedDataSequence();
            info.Recipients.Inner = signedData;
            ((Asn1ObjectIdElement)signedData.Content.Version).OidText = "1.2.840.113549.1.7.1";
            ((Asn1Element)signedData.Content.Version).SetBer(false);
            signedData.Content.Recipients.SetBer(false);
            ((Asn1ObjectIdElement)info.Version).OidText = "1.2.840.113549.1.7.2";
            return info;
        }

        /// <summary>
        /// Creates the wrapper and the signed-data body if they are absent, using the same setup as
        /// CreateEmptyBlob. The cast throws if the inner content is some other type.
        /// certificateData is parsed into a Certificate2 before it is added to the certificate set.
        /// </summary>
        public static void AppendCertificate(ContentInfo info, byte[] certificateData)
        {
            if (info.Recipients == null)
                info.Recipients = new ContentWrapper();

            SignedDataSequence signedData = (SignedDataSequence)info.Recipients.Inner;
            if (signedData == null)
            {
                signedData = new SignedDataSequence();
                info.Recipients.Inner = signedData;
                ((Asn1ObjectIdElement)signedData.Content.Version).OidText = "1.2.840.113549.1.7.1";
                ((Asn1Element)signedData.Content.Version).SetBer(false);
                signedData.Content.Recipients.SetBer(false);
            }

            CertificateChoice choice = new CertificateChoice();
            Certificate2 certificate = new Certificate2();
            certificate.ReadExact(certificateData);
            choice.CertificateValue = certificate;
            signedData.Certificates.w(choice);
        }

        public byte[] SelectCertificateBytes()
        {
            if (this.Entries.Y() == 0) return null;

            try
            {
                // Issuers and subjects are read once up front, so the pairwise loop below compares
                // strings only.
                string[] issuers = new string[Entries.Y()];
                string[] subjects = new string[Entries.Y()];
                for (int index = 0; index < Entries.Y(); index++)
                {
                    issuers[index] = GetIssuer(((SignerEntry)Entries.x(index)).Certificate);
                    subjects[index] = CertificateStore2.GetSubject(((SignerEntry)Entries.x(index)).Certificate);
                }

                for (int index = 0; index < Entries.Y(); index++)
                {
                    bool issuedByOther = false;
                    bool issuesOther = false;

                    for (int other = 0; other < Entries.Y(); other++)
                    {
                        if (other == index) continue;

                        if (!issuedByOther)
                            if (ObjectStack.AreStringsEqual<string, string>(issuers[index], subjects[other], 860, 802))
                                issuedByOther = true;

                        if (!issuesOther)
                            if (ObjectStack.AreStringsEqual<string, string>(subjects[index], issuers[other], 485, 411))
                                issuesOther = true;
                    }

                    if (issuedByOther && !issuesOther)
                        return GetRawData(((SignerEntry)Entries.x(index)).Certificate);
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Casts text to string and splits it into at most count parts. The char and int arguments
        /// are not used.
        /// </summary>
        internal static string[] SplitText<T0>(T0 text, char[] separators, int count, char unused1, int unused2) where T0 : class
        {
            return ((string)(object)text).Split(separators, count);
        }
    }
}
