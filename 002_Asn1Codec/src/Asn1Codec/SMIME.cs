/*
 * Builds a multipart/signed S/MIME body as a read-only stream, and writes one MIME part's decoded
 * content to a file, a caller stream or memory. SignedMimeStream emits the opening boundary, then
 * the bytes of a DigestEncoder source in 64 KiB chunks. Once the source is drained, it builds a
 * CMS SignedData over the digest and appends it as an smime.p7s part followed by the closing
 * boundary. MimePartWriter parses the part headers to choose a base64 or quoted-printable decoder
 * and a target file name. It buffers written bytes in 64 KiB, and on each flush sends raw bytes to
 * an optional mirror and decoded bytes to the target.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;

namespace Asn1Codec
{
	/// <summary>
	/// Pull-based stream whose state lives in the inherited Index field. The current chunk sits in
	/// chunk.Buffer, with chunk.Index as its filled length and readOffset as the read position;
	/// FillBuffer advances the state each time the chunk is used up.
	/// </summary>
	internal sealed class SignedMimeStream : StreamAdapter
	{
		private const int StateStart = 0;

		private const int StateBody = 1;

		/// <summary>
		/// There is no state 2, and FillBuffer treats any value other than the first three states
		/// as finished.
		/// </summary>
		private const int StateSignature = 3;

		private const int StateDone = 4;

		private DigestEncoder source;

		private bool includeCertificates;

		private bool useRawSigner;

		private bool usePss;

		private int readOffset;

		private EvdeFen.Functions.EXPR.ExpressionState chunk;

		/// <summary>
		/// Several settings are kept in inherited or chunk fields under other names: chunk.Token
		/// holds "--" plus the boundary, chunk.IsNull the binary flag, chunk.IsBoolean the
		/// signed-attributes flag, IsEof the chain flag and Step the hash algorithm code.
		/// chunk.LeftOperand and RightOperand hold the two certificates, and chunk.HasOperator the
		/// DigestInfo flag. Index starts at 0, so the first read emits the opening boundary.
		/// </summary>
		internal SignedMimeStream(DigestEncoder source, string boundary, bool binary, bool includeSignedAttributes, bool includeCertificates, bool includeChain, int hashAlgorithm, CertificateHolder signingCertificate, CertificateHolder additionalCertificate, bool wrapDigestInfo, bool useRawSigner, bool usePss)
		{
			this.source = null;
			Step = 0;
			IsEof = true;
			this.useRawSigner = true;
			this.usePss = false;
			chunk.Index = 0;
			chunk.Buffer = null;
			readOffset = 0;
			chunk.Token = "";
			Index = 0;
			chunk.LeftOperand = null;
			chunk.RightOperand = null;
			this.source = source;
			chunk.Token = "--" + boundary;
			chunk.IsNull = binary;
			chunk.IsBoolean = includeSignedAttributes;
			this.includeCertificates = includeCertificates;
			IsEof = includeChain;
			Step = hashAlgorithm;
			chunk.LeftOperand = signingCertificate;
			chunk.RightOperand = additionalCertificate;
			chunk.HasOperator = wrapDigestInfo;
			this.useRawSigner = useRawSigner;
			this.usePss = usePss;
		}

		/// <summary>
		/// Refills when the chunk is exhausted; a refill that leaves chunk.Index at 0 means the
		/// done state was reached, so -1 signals end of stream.
		/// </summary>
		public override int ReadByte()
		{
			if (readOffset >= chunk.Index)
			{
				FillBuffer();
				if (chunk.Index == 0)
				{
					return -1;
				}
			}
			return chunk.Buffer[readOffset++];
		}

		public override int Read(byte[] buffer)
		{
			return ReadBlock(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Copies from the current chunk, refilling whenever it is consumed, until count bytes are
		/// copied or a refill yields nothing. For example, with count 100 and 30 bytes left in the
		/// chunk, 30 are copied and a refill supplies the rest. Fewer than count are returned only
		/// at the end.
		/// </summary>
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				if (readOffset >= chunk.Index)
				{
					FillBuffer();
				}
				if (chunk.Index <= 0)
				{
					break;
				}
				int length = Math.Min(count - total, chunk.Index - readOffset);
				Array.Copy(chunk.Buffer, readOffset, buffer, offset + total, length);
				total += length;
				readOffset += length;
			}
			return total;
		}

		/// <summary>
		/// Adds the unread bytes of the current chunk to what the source reports as left, and never
		/// returns a negative value.
		/// </summary>
		public override int ReadLength()
		{
			int remaining = chunk.Index - readOffset + source.ReadLength();
			return (remaining > 0) ? remaining : 0;
		}

		/// <summary>
		/// Closing only closes the source; the generated chunks need no release.
		/// </summary>
		public override void Close()
		{
			source.Close();
		}

		/// <summary>
		/// Each call resets the chunk, then acts by state. The start state yields the boundary
		/// line, and the body state yields the next source read. When the source returns 0, the
		/// state jumps to signature and falls through to build the whole final part at once. After
		/// that the state is done, and every later call leaves chunk.Index at 0.
		/// </summary>
		private void FillBuffer()
		{
			readOffset = 0;
			chunk.Index = 0;
			switch (Index)
			{
			case StateStart:
				chunk.Buffer = BufferHelper.Ux(chunk.Token + "\r\n");
				chunk.Index = chunk.Buffer.Length;
				Index = StateBody;
				return;
			case StateBody:
				// A fresh 64 KiB buffer is used per read; chunk.Index becomes the count the source
				// actually returned.
				chunk.Buffer = new byte[65536];
				chunk.Index = source.Read(chunk.Buffer);
				if (chunk.Index > 0)
				{
					return;
				}
				Index = StateSignature;
				break;
			case StateSignature:
				break;
			default:
				return;
			}
			// The trailer is CRLF, the boundary, the signature part's headers, the signature, a
			// blank line and the closing boundary ending in "--".
			ByteBuilder builder = new ByteBuilder();
			builder.Append(SessionBase.CrLfBytes);
			builder.AppendText(chunk.Token);
			builder.Append(SessionBase.CrLfBytes);
			builder.AppendText("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
			builder.AppendText("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
			if (chunk.IsNull)
			{
				builder.AppendText("Content-Transfer-Encoding: binary\r\n\r\n");
			}
			else
			{
				builder.AppendText("Content-Transfer-Encoding: base64\r\n\r\n");
			}
			byte[] digest = null;
			// A hash algorithm code of 0 leaves the digest null; otherwise the digest comes from
			// the source after all body bytes were read through it.
			if (Step != 0)
			{
				digest = source.Digest2();
			}
			byte[] signature = Sign(digest);
			// Binary mode appends the raw DER; otherwise the bytes go through BufferHelper.i, in
			// line with the base64 transfer encoding header written above.
			builder.Append(chunk.IsNull ? signature : BufferHelper.i(signature, 0, signature.Length, true));
			builder.Append(SessionBase.DoubleCrLfBytes);
			builder.AppendText(chunk.Token + "--");
			builder.Append(SessionBase.CrLfBytes);
			chunk.Buffer = builder.ToArray();
			chunk.Index = chunk.Buffer.Length;
			Index = StateDone;
		}

		/// <summary>
		/// Forwards the settings stored by the constructor to BuildSignature.
		/// </summary>
		public byte[] Sign(byte[] digest)
		{
			return BuildSignature(digest, chunk.LeftOperand, Step, chunk.IsBoolean, includeCertificates, IsEof, chunk.RightOperand, chunk.HasOperator, useRawSigner, usePss);
		}

		/// <summary>
		/// Builds a CMS ContentInfo of type signedData (1.2.840.113549.1.7.2) holding one
		/// SignerInfo, or two when additionalCertificate is given; both signers use the same digest
		/// and hash algorithm. Certificates, and optionally their chains, go into the certificate
		/// set only when includeCertificates is true. OpmlException passes through unchanged, and
		/// any other exception is wrapped with code 220.
		/// </summary>
		public static byte[] BuildSignature(byte[] digest, CertificateHolder signingCertificate, int hashAlgorithm, bool includeSignedAttributes, bool includeCertificates, bool includeChain, CertificateHolder additionalCertificate, bool wrapDigestInfo, bool useRawSigner, bool usePss)
		{
			try
			{
				SignedDataEncoder signingEncoded = ParseCertificate(signingCertificate);
				SignedDataEncoder additionalEncoded = ((additionalCertificate == null) ? null : ParseCertificate(additionalCertificate));
				AlgorithmIdentifierCodec algorithm = GetHashAlgorithmId(hashAlgorithm);
				SignerInfoCodec signerInfo = BuildSignerInfo(digest, algorithm, includeSignedAttributes, signingEncoded, signingCertificate, wrapDigestInfo, useRawSigner, usePss);
				SignerInfoCodec additionalSignerInfo = ((additionalCertificate == null) ? null : BuildSignerInfo(digest, algorithm, includeSignedAttributes, additionalEncoded, additionalCertificate, wrapDigestInfo, useRawSigner, usePss));
				CmsSignedDataCodec signedData = new CmsSignedDataCodec();
				signedData.Version.Value = 1;
				signedData.DigestAlgorithms.Add(algorithm);
				// The encapsulated content type is id-data, and the content slot gets a new
				// BerReader with empty encoding disallowed.
				signedData.ContentInfo.Version.Value = "1.2.840.113549.1.7.1";
				signedData.ContentInfo.Recipient.Inner = new BerReader();
				signedData.ContentInfo.Recipient.SetEmptyAllowed(false);
				if (includeCertificates)
				{
					CertificateExtensionsCodec certificates = new CertificateExtensionsCodec();
					AddCertificates(certificates, signingCertificate, signingEncoded, includeChain);
					if (additionalCertificate != null)
					{
						AddCertificates(certificates, additionalCertificate, additionalEncoded, includeChain);
					}
					signedData.Extensions = certificates;
				}
				// Whether the certificate set may be emitted empty follows includeCertificates.
				signedData.Extensions.SetEmptyAllowed(includeCertificates);
				signedData.SignerInfos.Add(signerInfo);
				if (additionalCertificate != null)
				{
					signedData.SignerInfos.Add(additionalSignerInfo);
				}
				ContentTypeChoice contentInfo = new ContentTypeChoice();
				contentInfo.Version.Value = "1.2.840.113549.1.7.2";
				contentInfo.Recipient.Inner = signedData;
				return contentInfo.ToBytes();
			}
			catch (Exception ex)
			{
				if (ex is OpmlException)
				{
					throw (OpmlException)ex;
				}
				throw new OpmlException(220, "Unable to prepare signature: " + OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Creates an IssuerAndSerialNumber SignerInfo for one certificate. With signed attributes,
		/// data is first placed in a messageDigest attribute next to contentType and signingTime,
		/// and the value actually signed becomes the hash of those attributes. Raw RSA signing is
		/// used only when useRawSigner is set and PSS is not; otherwise the key goes through
		/// CryptoHelper.SignDataCore with a salt length of -1.
		/// </summary>
		public static SignerInfoCodec BuildSignerInfo(byte[] data, AlgorithmIdentifierCodec algorithm, bool includeSignedAttributes, SignedDataEncoder certificate, CertificateHolder signer, bool wrapDigestInfo, bool useRawSigner, bool usePss)
		{
			SignerInfoCodec signerInfo = new SignerInfoCodec();
			if (includeSignedAttributes)
			{
				signerInfo.CertificateAuthority.SetEmptyAllowed(true);
				PkcsAttributeSequence contentType = new PkcsAttributeSequence();
				contentType.Identifier.Value = "1.2.840.113549.1.9.3";
				AsnSequenceBase dataType = new AsnSequenceBase();
				dataType.Value = "1.2.840.113549.1.7.1";
				contentType.Values.Add(dataType);
				signerInfo.CertificateAuthority.Add(contentType);
				PkcsAttributeSequence signingTime = new PkcsAttributeSequence();
				signingTime.Identifier.Value = "1.2.840.113549.1.9.5";
				DateField now = new DateField();
				now.ToDataObject();
				signingTime.Values.Add(now);
				signerInfo.CertificateAuthority.Add(signingTime);
				PkcsAttributeSequence messageDigest = new PkcsAttributeSequence();
				messageDigest.Identifier.Value = "1.2.840.113549.1.9.4";
				AsnPrimitive digestValue = new AsnPrimitive();
				digestValue.content = data;
				messageDigest.Values.Add(digestValue);
				signerInfo.CertificateAuthority.Add(messageDigest);
				byte[] encoded = signerInfo.CertificateAuthority.ToBytes();
				// The attribute set is re-tagged with 0x31, the universal SET tag, because CMS
				// hashes signed attributes in their SET OF form rather than with the tag they
				// carry inside SignerInfo.
				encoded[0] = 49;
				data = ComputeDigest(encoded, algorithm.Oid.Value);
			}
			int saltLength = -1;
			object signature;
			if (useRawSigner && !usePss)
			{
				byte[] input = data;
				// With wrapDigestInfo, the raw signer gets a DigestInfo structure of hash OID plus
				// digest instead of the bare digest.
				if (wrapDigestInfo)
				{
					CertificateAttributesCodec digestInfo = new CertificateAttributesCodec();
					digestInfo.Version.Oid = algorithm.Oid;
					digestInfo.Attributes.content = data;
					input = digestInfo.ToBytes();
				}
				signature = RsaSigner.M(input, signer.TP(), signer.TV(), true);
			}
			else
			{
				// Only Modulus and D are filled, from the signer's TP() and TV() values.
				RSAParameters rsaParameters = default(RSAParameters);
				rsaParameters.Modulus = signer.TP();
				rsaParameters.D = signer.TV();
				try
				{
					// The hash name is taken from the digest OID, and the same name is passed
					// twice, so PSS uses one hash for both roles.
					string hashName = OidRegistry.HashNameFromOid(algorithm.Oid.Value);
					signature = CryptoHelper.SignDataCore(rsaParameters, data, hashName, usePss, hashName, saltLength, false, wrapDigestInfo);
				}
				catch (CryptographicException ex)
				{
					throw new OpmlException(ex, 220, "Unable to sign data");
				}
			}
			signerInfo.Version.Value = 1;
			signerInfo.SerialNumber.Header.ReadComplete(certificate.Content.Issuer.ToBytes());
			signerInfo.SerialNumber.Body.content = certificate.Content.SerialNumber.content;
			signerInfo.Algorithm = algorithm;
			// The signature algorithm field is either RSASSA-PSS, with parameters naming the
			// digest OID twice and the same salt length, or plain rsaEncryption without PSS.
			if (usePss)
			{
				signerInfo.DigestAlgorithm.Oid.Value = "1.2.840.113549.1.1.10";
				OaepParameters pssParameters = new OaepParameters(algorithm.Oid.Value, algorithm.Oid.Value, saltLength);
				signerInfo.DigestAlgorithm.Payload = pssParameters;
			}
			else
			{
				signerInfo.DigestAlgorithm.Oid.Value = "1.2.840.113549.1.1.1";
			}
			// A signing result that is not a byte array leaves the signature value null.
			signerInfo.SignatureParameters.content = signature as byte[];
			return signerInfo;
		}

		/// <summary>
		/// Maps the numeric codes to digest OIDs: 1 is SHA-1, 2 is MD5, 3 is SHA-224, 4 is SHA-256,
		/// 5 is SHA-384 and 6 is SHA-512. Any other code throws error 194.
		/// </summary>
		public static AlgorithmIdentifierCodec GetHashAlgorithmId(int hashAlgorithm)
		{
			AlgorithmIdentifierCodec algorithm = new AlgorithmIdentifierCodec();
			if (hashAlgorithm == 1)
			{
				algorithm.Oid.Value = "1.3.14.3.2.26";
			}
			else if (hashAlgorithm == 2)
			{
				algorithm.Oid.Value = "1.2.840.113549.2.5";
			}
			else if (hashAlgorithm == 4)
			{
				algorithm.Oid.Value = "2.16.840.1.101.3.4.2.1";
			}
			else if (hashAlgorithm == 5)
			{
				algorithm.Oid.Value = "2.16.840.1.101.3.4.2.2";
			}
			else if (hashAlgorithm == 6)
			{
				algorithm.Oid.Value = "2.16.840.1.101.3.4.2.3";
			}
			else
			{
				if (hashAlgorithm != 3)
				{
					throw new OpmlException(194, "Unrecognized hash algorithm.");
				}
				algorithm.Oid.Value = "2.16.840.1.101.3.4.2.4";
			}
			return algorithm;
		}

		/// <summary>
		/// Decodes the certificate's WQ() bytes; a decode failure becomes error 10280, whose text
		/// carries WP() and Ta() from the holder.
		/// </summary>
		public static SignedDataEncoder ParseCertificate(CertificateHolder certificate)
		{
			SignedDataEncoder encoder = new SignedDataEncoder();
			try
			{
				encoder.ReadComplete(certificate.WQ());
			}
			catch (Exception)
			{
				throw new OpmlException(10280, "Unable to parse certificate.(Issuer=" + certificate.WP() + ", SerialNum=" + certificate.Ta() + ")");
			}
			return encoder;
		}

		/// <summary>
		/// Adds the already parsed certificate first. With includeChain, the holder's x() array is
		/// added from index 1 onward, so element 0 is not added; a null array adds nothing more.
		/// </summary>
		public static void AddCertificates(CertificateExtensionsCodec certificates, CertificateHolder certificate, SignedDataEncoder encoded, bool includeChain)
		{
			CertificateChoiceEncoder choice = new CertificateChoiceEncoder();
			choice.CertificateChoice = encoded;
			certificates.Add(choice);
			CertificateHolder[] chain = (includeChain ? certificate.x() : null);
			if (chain == null)
			{
				return;
			}
			for (int i = 1; i < chain.Length; i++)
			{
				CertificateChoiceEncoder chainChoice = new CertificateChoiceEncoder();
				SignedDataEncoder chainEncoded = ParseCertificate(chain[i]);
				chainChoice.CertificateChoice = chainEncoded;
				certificates.Add(chainChoice);
			}
		}

		/// <summary>
		/// Maps the digest OID to a hash name for HashComputer.ComputeHash2; the OID set matches
		/// GetHashAlgorithmId. An unknown OID throws error 220, and cryptographic failures are
		/// rethrown wrapped in OpmlException.
		/// </summary>
		private static byte[] ComputeDigest(byte[] data, string oid)
		{
			string hashName = "";
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "1.2.840.113549.2.5", 220, 161))
			{
				hashName = "md5";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "1.3.14.3.2.26", 592, 557))
			{
				hashName = "sha1";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "2.16.840.1.101.3.4.2.1", 26, 103))
			{
				hashName = "sha-256";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "2.16.840.1.101.3.4.2.2", 406, 491))
			{
				hashName = "sha-384";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "2.16.840.1.101.3.4.2.3", 563, 590))
			{
				hashName = "sha-512";
			}
			else
			{
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(oid, "2.16.840.1.101.3.4.2.4", 470, 427))
				{
					throw new OpmlException(220, "Unable to compute message digest.");
				}
				hashName = "sha-224";
			}
			try
			{
				return HashComputer.ComputeHash2(hashName, data);
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(ex);
			}
		}

		internal sealed class ReadBuffer
		{
			internal TypedList<ItemEntry> Handles;

			internal int Position;

			internal int Limit;

			internal ReadBuffer()
			{
			}
		}
	}
	internal sealed partial class MimePartWriter : StreamAdapter
	{
		/// <summary>
		/// Per-part state. Primary receives the raw undecoded bytes, Secondary the decoded output,
		/// and Index counts the bytes waiting in Table. Title holds the content type, Description
		/// the path of the file written, Alias the file name reported, Owner the quoted-printable
		/// decoder, and Payload the in-memory content captured at Close.
		/// </summary>
		private FileRecord part;

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct FileRecord {
			internal StreamAdapter Primary;
			internal StreamAdapter Secondary;
			internal int Index;
			internal string Title;
			internal string Description;
			internal string Alias;
			internal QuotedPrintableStreamDecoder Owner;
			internal byte[] Payload;
		}

		/// <summary>
		/// Defaults to no outer headers and name source 0, which reads the file name only from
		/// Content-Disposition.
		/// </summary>
		public MimePartWriter(string directory, string headers, bool decodeQuotedPrintable, StreamAdapter mirror, StreamAdapter output, AttributeCollector collector)
			: this(directory, headers, decodeQuotedPrintable, mirror, output, collector, null)
		{
		}

		public MimePartWriter(string directory, string headers, bool decodeQuotedPrintable, StreamAdapter mirror, StreamAdapter output, AttributeCollector collector, string outerHeaders)
			: this(directory, headers, decodeQuotedPrintable, mirror, output, collector, outerHeaders, 0)
		{
		}

		/// <summary>
		/// Chooses the decoder from Content-Transfer-Encoding: base64 gets a Base64Decoder, and
		/// quoted-printable gets its decoder only when decodeQuotedPrintable is set. The file name
		/// comes from the Content-Disposition filename. If that is missing, name source 2 or -1
		/// also tries the Content-Type filename and name parameters, and 1 or -1 then tries the
		/// outer headers; parse errors in these fallbacks are ignored.
		/// </summary>
		public MimePartWriter(string directory, string headers, bool decodeQuotedPrintable, StreamAdapter mirror, StreamAdapter output, AttributeCollector collector, string outerHeaders, int nameSource)
		{
			part.Primary = null;
			part.Secondary = null;
			part.Index = 0;
			Table = new byte[65536];
			part.Title = "";
			part.Description = "";
			part.Alias = "";
			Reader = null;
			part.Owner = null;
			part.Payload = new byte[0];
			part.Primary = mirror;
			EntryList headerList = new EntryList();
			HeaderCollection.ParseInto(headerList, headers);
			string transferEncoding = MelmeTro.includes.infoModal_rst.GetPathPart<string>(HeaderCollection.GetValueOf(headerList, "Content-Transfer-Encoding"), 859, 876);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(transferEncoding, "base64", 876, 785))
			{
				Reader = new Base64Decoder();
			}
			else if (decodeQuotedPrintable && MelmeTro.unauth_rst.StringsEqual<string, string>(transferEncoding, "quoted-printable", 104, 21))
			{
				part.Owner = new QuotedPrintableStreamDecoder();
			}
			part.Title = MelmeTro.includes.infoModal_rst.GetPathPart<string>(HeaderCollection.GetValueOf(headerList, "Content-Type"), 919, 928);
			bool noFileName = false;
			bool renamed = false;
			bool duplicate = false;
			string fileName = GetDispositionFileName(HeaderCollection.GetValueOf(headerList, "Content-Disposition"));
			noFileName = BufferHelper.IsNullOrEmpty(fileName);
			if (noFileName && (nameSource == 2 || nameSource == -1))
			{
				try
				{
					fileName = GetDispositionFileName(HeaderCollection.GetValueOf(headerList, "Content-Type"));
					if (BufferHelper.IsNullOrEmpty(fileName))
					{
						fileName = GetHeaderParameter(HeaderCollection.GetValueOf(headerList, "Content-Type"), "name");
					}
					noFileName = BufferHelper.IsNullOrEmpty(fileName);
				}
				catch (Exception)
				{
				}
			}
			if (noFileName && !BufferHelper.IsNullOrEmpty(outerHeaders) && (nameSource == 1 || nameSource == -1))
			{
				try
				{
					EntryList outerList = new EntryList();
					HeaderCollection.ParseInto(outerList, outerHeaders);
					fileName = GetDispositionFileName(HeaderCollection.GetValueOf(outerList, "Content-Disposition"));
					if (BufferHelper.IsNullOrEmpty(fileName))
					{
						fileName = GetHeaderParameter(HeaderCollection.GetValueOf(outerList, "Content-Type"), "name");
					}
					noFileName = BufferHelper.IsNullOrEmpty(fileName);
				}
				catch (Exception)
				{
				}
			}
			string originalName = fileName;
			// renamed is set when sanitizing changed a name that was present.
			fileName = SanitizeFileName(fileName);
			if (!noFileName)
			{
				renamed = !MelmeTro.unauth_rst.StringsEqual<string, string>(originalName, fileName, 115, 14);
			}
			if (ValueHelper.MeasureStringLength<string>(directory, 994, 1015) > 0)
			{
				new FileNode(directory).EnsureDirectory();
			}
			// The default extension comes from the content type, taking the first match of x12,
			// edifact or xml, else .edi. A file name supplied with a dot replaces it.
			string extension = "";
			string basePath = "";
			if (StringIndexer.N<string, string>(part.Title, "x12", 367, 287) > -1)
			{
				extension = ".x12";
			}
			else if (StringIndexer.N<string, string>(part.Title, "edifact", 736, 656) > -1)
			{
				extension = ".edifact";
			}
			else if (StringIndexer.N<string, string>(part.Title, "xml", 297, 345) > -1)
			{
				extension = ".xml";
			}
			else
			{
				extension = ".edi";
			}
			if (fileName != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(fileName, "", 157, 224))
			{
				// For example, "invoice.edi" in directory D gives a base path of D joined with
				// "invoice" and the extension ".edi"; a name without a dot gets no extension.
				int dot = StringIndexer.N<string, string>(fileName, ".", 543, 623);
				if (dot != -1)
				{
					basePath = MelmeTro.help.odata.pg_apiusers_rst.CombinePath<string, string>(directory, BufferHelper.o(fileName, 0, dot), 399, 407);
					extension = BufferHelper.Substring2(fileName, dot);
				}
				else
				{
					basePath = MelmeTro.help.odata.pg_apiusers_rst.CombinePath<string, string>(directory, fileName, 960, 984);
					extension = "";
				}
			}
			else
			{
				// Without a file name, the base path is named from DateValue.FormatCurrent("").
				basePath = MelmeTro.help.odata.pg_apiusers_rst.CombinePath<string, string>(directory, DateValue.FormatCurrent(""), 575, 551);
			}
			part.Alias = fileName;
			// Certificate-exchange parts are not written to a file, a caller stream or a receipt.
			// Clearing these values sends them to a StreamBuffer, so the bytes are read back
			// through GetContentBytes.
			if (StringIndexer.N<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(part.Title, 380, 331), "application/ediint-cert-exchange+xml", 743, 663) > -1)
			{
				part.Alias = "";
				directory = "";
				collector = null;
				output = null;
			}
			// Output goes to output if given, else to a new file in directory, else to memory.
			if (output != null)
			{
				part.Secondary = output;
			}
			else if (!MelmeTro.unauth_rst.StringsEqual<string, string>(directory, "", 251, 134))
			{
				try
				{
					part.Description = GetAvailableFileName(basePath, extension);
					part.Secondary = new FileOutputStream(part.Description);
					// duplicate is set when the free path differs from the first choice, that is,
					// when a "-duplicate-N" suffix was needed.
					duplicate = !MelmeTro.unauth_rst.StringsEqual<string, string>(part.Description, basePath + extension, 679, 730);
				}
				catch (Exception ex)
				{
					throw new OpmlException(304, OpmlException.GetErrorText(ex));
				}
			}
			else
			{
				part.Secondary = new StreamBuffer();
			}
			try
			{
				// If writing the receipt entry fails with OpmlException, the output is closed and
				// a file created for it is removed when accessible, before the exception is
				// rethrown.
				if (collector != null && collector is ReceiptWriter)
				{
					((ReceiptWriter)collector).WriteEntry(part.Alias, part.Title, noFileName, renamed, duplicate);
				}
			}
			catch (OpmlException ex)
			{
				try
				{
					part.Secondary.Close();
				}
				catch (IOException)
				{
				}
				try
				{
					if (!BufferHelper.IsNullOrEmpty(part.Description))
					{
						FileNode file = new FileNode(part.Description);
						if (file.IsAccessible())
						{
							file.TryRemove();
						}
					}
				}
				catch (Exception)
				{
				}
				throw ex;
			}
		}

		/// <summary>
		/// The byte is stored only after a full Table has been flushed, so the index never exceeds
		/// Table.Length.
		/// </summary>
		public override void WriteByte(int value)
		{
			if (part.Index >= Table.Length)
			{
				FlushBuffer();
			}
			Table[part.Index++] = (byte)value;
		}

		public override void WriteBytes(byte[] buffer)
		{
			WriteRange(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Copies in pieces no larger than the free room in Table, flushing whenever it fills. For
		/// example, writing 100000 bytes into an empty 65536-byte Table flushes once after 65536
		/// bytes and leaves 34464 waiting.
		/// </summary>
		public override void WriteRange(byte[] buffer, int offset, int count)
		{
			int written = 0;
			while (written < count)
			{
				if (part.Index >= Table.Length)
				{
					FlushBuffer();
				}
				int length = Math.Min(Table.Length - part.Index, count - written);
				Array.Copy(buffer, offset, Table, part.Index, length);
				part.Index += length;
				offset += length;
				written += length;
			}
		}

		/// <summary>
		/// Raw bytes go to the mirror as written. The target receives them decoded by whichever
		/// decoder the constructor chose, or unchanged if none was chosen.
		/// </summary>
		private void FlushBuffer()
		{
			if (part.Primary != null)
			{
				part.Primary.WriteRange(Table, 0, part.Index);
			}
			if (Reader != null)
			{
				part.Secondary.WriteBytes(Reader.Decode(Table, 0, part.Index));
			}
			else if (part.Owner != null)
			{
				part.Secondary.WriteBytes(part.Owner.a(Table, 0, part.Index));
			}
			else
			{
				part.Secondary.WriteRange(Table, 0, part.Index);
			}
			part.Index = 0;
		}

		public override void Flush()
		{
			FlushBuffer();
			if (part.Primary != null)
			{
				part.Primary.Flush();
			}
			part.Secondary.Flush();
		}

		/// <summary>
		/// Flush errors are swallowed so both streams are still closed; the in-memory buffer's
		/// bytes are captured into Payload before it is closed.
		/// </summary>
		public override void Close()
		{
			try
			{
				Flush();
			}
			catch (Exception)
			{
			}
			if (part.Secondary is StreamBuffer)
			{
				part.Payload = ((StreamBuffer)part.Secondary).ToBytes();
			}
			if (part.Primary != null)
			{
				part.Primary.Close();
			}
			part.Secondary.Close();
		}

		/// <summary>
		/// Empty unless the output was a StreamBuffer and Close has run.
		/// </summary>
		public byte[] GetContentBytes()
		{
			return part.Payload;
		}

		public string GetContentType()
		{
			return part.Title;
		}

		public string GetFileName()
		{
			return part.Alias;
		}

		public string GetOutputName()
		{
			return part.Description;
		}

		private string GetDispositionFileName(string header)
		{
			return GetHeaderParameter(header, "filename");
		}

		/// <summary>
		/// When the ';' found by StringIndexer.N is past position 0, everything up to it is
		/// dropped; the rest is parsed as attributes and name is looked up. For example,
		/// "attachment; filename=a.edi" is parsed from " filename=a.edi".
		/// </summary>
		private string GetHeaderParameter(string header, string name)
		{
			int semicolon = StringIndexer.N<string, string>(header, ";", 2, 114);
			if (semicolon > 0)
			{
				header = BufferHelper.Substring2(header, semicolon + 1);
			}
			object attributes = ParameterItem.ParseAttributes(header);
			return ParameterItem.FindValue(attributes as EntryList, name);
		}

		/// <summary>
		/// Returns basePath plus extension if that file does not yet exist and can be created.
		/// Otherwise it tries "-duplicate-1" up to "-duplicate-1000", for example
		/// "invoice-duplicate-1.edi". If no candidate could be created, the last one tried, with
		/// suffix 1000, is returned.
		/// </summary>
		private string GetAvailableFileName(string basePath, string extension)
		{
			string path = basePath + extension;
			FileNode file = new FileNode(path);
			if (!file.IsAccessible() && file.TryCreateFile())
			{
				return path;
			}
			int counter = 1;
			while (counter <= 1000)
			{
				path = basePath + "-duplicate-" + counter + extension;
				file = new FileNode(path);
				if (!file.IsAccessible() && file.TryCreateFile())
				{
					break;
				}
				counter++;
			}
			return path;
		}

		/// <summary>
		/// The larger of the positions reported for '\\' and '/' is taken; when it is not negative,
		/// the position after it goes to Q. Each of ? &lt; &gt; : * | and the double quote is then
		/// passed to pi with an empty replacement.
		/// </summary>
		private string SanitizeFileName(string name)
		{
			ByteBuffer3 builder = new ByteBuffer3();
			builder.x(name);
			int backslash = builder.hk('\\');
			int slash = builder.hk('/');
			int separator = ((backslash > slash) ? backslash : slash);
			if (separator >= 0)
			{
				builder.Q(separator + 1);
			}
			builder.pi("?", "");
			builder.pi("<", "");
			builder.pi(">", "");
			builder.pi(":", "");
			builder.pi("*", "");
			builder.pi("|", "");
			builder.pi("\"", "");
			return builder.o();
		}
	}
}
