/*
 * Loads a PKCS #7 certificate bundle and answers lookups against the certificates it holds. Load
 * takes either raw bytes or, for source 11, a file name whose contents are read first. It then
 * strips an optional PEM wrapper and passes the DER bytes to ParseCertificates, which adds one
 * SignerInfo per embedded certificate to the inherited Entries list. GetCertificateByData and
 * ResolveMatchingHash read only that list, so Load must run first. The static CreateSignedData and
 * AddContent helpers build a signed-data structure to write, not to read.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Security;
using System.Collections;

namespace Asn1Codec {
	sealed partial class Pkcs7SignatureReader : SshCertificateStore, ICertificateStore {
		#region static
		protected internal Pkcs7SignatureReader() {

		}
		/// <summary>
		/// For source 11, data holds a file name rather than content; any other source value is
		/// treated as the content itself.
		/// </summary>
		public override void Load(int source, byte[] data, string password) {
			if (source == 11) {
				FileItem file = new FileItem(PemEncodingHelper.DecodeTrimmedNull(data));
				if (!file.IsAccessible()) {
					throw new MimeCodecException(303, MessageFormatter.FormatMessage<string, string, string>("Could not open file (", file.GetDirectoryName(), ").", 'ʷ', 667));
				}
				// The file is read in fixed-size chunks and appended until Read returns 0. Any
				// failure while reading is reported as a read error instead of the original
				// exception.
				ByteBuffer6 contents = new ByteBuffer6();
				byte[] buffer = new byte[EmptyByteArrays.BufferSize];
				int read;
				try {
					LockHandle reader = new LockHandle(file);
					while ((read = reader.Read(buffer)) > 0) {
						contents.AppendRange(buffer, 0, read);
					}
					reader.Close();
				} catch (Exception) {
					throw new MimeCodecException(EmptyByteArrays.ReadErrorCode, MessageFormatter.FormatMessage<string, string, string>("Could not read file (", file.GetDirectoryName(), ").", 'ō', 353));
				}
				data = contents.ToArray();
			}
			byte[] beginMarker = PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----");
			byte[] endMarker = PemEncodingHelper.EncodeAsciiOrLatin("-----END PKCS7-----");
			// The PEM wrapper is recognised only when the begin marker starts at byte 0; any other
			// input goes straight to ParseCertificates as DER. For example, "-----BEGIN
			// PKCS7-----\r\nQUJD\r\n-----END PKCS7-----" gives start 23 after skipping CR/LF and
			// an end marker at 29. Backing up over CR/LF from 28 gives end 26, so the four bytes
			// "QUJD" are Base64-decoded.
			if (ByteBuffer6.RangeEquals(beginMarker, 0, data, 0, beginMarker.Length)) {
				int start = beginMarker.Length;
				while (start < data.Length && (data[start] == 13 || data[start] == 10)) {
					start++;
				}
				// The last occurrence of the end marker is used, so any text after it is ignored.
				int end = ByteBuffer6.LastIndexOfBytes(data, endMarker);
				if (end < 0) {
					throw new MimeCodecException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
				}
				end--;
				while (end >= 0 && (data[end] == 13 || data[end] == 10)) {
					end--;
				}
				data = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.CopyRange(data, start, end - start + 1));
			}
			ParseCertificates(data);
		}
		private void ParseCertificates(byte[] buf) {
			ContentTypeDispatcher dispatcher = new ContentTypeDispatcher();
			dispatcher.DecodeAll(buf);
			// Any content type other than signed data is rejected, because only signed data
			// carries the certificate set read below.
			if (!(dispatcher.ContentElement.Inner is SignedDataSequence)) {
				throw new MimeCodecException(271, "Blob is not a correct PKCS7 structure.");
			}
			SignedDataSequence signedData = (SignedDataSequence)dispatcher.ContentElement.Inner;
			for (Int32 index = 0; index < signedData.Certificates.GetCount(); index++) {
				SignerInfo info = new SignerInfo();
				info.Certificate = (CertificateChoice)signedData.Certificates.GetItem(index);
				info.Name = SshCertificateStore.GetFriendlyName(info.Certificate);
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, info, 481, 'Ƿ');
			}
		}
		/// <summary>
		/// The matching rules have a set precedence, since later matches overwrite earlier ones. A
		/// subject of "*" selects the last entry. An exact match on name or on normalised
		/// distinguished name selects the last such entry. A substring match applies only while
		/// nothing has been found yet, so the first one wins. An equal public blob overrides any
		/// match on an earlier entry.
		/// </summary>
		public override ArchiveEntry GetCertificateByData(string subject, byte[] publicBlob) {
			SignerInfo found = null;
			for (Int32 index = 0; index < Entries.GetCount(); index++) {
				SignerInfo info = ((SignerInfo)Entries.ReadAt(index));
				string name = SshCertificateStore.GetFriendlyName(info.Certificate);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(subject, "*", 805, 856)) {
					found = info;
				} else {
					if (PemEncodingHelper.EqualsIgnoreCase(name, subject) || PemEncodingHelper.EqualsIgnoreCase(KeyFormatUtil.NormalizeDistinguishedName(name), KeyFormatUtil.NormalizeDistinguishedName(subject))) {
						found = info;
					} else {
						if (found == null && (StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 253, 202), MelmeTro.includes.infoModal_rst.GetPathPart<string>(subject, 748, 731), 88, 40) > -1
							|| StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(KeyFormatUtil.NormalizeDistinguishedName(name), 774, 817), KeyFormatUtil.NormalizeDistinguishedName(MelmeTro.includes.infoModal_rst.GetPathPart<string>(subject, 205, 250)), 169, 217) > -1)) {
							found = info;
						}
					}
				}
				// This check runs for every entry whatever the name comparison found, so a blob
				// match can replace a name match made earlier.
				if (PemEncodingHelper.BytesEqual(publicBlob, GetPublicBlob(info.Certificate))) {
					found = info;
				}
			}
			ArchiveEntry entry = new ArchiveEntry();
			if (found != null) {
				// Alias and OutputBlob are set on the store as side effects of a successful
				// lookup.
				Alias = SshCertificateStore.GetFriendlyName(found.Certificate);
				byte[] blob = GetPublicBlob(found.Certificate);
				entry.SetBytes(blob);
				entry.SetFileName(GetIssuedDate(found.Certificate));
				entry.SetCaption(GetExpiryDate(found.Certificate));
				entry.SetItems(GetExtensions(found.Certificate));
				entry.SetDescription(GetSubjectName(found.Certificate));
				entry.SetOwner(found.Name);
				entry.SetSource(GetSerialNumber(found.Certificate));
				entry.SetIndex(GetKeySizeBits(found.Certificate));
				entry.SetVersion(GetThumbprint(found.Certificate));
				entry.SetChecksum(GetSignatureAlgorithm(found.Certificate));
				entry.SetComment(Alias);
				// All three fingerprints are computed over the same public blob that is stored in
				// the entry.
				entry.SetLabel(KeyFormatUtil.ComputeFingerprint("MD5", blob));
				entry.SetExtra(KeyFormatUtil.ComputeFingerprint("SHA1", blob));
				entry.SetTag(KeyFormatUtil.ComputeFingerprint("SHA256", blob));
				entry.SetDetails(GetVersionName(found.Certificate));
				entry.SetNote(found.Title);
			} else {
				throw new MimeCodecException(272, "Cannot find specified certificate.");
			}
			OutputBlob = entry.GetBytes();
			return entry;
		}
		/// <summary>
		/// Builds an empty signed-data message, using the standard PKCS #7 object identifiers for
		/// data (inner) and signed data (outer).
		/// </summary>
		public static ContentTypeDispatcher CreateSignedData() {
			ContentTypeDispatcher result = new ContentTypeDispatcher();
			result.ContentElement = new ExplicitElement();
			SignedDataSequence signedData = new SignedDataSequence();
			result.ContentElement.Inner = signedData;
			signedData.EncapsulatedContent.VersionField.Value = "1.2.840.113549.1.7.1";
			signedData.EncapsulatedContent.VersionField.SetFlag(false);
			signedData.EncapsulatedContent.ContentElement.SetFlag(false);
			result.VersionField.Value = "1.2.840.113549.1.7.2";
			return result;
		}
		/// <summary>
		/// Creates the element and signed-data sequence only when they are missing, with the same
		/// inner settings as CreateSignedData. It then decodes buf as one certificate and appends
		/// it, so repeated calls accumulate certificates.
		/// </summary>
		public static void AddContent(ContentTypeDispatcher content, byte[] buf) {
			if (content.ContentElement == null) {
				content.ContentElement = new ExplicitElement();
			}
			SignedDataSequence signedData = (SignedDataSequence)content.ContentElement.Inner;
			if (signedData == null) {
				signedData = new SignedDataSequence();
				content.ContentElement.Inner = signedData;
				signedData.EncapsulatedContent.VersionField.Value = "1.2.840.113549.1.7.1";
				signedData.EncapsulatedContent.VersionField.SetFlag(false);
				signedData.EncapsulatedContent.ContentElement.SetFlag(false);
			}
			CertificateChoice choice = new CertificateChoice();
			SignedDataEncoder2 encoder = new SignedDataEncoder2();
			encoder.DecodeAll(buf);
			choice.GeneralChoice = encoder;
			signedData.Certificates.Add(choice);

		}
		/// <summary>
		/// Returns the public blob of the first entry whose subject equals another entry's friendly
		/// name while its own name equals no other entry's subject. For example, with A (name "X",
		/// subject "Y") and B (name "Y", subject "Z"), A matches and its blob is returned. It
		/// returns null for an empty list, when no entry qualifies, or on any exception.
		/// </summary>
		public byte[] ResolveMatchingHash() {
			if (Entries.GetCount() == 0) {
				return null;
			}
			try {
				// Subjects and names are computed once up front, so the pairwise loop below
				// compares strings only.
				string[] subjects = new string[Entries.GetCount()];
				string[] names = new string[Entries.GetCount()];
				for (Int32 index = 0; index < Entries.GetCount(); index++) {
					subjects[index] = GetSubjectName(((SignerInfo)Entries.ReadAt(index)).Certificate);
					names[index] = SshCertificateStore.GetFriendlyName(((SignerInfo)Entries.ReadAt(index)).Certificate);
				}
				for (Int32 index = 0; index < Entries.GetCount(); index++) {
					bool subjectMatchesOther = false;
					bool nameMatchesOther = false;
					for (Int32 other = 0; other < Entries.GetCount(); other++) {
						if (other == index) {
							continue;
						}
						if (!subjectMatchesOther && MelmeTro.unauth_rst.StringsEqual<string, string>(subjects[index], names[other], 171, 214)) {
							subjectMatchesOther = true;
						}
						if (!nameMatchesOther && MelmeTro.unauth_rst.StringsEqual<string, string>(names[index], subjects[other], 5, 120)) {
							nameMatchesOther = true;
						}
					}
					if (subjectMatchesOther && !nameMatchesOther) {
						return GetPublicBlob(((SignerInfo)Entries.ReadAt(index)).Certificate);
					}
				}
				return null;
			} catch (Exception) {
				return null;
			}
		}
		#endregion
	}
	sealed partial class SignerInfo {
		#region static
		/// <summary>
		/// Name is the friendly name taken from the certificate at parse time, and Title is copied
		/// into the entry's note on lookup.
		/// </summary>
		internal string Name = "";
		internal string Title = "";
		internal CertificateChoice Certificate = null;
		internal bool IsMatched = false;
		public SignerInfo() {

		}
		#endregion
	}
}
