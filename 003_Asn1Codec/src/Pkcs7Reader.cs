/*
 * Loads a PKCS7 certificate bundle given as DER, PEM text or a file source, and exposes its
 * certificates as entries for lookup. OpenStore turns the input into DER bytes and hands them to
 * initFromP7B, which appends one SignerEntry per certificate to the inherited Entries list.
 * FindCertificate and FindChainRoot then search that list. The static builders create or extend a
 * SignedData structure for output.
 */
using System;

namespace Asn1Codec {
// internal
	internal sealed class Pkcs7Reader : SshCertificateStore, INetworkService {
		protected internal Pkcs7Reader() {}

		// Overridden Methods
		public override void OpenStore(int type, byte[] storeData, string storePassword) {
			// With type 11, storeData names a file source instead of holding the store. Its
			// contents are read in 64 KB chunks and replace storeData, and any read failure
			// becomes CryptoException 305.
			if (type == 11) {
				FileSource2 fs = new FileSource2(PemEncodingHelper.TrimNulTerminator(storeData));
				if (fs.IsOpen()) {
					ByteBuffer2 ms = new ByteBuffer2();
					byte[] buf = new byte[65536];
					int n = 0;
					try {
						FileStreamReader f = new FileStreamReader(fs);
						while((n = f.Read(buf)) > 0) {
							ms.Write(buf, 0, n);
						}
						f.Close();
					} catch (Exception) {
						throw new CryptoException(305, "Could not read file (" + fs.GetFileName() + ").");
					}
					storeData = ms.ToArray();
				} else {
					throw new CryptoException(SessionBase.FileOpenErrorCode, "Could not open file (" + fs.GetFileName() + ").");
				}
			}

			byte[] header = PemEncodingHelper.EncodeAsciiOrLatin1Bytes("-----BEGIN PKCS7-----");
			byte[] footer = PemEncodingHelper.EncodeAsciiOrLatin1Bytes("-----END PKCS7-----");
			// PEM armor is recognised only at offset 0. Any other input is passed on as DER
			// unchanged.
			if (ByteBuffer2.CompareBytes(header, 0, storeData, 0, header.Length)) {
				// Skips CR/LF after the header. Example: the 21-byte header followed by "\r\n"
				// gives start 23.
				int start = header.Length;
				while((start < storeData.Length) && (storeData[start] == 13 || storeData[start] == 10)) start++;
				int end = ByteBuffer2.IndexOf(storeData, footer);
				if (end < 0) throw new CryptoException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
				// end begins one byte before the footer and backs over CR/LF, so start..end
				// inclusive is the Base64 body. Example: a footer at 100 preceded by "\n" gives
				// end 98, so 76 bytes are decoded.
				end--;
				while((end >= 0) && (storeData[end] == 13 || storeData[end] == 10)) end--;
				storeData = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.CopySegment(storeData, start, end-start+1));
			}

			initFromP7B(storeData);
		}

		private void initFromP7B(byte[] p7b) {
			ContentTypeDispatcher obo = new ContentTypeDispatcher();
			obo.ReadRequired(p7b);

			// The parsed content must be a SignedDataSequence, otherwise error 271 is thrown.
			if (!(obo.AttributesField.Child is SignedDataSequence)) {
				throw new CryptoException(271, "Blob is not a correct PKCS7 structure.");
			}
			SignedDataSequence asq = (SignedDataSequence)obo.AttributesField.Child;

			// Entries is appended to, not cleared, so repeated OpenStore calls accumulate
			// certificates.
			for (int j=0; j<asq.Certificates.Size(); j++) {
				SignerEntry cp = new SignerEntry();
				cp.SignerCertificate = (CertificateChoice)asq.Certificates.Get(j);
				cp.SubjectName = GetCommonName(cp.SignerCertificate);

				Entries.Add(cp);
			}
		}

		public override TableInfo2 FindCertificate(string attr, byte[] keyId) {
			SignerEntry locp = null;
			// "*" selects the last entry. An exact case-insensitive or formatted-name match
			// replaces any earlier pick. A substring match is taken only while nothing is picked
			// yet. A keyId equal to an entry's public key bytes picks that entry.
			for (int j=0; j<Entries.Count; j++) {
				SignerEntry cp = (SignerEntry)Entries[j];
				string s = GetCommonName(cp.SignerCertificate);
				if (attr == "*") locp = cp;
				else if (PemEncodingHelper.EqualsIgnoreCase(s, attr) || PemEncodingHelper.EqualsIgnoreCase(CertificateHelper.FormatSubjectName(s), CertificateHelper.FormatSubjectName(attr))) locp = cp;
				else if (locp == null && (s.ToLower().IndexOf(attr.ToLower()) > -1 || CertificateHelper.FormatSubjectName(s).ToLower().IndexOf(CertificateHelper.FormatSubjectName(attr.ToLower())) > -1)) locp = cp;

				if (PemEncodingHelper.BytesEqual(keyId, GetPublicKeyBytes(cp.SignerCertificate))) {
					locp = cp;
				}
			}
			// Besides the returned record, a match sets Alias and ExportedData as side effects.
			TableInfo2 m = new TableInfo2();
			if (locp != null) {
				Alias = GetCommonName(locp.SignerCertificate);
				byte[] storedata = GetPublicKeyBytes(locp.SignerCertificate);
				m.SetData(storedata);
				m.SetName(FormatNotBefore(locp.SignerCertificate));
				m.SetLabel(FormatNotAfter(locp.SignerCertificate));
				m.SetOptions(GetExtensions(locp.SignerCertificate));
				m.SetLocation(GetSubjectName(locp.SignerCertificate));
				m.SetComment(locp.SubjectName);
				m.SetTag(GetAlgorithmName(locp.SignerCertificate));
				m.SetVersion(GetKeyLength(locp.SignerCertificate));
				m.SetCaption(GetThumbprint(locp.SignerCertificate));
				m.SetSummary(GetFingerprint(locp.SignerCertificate));
				m.SetNote(Alias);
				// MD5, SHA1 and SHA256 digests are all taken over the same public key bytes.
				m.SetCategory(CertificateHelper.ComputeHash("MD5", storedata));
				m.SetAlias(CertificateHelper.ComputeHash("SHA1", storedata));
				m.SetDescription(CertificateHelper.ComputeHash("SHA256", storedata));
				m.SetPrefix(GetVersion(locp.SignerCertificate));
				m.SetSuffix(locp.FriendlyName);
			} else {
				throw new CryptoException(272, "Cannot find specified certificate.");
			}
			ExportedData = m.GetData();
			return m;
		}

		/**
		 * Create a PKCS7 data structure from scratch.
		 */
		public static ContentTypeDispatcher ReadOutputBytes() {
			// Builds a ContentInfo whose outer type is the signedData OID and whose encapsulated
			// content type is the data OID. Both inner fields are flagged with SetIsValid(false).
			ContentTypeDispatcher p7b = new ContentTypeDispatcher();
			p7b.AttributesField = new OptionalChild();
			SignedDataSequence sd = new SignedDataSequence();
			p7b.AttributesField.Child = sd;
			sd.EncapsulatedContentInfo.ContentField.Value = "1.2.840.113549.1.7.1";
			sd.EncapsulatedContentInfo.ContentField.SetIsValid(false);
			sd.EncapsulatedContentInfo.AttributesField.SetIsValid(false);

			p7b.ContentField.Value = "1.2.840.113549.1.7.2";
			return p7b;
		}

		/**
		 * Add a cert (in binary form, usually .cer) to a new PKCS7 data structure.
		 */
		public static void AddCertificate(ContentTypeDispatcher p7b, byte[] cert) {
			// Creates the SignedData part lazily when it is missing. The cast throws if an
			// existing child is another type.
			if (p7b.AttributesField == null) {
				p7b.AttributesField = new OptionalChild();
			}
			SignedDataSequence sd = (SignedDataSequence)p7b.AttributesField.Child;
			if (sd == null) {
				sd = new SignedDataSequence();
				p7b.AttributesField.Child = sd;
				sd.EncapsulatedContentInfo.ContentField.Value = "1.2.840.113549.1.7.1";
				sd.EncapsulatedContentInfo.ContentField.SetIsValid(false);
				sd.EncapsulatedContentInfo.AttributesField.SetIsValid(false);
			}
			CertificateChoice asn = new CertificateChoice();
			EncryptedContentCodec pri = new EncryptedContentCodec();
			// The certificate bytes are parsed before being added, so malformed input fails here
			// and leaves sd unchanged.
			pri.ReadRequired(cert);
			asn.Certificate = pri;

			sd.Certificates.Add(asn);
		}

		public byte[] FindChainRoot() {
			// Returns the public key bytes of the first entry whose GetSubjectName value equals
			// another entry's GetCommonName value, and whose own common name is no other entry's
			// GetSubjectName value. Strings compare by value. Null is returned for an empty list,
			// no candidate, or any exception.
			if (Entries.Count == 0) return null;

			try {
				String[] Issuers = new String[Entries.Count];
				String[] Subjects = new String[Entries.Count];
				for (int j=0; j<Entries.Count; j++) {
					Issuers[j] = GetSubjectName(((SignerEntry)Entries[j]).SignerCertificate);
					Subjects[j] = GetCommonName(((SignerEntry)Entries[j]).SignerCertificate);
				}
				for (int j=0; j<Entries.Count; j++) {
					bool foundParentIssuer = false;
					bool foundChildIssuer = false;
					for (int k=0; k<Entries.Count; k++) {
						if (k == j) continue;
						if (!foundParentIssuer) {
							if (Issuers[j] == Subjects[k]) {
								foundParentIssuer = true;
							}
						}
						if (!foundChildIssuer) {
							if (Subjects[j] == Issuers[k]) {
								foundChildIssuer = true;
							}
						}
					}
					if (foundParentIssuer && !foundChildIssuer) return GetPublicKeyBytes(((SignerEntry)Entries[j]).SignerCertificate);
				}
				return null;
			} catch (Exception) {
				return null;
			}
		}
	}

	/// <summary>
	/// Holds one loaded certificate. SubjectName is filled from GetCommonName at load, and
	/// FindCertificate copies FriendlyName into the record's suffix.
	/// </summary>
	internal sealed class SignerEntry {
		internal string SubjectName = "";
		internal string FriendlyName = "";
		internal CertificateChoice SignerCertificate = null;
		internal bool IsSelected = false;
		public SignerEntry() {}
	}
}
