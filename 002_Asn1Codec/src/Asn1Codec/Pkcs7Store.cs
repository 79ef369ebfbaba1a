/*
 * Loads a PKCS#7 (P7B) certificate bundle from bytes, a file or PEM text and lists each
 * certificate in the base store's Entries. SendBytes unwraps the input and DecodeP7b pulls the
 * certificates out of the signed-data structure. GetCredential selects one entry by name, encoded
 * bytes or "*" and fills a TableInfo2 with its details. The static GetError and AppendCertificate
 * build a new bundle, and GetTimeout2 looks for a certificate by comparing names across entries.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace Asn1Codec
{
	// P7B Certificate store implementation
	internal sealed class Pkcs7Store : CertificateStore, IConnectionHost
	{
		protected internal Pkcs7Store() : base()
		{
		}

		///////////////////////////////////////////////////////////////////////////////
		// Load P7b data
		public override void SendBytes(int ac, byte[] ad, string af)
		{
			// Format 11 means ad holds a file path; the file is read in DefaultBufferSize chunks
			// into ad, and an inaccessible or unreadable file throws 303 or 305.
			if(ac == 11)
			{
				object aj= new FileNode(BufferHelper.GetText(ad)); if (!((FileNode)aj).IsAccessible())
				{ throw new OpmlException(303, MessageFormatter.FormatMessage<string, string, string>("Could not open file (", (aj as FileNode).GetFileName(), ").", '\u0322', 782)); } object an = new ByteBuilder(); byte[] ap= new byte[DefaultBufferSize]; int _as= 0; try { StreamAdapter at= new FileStreamReader((FileNode)aj);
				 while(
				(_as=((FileStreamReader)at).Read(ap)) > 0)
				{	((ByteBuilder)an).AppendSegment(ap, 0, _as);
				} ((FileStreamReader)at).Close();} catch(System.Exception)
{ throw new OpmlException(305, MessageFormatter.FormatMessage<string, string, string>("Could not read file (", (aj as FileNode).GetFileName(), ").", '\u031B', 823));
} 
ad = ((ByteBuilder)an).ToArray(); }

			object aw= BufferHelper.ToAsciiBytes("-----BEGIN PKCS7-----");
			object ax= BufferHelper.ToAsciiBytes("-----END PKCS7-----");

			// PEM input is detected by the BEGIN marker at offset 0; anything else is passed on as
			// DER.
			if (ByteBuilder.RegionMatches((byte[])aw, 0, ad, 0, (aw as byte[]).Length))
			{

				int az= (aw as byte[]).Length;


				// Skips CR/LF after the marker. Example: "-----BEGIN
				// PKCS7-----\r\nABCD\r\n-----END PKCS7-----" starts the body at 23.
				while (az < ad.Length && (ad[az] == 13 || ad[az] == 10))
				{
					az++;
				}

				// The last END marker is used; in the example it sits at 29, and stepping back
				// over "\r\n" ends the body at 26, so 4 bytes "ABCD" are Base64-decoded.
				int bc = ByteBuilder.LastIndexOf(ad, ax as byte[]);
				if (bc < 0)
				{
					throw new OpmlException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
				}


				bc--;


				while (bc >= 0 && (ad[bc] == 13 || ad[bc] == 10))
				{
					bc--;
				}


				ad = BufferHelper.Base64Decode(BufferHelper.CopyRange(ad, az, (bc - az + 1)));
			}

			// Decoding appends to Entries, so loading twice adds the certificates again.
			this.DecodeP7b(ad);
		}

		// Decode P7B Data
		private void DecodeP7b(byte[] ac)
		{

			// Only a signed-data content is accepted; every certificate in its certificates set
			// becomes an entry named by its common name.
			BerReader ad = new ContentTypeChoice();
			((ContentTypeChoice)ad).ReadComplete(ac);

			if (!(((ContentTypeChoice)ad).Recipient.Inner is CmsSignedDataCodec))
			{
				throw new OpmlException(271, "Blob is not a correct PKCS7 structure.");
			}


			BerReader af = (CmsSignedDataCodec)((ContentTypeChoice)ad).Recipient.Inner;

			int aj = 0;
			while (aj < ((CmsSignedDataCodec)af).Extensions.CaptureTag())
			{
				// Add certificate to private list
				object an = new CertificateEntry();
				((CertificateEntry)an).Certificate = (CertificateChoiceEncoder)((CmsSignedDataCodec)af).Extensions.GetItem(aj);
				((CertificateEntry)an).Name = CertificateStore.GetCommonName(((CertificateEntry)an).Certificate);
				EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Entries, an as CertificateEntry, 616, 'ɾ');
				aj++;
			}
		}

		///////////////////////////////////////////////////////////////////////////////
		// Searches the store by common name or by encoded certificate; '*' matches any certificate
		public override TableInfo2 GetCredential(string ac, byte[] ad)
		{

			// Matching is by priority: "*" takes any entry, an exact or normalized-DN common name
			// match is taken, a partial match is used only while nothing has matched yet, and a
			// byte-for-byte match of ad always overrides.
			object af = null;

			// Search in list
			int aj = 0;
			while (aj < Entries.GetCount())
			{
				object an = (CertificateEntry)Entries.PeekItem(aj);

				//Search by common name
				System.IComparable<string> ap = CertificateStore.GetCommonName(((CertificateEntry)an).Certificate);

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac, "*", 142, 243))
				{
					af = (CertificateEntry)an;
				}
				else
				if (BufferHelper.EqualsOrdinal((string)ap, ac) || BufferHelper.EqualsOrdinal(CertificateKeyExtractor.NormalizeDn((object)ap as string), CertificateKeyExtractor.NormalizeDn(ac)))
				{
					af = (CertificateEntry)an;
				}
				else if (!(af is CertificateEntry) && (StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ap as string, 109, 90), MelmeTro.includes.infoModal_rst.GetPathPart<string>(ac, 149, 162), 926, 1006) > -1 || StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(CertificateKeyExtractor.NormalizeDn((object)ap as string), 56, 15), CertificateKeyExtractor.NormalizeDn(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ac, 450, 501)), 769, 881) > -1))

				{
					af = an as CertificateEntry;
				}


				if(BufferHelper.BytesEqual(ad, this.GetEncodedCertificate((an as CertificateEntry).Certificate)))
				{
					af = an as CertificateEntry;
				}
				aj++;
			}


			// Fills the result with the certificate's encoded bytes, validity dates, extensions,
			// subject, algorithms, serial, version and MD5/SHA1/SHA256 thumbprints.
			TableInfo2 @as = new TableInfo2();


			if (af as CertificateEntry != null)
			{
				SubjectName = CertificateStore.GetCommonName((af as CertificateEntry).Certificate);
				byte[] at= this.GetEncodedCertificate(((CertificateEntry)af).Certificate);
				@as.SetData(at);
				@as.SetName(GetNotAfterText((af as CertificateEntry).Certificate));
				@as.SetTableName(GetNotBeforeText(((CertificateEntry)af).Certificate));
				@as.SetColumns(this.GetExtensions((af as CertificateEntry).Certificate));
				@as.SetSchemaName(this.GetSubjectName((af as CertificateEntry).Certificate));
				@as.SetAlias((af as CertificateEntry).Name);
				@as.SetCatalog(GetPublicKeyAlgorithm((af as CertificateEntry).Certificate));
				@as.SetOrdinal(GetVersion(((CertificateEntry)af).Certificate));
				@as.SetRemarks(GetSerialHex(((CertificateEntry)af).Certificate));
				@as.SetComment(this.GetSignatureAlgorithm(((CertificateEntry)af).Certificate));
				@as.SetDefault(SubjectName);
				@as.SetDescription(CertificateKeyExtractor.ComputeThumbprint("MD5", at));
				@as.SetCategory(CertificateKeyExtractor.ComputeThumbprint("SHA1", at));
				@as.SetKind(CertificateKeyExtractor.ComputeThumbprint("SHA256", at));
				@as.SetTypeName(GetVersionName((af as CertificateEntry).Certificate));
				@as.SetDefaultValue((af as CertificateEntry).Alias);
			}
			else
			{
				// No match throws 272 instead of returning an empty result.
				throw new OpmlException(272, "Cannot find specified certificate.");
			}


			// The encoded certificate is also left in ResultBytes, and its common name in
			// SubjectName.
			ResultBytes = @as.GetData();
			return @as;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Create P7b data
		public static ContentTypeChoice GetError()
		{

			// Builds an empty signed-data bundle: outer type signedData, inner content type data
			// with fields marked non-empty, ready for AppendCertificate.
			object ac = new ContentTypeChoice();
			((ContentTypeChoice)ac).Recipient = new ContextTaggedValue();
			BerReader ad = new CmsSignedDataCodec();
			((ContentTypeChoice)ac).Recipient.Inner = (CmsSignedDataCodec)ad;
			((CmsSignedDataCodec)ad).ContentInfo.Version.Value = "1.2.840.113549.1.7.1";
			((CmsSignedDataCodec)ad).ContentInfo.Version.SetEmptyAllowed(false);
			((CmsSignedDataCodec)ad).ContentInfo.Recipient.SetEmptyAllowed(false);
			((ContentTypeChoice)ac).Version.Value = "1.2.840.113549.1.7.2";
			return ac as ContentTypeChoice;
		}


		///////////////////////////////////////////////////////////////////////////////
		// Append certificate to P7b data.
		public static void AppendCertificate(ContentTypeChoice ac, byte[] ad)
		{

			// Creates any missing wrapper so a bare ContentTypeChoice can also receive
			// certificates.
			if (ac.Recipient == null)
			{
				ac.Recipient = new ContextTaggedValue();
			}


			BerReader af = (CmsSignedDataCodec)ac.Recipient.Inner;

			if (af == null)
			{

				af = new CmsSignedDataCodec();
				ac.Recipient.Inner = (CmsSignedDataCodec)af;
				((CmsSignedDataCodec)af).ContentInfo.Version.Value = "1.2.840.113549.1.7.1";
				((CmsSignedDataCodec)af).ContentInfo.Version.SetEmptyAllowed(false);
				((CmsSignedDataCodec)af).ContentInfo.Recipient.SetEmptyAllowed(false);
			}


			// The DER certificate bytes are parsed and added to the end of the bundle's
			// certificates set.
			object aj = new CertificateChoiceEncoder();
			object an = new SignedDataEncoder();
			((SignedDataEncoder)an).ReadComplete((byte[])ad);
			(aj as CertificateChoiceEncoder).CertificateChoice = (SignedDataEncoder)an;
			((CmsSignedDataCodec)af).Extensions.Add((CertificateChoiceEncoder)aj);
		}


		// Get data
		public byte[] GetTimeout2()
		{
			try
			{
				// Returns null for an empty store, when no certificate qualifies, or on any
				// exception.
				if (Entries.GetCount() == 0)
				{
					return null;
				}


				object ac = new string[Entries.GetCount()];
				object ad = new string[Entries.GetCount()];


				for (int af = 0; af < Entries.GetCount(); af++)
				{
					(ac as string[])[af] = this.GetSubjectName(((CertificateEntry)Entries.PeekItem(af)).Certificate);
					((string[])ad)[af] = CertificateStore.GetCommonName(((CertificateEntry)Entries.PeekItem(af)).Certificate);
				}


				// Returns the first certificate whose subject equals another entry's common name
				// while its own common name equals no other entry's subject; entries are never
				// compared with themselves.
				for (int af = 0; af < Entries.GetCount(); af++)
				{
					bool aj = false;
					bool an = false;


					for (int ap = 0; ap < Entries.GetCount(); ap++)
					{
						if (ap == af)
						{
							continue;
						}


						if (aj == false && MelmeTro.unauth_rst.StringsEqual<string, string>(((string[])ac)[af], ((string[])ad)[ap], 216, 165))
						{
							aj = true;
						}


						if (an == false && MelmeTro.unauth_rst.StringsEqual<string, string>(((string[])ad)[af], (ac as string[])[ap], 587, 710))
						{
							an = true;
						}
					}


					if (aj == true && an == false)
					{
						return this.GetEncodedCertificate(((CertificateEntry)Entries.PeekItem(af)).Certificate);
					}
				}


				return null;
			}
			catch (System.Exception)
			{
				return null;
			}
		}


		///////////////////////////////////////////////////////////////////////////////
	}


	///////////////////////////////////////////////////////////////////////////////
	internal sealed class CertificateEntry
	{
		internal string Name = "";
		internal string Alias = "";
		internal CertificateChoiceEncoder Certificate = null;


		/// <summary>
		/// Defaults to false; no code in this document sets it.
		/// </summary>
		internal bool HasPrivateKey = false;
	}
}
