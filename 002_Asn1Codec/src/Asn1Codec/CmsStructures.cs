/*
 * Encodes and decodes nested BER structures for signed messages. Most classes hold their fields as
 * child values and encode them in order into a scratch BerStream. That stream is then tagged with
 * the class's own expectedTag and copied into the caller's stream. Decoding walks the same fields
 * in the same order, passing the running offset from child to child, and stops early, returning
 * the current offset, once a child reports it is not complete. Optional context-tagged fields are
 * found by peeking at the next tag byte, and a flag records that the peek ran, so its result is
 * kept. List classes encode their stored items in order and build one new item per decoded entry
 * through CreateNextNode.
 */
namespace Asn1Codec
{
	/// <summary>
	/// A SEQUENCE (tag 48) with an optional leading [0] element (byte 160), six fields decoded
	/// unconditionally, then three optional constructed elements tagged [1], [2] and [3] (bytes 161
	/// to 163).
	/// </summary>
	internal sealed class ContentBodyEncoder : AsnValue
	{
		internal ExplicitElement Header;
		internal SecureChannelEncoder Body;
		internal OptionalElement Digests;
		internal DistinguishedNameWrapper Attributes;
		internal DigestAlgorithmSet Signature;
		internal DistinguishedNameWrapper Extras;
		internal SubjectPublicKeyElement Trailer;
		internal AsnConstructed FirstTagged;
		internal AsnConstructed SecondTagged;
		internal AsnConstructed ThirdTagged;
		/// <summary>
		/// taggedChecks.Enabled, secondTaggedChecked and taggedChecks.Inverted record, one per
		/// trailing element, that its presence probe has already run during decoding; the
		/// Md4Hash.Options object serves only as two booleans here.
		/// </summary>
		private bool secondTaggedChecked;
		private Md4Hash.Options taggedChecks;

		public ContentBodyEncoder()
		{
			taggedChecks = new Md4Hash.Options();
			Header = new ExplicitElement(160);
			Body = new SecureChannelEncoder();
			Digests = new OptionalElement();
			Attributes = new DistinguishedNameWrapper();
			Signature = new DigestAlgorithmSet();
			Extras = new DistinguishedNameWrapper();
			Trailer = new SubjectPublicKeyElement();
			FirstTagged = new AsnConstructed();
			SecondTagged = new AsnConstructed();
			ThirdTagged = new AsnConstructed();
			taggedChecks.Enabled = false;
			secondTaggedChecked = false;
			taggedChecks.Inverted = false;
			expectedTag = 48;
			FirstTagged.SetExpectedTag(161);
			SecondTagged.SetExpectedTag(162);
			ThirdTagged.SetExpectedTag(163);
			// All three trailing elements start absent: Encode skips them until a caller sets
			// their flag, and decoding sets the flag only when the matching tag byte is seen.
			FirstTagged.SetFlag(false);
			SecondTagged.SetFlag(false);
			ThirdTagged.SetFlag(false);
			// The [0] header wraps a UriPathElement, and Encode writes it only when Header.flag is
			// set.
			Header.Inner = new UriPathElement();
		}

		public override void Encode(BerStream encoder)
		{
			// Children are collected in a scratch stream, which SetTag labels with this sequence's
			// tag before its bytes are copied into the caller's encoder.
			BerStream content = new BerStream();
			if (Header.flag)
			{
				Header.Encode(content);
			}
			Body.Encode(content);
			Digests.Encode(content);
			Attributes.Encode(content);
			Signature.Encode(content);
			Extras.Encode(content);
			Trailer.Encode(content);
			content.SetTag(expectedTag);
			if (FirstTagged.GetFlag())
			{
				// The context tag is set again just before each write, so the element carries [1],
				// [2] or [3] even if its expected tag was changed after construction.
				FirstTagged.SetExpectedTag(161);
				FirstTagged.Encode(content);
			}
			if (SecondTagged.GetFlag())
			{
				SecondTagged.SetExpectedTag(162);
				SecondTagged.Encode(content);
			}
			if (ThirdTagged.GetFlag())
			{
				ThirdTagged.SetExpectedTag(163);
				ThirdTagged.Encode(content);
			}
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			// With no bytes left, the offset comes back unchanged and no field is decoded.
			if (offset >= blob.Length)
			{
				return offset;
			}
			// Only byte 160 means the header is present; otherwise it is marked absent and Body
			// decodes from the same offset. For example, contents that start with 48 skip the
			// header and hand that 48 to Body.
			if (ReadByteAt(blob, offset) == 160)
			{
				offset = Header.DecodeContents(blob, offset);
			}
			else
			{
				Header.SetFlag(false);
			}
			offset = Body.DecodeContents(blob, offset);
			// Each unconditional child must finish before the next one starts; an incomplete child
			// ends this call, and its offset is returned.
			if (!Body.complete)
			{
				return offset;
			}
			offset = Digests.DecodeContents(blob, offset);
			if (!Digests.complete)
			{
				return offset;
			}
			offset = Attributes.DecodeContents(blob, offset);
			if (!Attributes.complete)
			{
				return offset;
			}
			offset = Signature.DecodeContents(blob, offset);
			if (!Signature.complete)
			{
				return offset;
			}
			offset = Extras.DecodeContents(blob, offset);
			if (!Extras.complete)
			{
				return offset;
			}
			offset = Trailer.DecodeContents(blob, offset);
			if (!Trailer.complete)
			{
				return offset;
			}
			// The [1] probe runs only once, because CheckFirstTagged sets Enabled, so if
			// DecodeValue runs again on this object the earlier decision stands. At the end of the
			// data the probe is skipped and the method returns before reaching
			// DecodeEndOfContents.
			if (!taggedChecks.Enabled)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				CheckFirstTagged(blob, offset);
			}
			if (FirstTagged.GetFlag())
			{
				offset = FirstTagged.DecodeContents(blob, offset);
			}
			// Same one-time probe for [2], guarded by secondTaggedChecked.
			if (!secondTaggedChecked)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				CheckSecondTagged(blob, offset);
			}
			if (SecondTagged.GetFlag())
			{
				offset = SecondTagged.DecodeContents(blob, offset);
			}
			// Same one-time probe for [3], guarded by taggedChecks.Inverted.
			if (!taggedChecks.Inverted)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				CheckThirdTagged(blob, offset);
			}
			if (ThirdTagged.GetFlag())
			{
				offset = ThirdTagged.DecodeContents(blob, offset);
			}
			// The sequence is closed at the offset just past the last field that was read.
			return DecodeEndOfContents(blob, offset);
		}

		/// <summary>
		/// The flag is set only on a match and is never cleared here, so a flag a caller set before
		/// decoding stays set even when the byte differs.
		/// </summary>
		private void CheckFirstTagged(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 161)
			{
				FirstTagged.SetFlag(true);
			}
			taggedChecks.Enabled = true;
		}

		private void CheckSecondTagged(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 162)
			{
				SecondTagged.SetFlag(true);
			}
			secondTaggedChecked = true;
		}

		private void CheckThirdTagged(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 163)
			{
				ThirdTagged.SetFlag(true);
			}
			taggedChecks.Inverted = true;
		}
	}

	internal sealed partial class SignedDataEncoder2 : AsnValue
	{
		/// <summary>
		/// Content, DigestList and CertificateList are read and written in this fixed order under a
		/// SEQUENCE tag, and none of them is optional.
		/// </summary>
		internal ContentBodyEncoder Content = new ContentBodyEncoder();
		internal OptionalElement DigestList = new OptionalElement();
		internal RawByteField CertificateList = new RawByteField();

		public SignedDataEncoder2()
		{
			expectedTag = 48;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			Content.Encode(content);
			DigestList.Encode(content);
			CertificateList.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			// The first child that is not complete ends the call with its offset;
			// DecodeEndOfContents runs only after all three have finished.
			offset = Content.DecodeContents(blob, offset);
			if (!Content.complete)
			{
				return offset;
			}
			offset = DigestList.DecodeContents(blob, offset);
			if (!DigestList.complete)
			{
				return offset;
			}
			offset = CertificateList.DecodeContents(blob, offset);
			if (!CertificateList.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	/// <summary>
	/// Adds nothing to OptionalElement; it gives the null field of ExtendedCertificateChoice its
	/// own type.
	/// </summary>
	internal sealed class EmptyAlgorithmIdentifier : OptionalElement
	{
		public EmptyAlgorithmIdentifier()
		{
		}
	}

	internal sealed partial class MaskGenAlgorithm2 : OptionalElement
	{
		internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();

		public MaskGenAlgorithm2()
		{
			// The outer identifier is the MGF1 OID, and its parameter is the nested HashAlgorithm,
			// which defaults to SHA-1.
			Identifier.oid = "1.2.840.113549.1.1.8";
			OptionalPayload = HashAlgorithm;
			// The inner algorithm's optional parameters are marked absent, so only its OID is
			// encoded.
			HashAlgorithm.OptionalPayload.SetFlag(false);
			HashAlgorithm.Identifier.oid = "1.3.14.3.2.26";
		}
	}

	/// <summary>
	/// Holds the hash algorithm, mask generator, salt length and trailer field, each wrapped in its
	/// own explicit context tag [0] to [3] inside a SEQUENCE.
	/// </summary>
	internal sealed class DigestAndSaltParams : AsnValue
	{
		internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();
		internal MaskGenAlgorithm2 MaskGenerator = new MaskGenAlgorithm2();
		internal AsnInteger SaltLength = new AsnInteger();
		internal AsnInteger TrailerField = new AsnInteger();

		public DigestAndSaltParams()
		{
			// Defaults are SHA-1 for the hash, a 20-byte salt and trailer field 1; the decoder
			// keeps these for any field that is absent.
			HashAlgorithm.Identifier.oid = "1.3.14.3.2.26";
			HashAlgorithm.OptionalPayload.SetFlag(false);
			SaltLength.value = 20;
			TrailerField.value = 1;
			expectedTag = 48;
		}

		/// <summary>
		/// Starts from the same defaults, then replaces the message hash OID and the mask
		/// generator's hash OID.
		/// </summary>
		public DigestAndSaltParams(string hashOid, string maskHashOid, int saltLength)
		{
			HashAlgorithm.Identifier.oid = "1.3.14.3.2.26";
			HashAlgorithm.OptionalPayload.SetFlag(false);
			SaltLength.value = 20;
			TrailerField.value = 1;
			expectedTag = 48;
			HashAlgorithm.Identifier.oid = hashOid;
			MaskGenerator.HashAlgorithm.Identifier.oid = maskHashOid;
			// A negative saltLength is replaced by the digest size in bytes. For example, if
			// GetHashSize reports 256 for the named hash, the salt length becomes 256 / 8 = 32.
			if (saltLength < 0)
			{
				try
				{
					saltLength = CryptoHelper3.GetHashSize(ThisQuarterRange.CreateHashAlgorithm<string>(ObjectIdentifiers.GetHashAlgorithmName(hashOid), '\u009E', 'á')) / 8;
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					// A failure to name or create the hash is rethrown as a MimeCodecException
					// wrapping the original; other exception types pass through unchanged.
					throw new MimeCodecException(ex);
				}
			}
			SaltLength.value = saltLength;
		}

		/// <summary>
		/// The four context-tagged fields may each be missing; a missing one keeps its constructor
		/// default, so with the parameterless constructor an absent salt length stays 20 and an
		/// absent trailer field stays 1. The method reads the next tag byte after every step
		/// only while the contents have data, and it finishes by matching the end of the
		/// contents.
		/// </summary>
		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			AsnValue tagged;
			// end is the smaller of the buffer length and the end of this value's declared
			// contents, or the buffer end for indefinite length, so a probe cannot read a
			// following sibling's tag. Example: offset 10 and contentLength 6 in a 40-byte blob
			// give end 16.
			int end = indefinite ? blob.Length : System.Math.Min(blob.Length, offset + contentLength);
			if (offset < end && ReadByteAt(blob, offset) == 160)
			{
				// The explicit tag is unwrapped by decoding a plain AsnValue that expects it; the
				// wrapped field is then decoded from those contents alone.
				tagged = new AsnValue();
				tagged.SetExpectedTag(160);
				offset = tagged.DecodeContents(blob, offset);
				HashAlgorithm.DecodeAll(tagged.contents);
			}
			// Tags are tested only in ascending order, so a field that appears after a
			// higher-numbered one is left unread when DecodeEndOfContents runs.
			if (offset < end && ReadByteAt(blob, offset) == 161)
			{
				tagged = new AsnValue();
				tagged.SetExpectedTag(161);
				offset = tagged.DecodeContents(blob, offset);
				MaskGenerator.DecodeAll(tagged.contents);
			}
			if (offset < end && ReadByteAt(blob, offset) == 162)
			{
				tagged = new AsnValue();
				tagged.SetExpectedTag(162);
				offset = tagged.DecodeContents(blob, offset);
				SaltLength.DecodeAll(tagged.contents);
			}
			if (offset < end && ReadByteAt(blob, offset) == 163)
			{
				tagged = new AsnValue();
				tagged.SetExpectedTag(163);
				offset = tagged.DecodeContents(blob, offset);
				TrailerField.DecodeAll(tagged.contents);
			}
			return DecodeEndOfContents(blob, offset);
		}

		public override void Encode(BerStream encoder)
		{
			// All four fields are always written, defaults included; each is encoded into its own
			// stream, which is then tagged [0] to [3].
			BerStream content = new BerStream();
			BerStream field = new BerStream();
			HashAlgorithm.Encode(field);
			field.SetTag(160);
			content.WriteEncoded(field.ReadValue());
			// A fresh stream for each field makes every wrapper hold exactly one field.
			field = new BerStream();
			MaskGenerator.Encode(field);
			field.SetTag(161);
			content.WriteEncoded(field.ReadValue());
			field = new BerStream();
			SaltLength.Encode(field);
			field.SetTag(162);
			content.WriteEncoded(field.ReadValue());
			field = new BerStream();
			TrailerField.Encode(field);
			field.SetTag(163);
			content.WriteEncoded(field.ReadValue());
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}
	}

	internal sealed partial class ContentInfoSequence : AsnValue
	{
		internal UriPathElement VersionField = new UriPathElement();
		internal SignedDataEncoder2 SignedContent = new SignedDataEncoder2();
		internal AsnConstructed SignerInfoField = new AsnConstructed();

		public ContentInfoSequence()
		{
			expectedTag = 48;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			VersionField.Encode(content);
			SignedContent.Encode(content);
			SignerInfoField.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			// VersionField, SignedContent and SignerInfoField are all required, in that order; the
			// first incomplete one ends the call.
			offset = VersionField.DecodeContents(blob, offset);
			if (!VersionField.complete)
			{
				return offset;
			}
			offset = SignedContent.DecodeContents(blob, offset);
			if (!SignedContent.complete)
			{
				return offset;
			}
			offset = SignerInfoField.DecodeContents(blob, offset);
			if (!SignerInfoField.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	/// <summary>
	/// The alternative that CertificateChoice creates when the next tag byte is 160: a header
	/// sequence, an empty identifier and a raw extensions field, read in that order.
	/// </summary>
	internal sealed class ExtendedCertificateChoice : AsnValue
	{
		internal ContentInfoSequence ContentHeader = new ContentInfoSequence();
		internal EmptyAlgorithmIdentifier NullField = new EmptyAlgorithmIdentifier();
		internal RawByteField ExtensionsField = new RawByteField();

		public ExtendedCertificateChoice()
		{
			expectedTag = 48;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			ContentHeader.Encode(content);
			NullField.Encode(content);
			ExtensionsField.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			offset = ContentHeader.DecodeContents(blob, offset);
			if (!ContentHeader.complete)
			{
				return offset;
			}
			offset = NullField.DecodeContents(blob, offset);
			if (!NullField.complete)
			{
				return offset;
			}
			offset = ExtensionsField.DecodeContents(blob, offset);
			if (!ExtensionsField.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	// Certificate or extended certificate.
	internal sealed class CertificateChoice : AsnNamedValue
	{
		/// <summary>
		/// Error code thrown by Encode when neither alternative is set.
		/// </summary>
		public const int ChoiceErrorCode = 226;
		internal SignedDataEncoder2 GeneralChoice;
		internal ExtendedCertificateChoice ExtendedChoice;

		public CertificateChoice()
		{
			GeneralChoice = null;
			ExtendedChoice = null;
			// isNamed records that decoding has already picked an alternative, so later calls
			// reuse it.
			isNamed = false;
		}

		public override void Encode(BerStream encoder)
		{
			if (GeneralChoice == null && ExtendedChoice == null)
			{
				throw new MimeCodecException(ChoiceErrorCode,
					"None of the choices were specified in ExtendedCertificateOrCertificate.");
			}
			// If both alternatives are set, only GeneralChoice is written.
			if (GeneralChoice != null)
			{
				GeneralChoice.Encode(encoder);
			}
			else if (ExtendedChoice != null)
			{
				ExtendedChoice.Encode(encoder);
			}
		}

		public override int DecodeContents(byte[] blob, int offset)
		{
			// Once the choice is complete, further calls consume nothing.
			if (complete)
			{
				return offset;
			}
			// The alternative is picked once, from the first tag byte: 160 selects ExtendedChoice,
			// 48 selects GeneralChoice, and any other byte throws code 222. With no bytes left,
			// nothing is picked and the offset is returned.
			if (!isNamed)
			{
				GeneralChoice = null;
				ExtendedChoice = null;
				if (offset >= blob.Length)
				{
					return offset;
				}
				if (ReadByteAt(blob, offset) == 160)
				{
					ExtendedChoice = new ExtendedCertificateChoice();
					isNamed = true;
				}
				else if (ReadByteAt(blob, offset) == 48)
				{
					GeneralChoice = new SignedDataEncoder2();
					isNamed = true;
				}
				else
				{
					throw new MimeCodecException(222,
						"Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
				}
			}
			if (ExtendedChoice != null)
			{
				offset = ExtendedChoice.DecodeContents(blob, offset);
				// The chosen alternative's header size, content length and completion are copied,
				// so this wrapper reports them as its own to the enclosing list.
				headerSize = ExtendedChoice.headerSize;
				contentLength = ExtendedChoice.contentLength;
				complete = ExtendedChoice.complete;
			}
			else if (GeneralChoice != null)
			{
				offset = GeneralChoice.DecodeContents(blob, offset);
				headerSize = GeneralChoice.headerSize;
				contentLength = GeneralChoice.contentLength;
				complete = GeneralChoice.complete;
			}
			return offset;
		}
	}

	/// <summary>
	/// A SET (tag 49) of CertificateChoice items; during decoding, CreateNextNode supplies a fresh
	/// CertificateChoice for each item.
	/// </summary>
	internal sealed class CertificateChoicesSet : NodeListBase
	{
		public CertificateChoicesSet()
		{
			expectedTag = 49;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			int itemCount = 0;
			// Items are written in the order they are stored.
			while (itemCount < Elements.GetCount())
			{
				if (!(Elements.ReadAt(itemCount) is AsnValue))
				{
					throw new MimeCodecException(222,
						"Type validation error in ExtendedCertificatesAndCertificates.");
				}
				((CertificateChoice)Elements.ReadAt(itemCount)).Encode(content);
				++itemCount;
			}
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override AsnValue CreateNextNode()
		{
			return new CertificateChoice();
		}
	}

	/// <summary>
	/// A distinct OptionalElement type, so that DigestAlgorithmSet2 can check its items by type.
	/// </summary>
	internal sealed class AlgorithmIdentifier : OptionalElement
	{
		public AlgorithmIdentifier()
		{
		}
	}

	/// <summary>
	/// A SET (tag 49) of AlgorithmIdentifier items, with a fresh one created for each decoded item.
	/// </summary>
	internal sealed class DigestAlgorithmSet2 : NodeListBase
	{
		public DigestAlgorithmSet2()
		{
			expectedTag = 49;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			int itemCount = 0;
			while (itemCount < Elements.GetCount())
			{
				// The type check runs for each item as it is written, so a bad item throws after
				// earlier items are in the scratch stream, but before anything reaches the
				// caller's encoder.
				if (!(Elements.ReadAt(itemCount) is AlgorithmIdentifier))
				{
					throw new MimeCodecException(222,
						"Type validation error in DigestAlgorithmIdentifiers.");
				}
				((AlgorithmIdentifier)Elements.ReadAt(itemCount)).Encode(content);
				++itemCount;
			}
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override AsnValue CreateNextNode()
		{
			return new AlgorithmIdentifier();
		}
	}

	internal sealed class NullValue2 : ByteStringField
	{
		public NullValue2()
		{
		}
	}

	// Per-signer data: the signer, the algorithms used and the attributes.
	internal sealed partial class SignerInfoEntry : AsnValue
	{
		internal UriPathElement Version;
		internal SequenceElement SignerIdentifier;
		internal AlgorithmIdentifier DigestAlgorithm;
		internal SetOfAttributeValuesEncoder SignedAttributes;
		internal OptionalElement SignatureAlgorithm;
		internal NullValue2 UnsignedMarker;
		internal AsnConstructed UnsignedAttributes;
		/// <summary>
		/// attributeChecks.Enabled and attributeChecks.Inverted record that the signed and unsigned
		/// attribute probes have run.
		/// </summary>
		private Md4Hash.Options attributeChecks;

		public SignerInfoEntry()
		{
			attributeChecks = new Md4Hash.Options();
			Version = new UriPathElement();
			SignerIdentifier = new SequenceElement();
			DigestAlgorithm = new AlgorithmIdentifier();
			SignedAttributes = new SetOfAttributeValuesEncoder();
			SignatureAlgorithm = new AlgorithmIdentifier();
			UnsignedMarker = new NullValue2();
			UnsignedAttributes = new AsnConstructed();
			attributeChecks.Enabled = false;
			attributeChecks.Inverted = false;
			expectedTag = 48;
			// Both attribute sets start absent and are tagged [0] and [1] (bytes 160 and 161).
			SignedAttributes.SetFlag(false);
			UnsignedAttributes.SetFlag(false);
			SignedAttributes.expectedTag = 160;
			UnsignedAttributes.expectedTag = 161;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			Version.Encode(content);
			SignerIdentifier.Encode(content);
			DigestAlgorithm.Encode(content);
			// Each optional set is written only when flagged, and its context tag is set again
			// first.
			if (SignedAttributes.GetFlag())
			{
				SignedAttributes.SetExpectedTag(160);
				SignedAttributes.Encode(content);
			}
			SignatureAlgorithm.Encode(content);
			UnsignedMarker.Encode(content);
			if (UnsignedAttributes.GetFlag())
			{
				UnsignedAttributes.SetExpectedTag(161);
				UnsignedAttributes.Encode(content);
			}
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			offset = Version.DecodeContents(blob, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = SignerIdentifier.DecodeContents(blob, offset);
			if (!SignerIdentifier.complete)
			{
				return offset;
			}
			offset = DigestAlgorithm.DecodeContents(blob, offset);
			if (!DigestAlgorithm.complete)
			{
				return offset;
			}
			// The [0] probe runs once. Unlike the checks in ContentBodyEncoder,
			// MarkSignedAttributes also clears the flag on a mismatch, so decoding overrides any
			// flag set beforehand.
			if (!attributeChecks.Enabled)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				MarkSignedAttributes(blob, offset);
			}
			if (SignedAttributes.GetFlag())
			{
				offset = SignedAttributes.DecodeContents(blob, offset);
			}
			// SignatureAlgorithm and UnsignedMarker are required after the optional signed
			// attributes.
			offset = SignatureAlgorithm.DecodeContents(blob, offset);
			if (!SignatureAlgorithm.complete)
			{
				return offset;
			}
			offset = UnsignedMarker.DecodeContents(blob, offset);
			if (!UnsignedMarker.complete)
			{
				return offset;
			}
			// Unsigned attributes are probed only while bytes remain; at the end of the buffer the
			// method goes straight to DecodeEndOfContents instead of returning early.
			if (offset < blob.Length)
			{
				if (!attributeChecks.Inverted)
				{
					MarkUnsignedAttributes(blob, offset);
				}
				if (UnsignedAttributes.GetFlag())
				{
					offset = UnsignedAttributes.DecodeContents(blob, offset);
				}
			}
			return DecodeEndOfContents(blob, offset);
		}

		protected internal void MarkSignedAttributes(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 160)
			{
				SignedAttributes.SetFlag(true);
			}
			else
			{
				SignedAttributes.SetFlag(false);
			}
			attributeChecks.Enabled = true;
		}

		protected internal void MarkUnsignedAttributes(byte[] blob, int offset)
		{
			if ((ReadByteAt(blob, offset) & 160) == 160)
			{
				UnsignedAttributes.SetFlag(true);
			}
			else
			{
				UnsignedAttributes.SetFlag(false);
			}
			attributeChecks.Inverted = true;
		}
	}

	// Array of signer information objects.
	internal sealed partial class SignerInfoSet : NodeListBase
	{
		public SignerInfoSet()
		{
			expectedTag = 49;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			int itemCount = 0;
			while (itemCount < Elements.GetCount())
			{
				// Any item that is not a SignerInfoEntry throws code 222 before the set is copied
				// to the caller's encoder.
				if (!(Elements.ReadAt(itemCount) is SignerInfoEntry))
				{
					throw new MimeCodecException(222,
						"Type validation error in SignerInfos.");
				}
				((SignerInfoEntry)Elements.ReadAt(itemCount)).Encode(content);
				++itemCount;
			}
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override AsnValue CreateNextNode()
		{
			// Decoding adds one new SignerInfoEntry per item in the set.
			return new SignerInfoEntry();
		}
	}

	/// <summary>
	/// Version, digest algorithm set, encapsulated content, optional [0] certificates, optional [1]
	/// CRLs and signer infos, in that order under a SEQUENCE tag.
	/// </summary>
	internal sealed class SignedDataSequence : AsnValue
	{
		internal UriPathElement Version;
		internal DigestAlgorithmSet2 DigestAlgorithms;
		internal ContentTypeDispatcher EncapsulatedContent;
		internal CertificateChoicesSet Certificates;
		internal AsnConstructed Crls;
		internal SignerInfoSet SignerInfos;

		public SignedDataSequence()
		{
			Version = new UriPathElement();
			DigestAlgorithms = new DigestAlgorithmSet2();
			EncapsulatedContent = new ContentTypeDispatcher();
			Certificates = new CertificateChoicesSet();
			Crls = new AsnConstructed();
			SignerInfos = new SignerInfoSet();
			// isLengthKnown and isIndefinite serve here only as "certificates probed" and "CRLs
			// probed" flags; they start false, so each probe runs on the first decode.
			isLengthKnown = false;
			isIndefinite = false;
			expectedTag = 48;
			Certificates.expectedTag = 160;
			Crls.SetFlag(false);
		}

		public SignedDataSequence(Asn1Source source)
		{
			Version = new UriPathElement();
			DigestAlgorithms = new DigestAlgorithmSet2();
			EncapsulatedContent = new ContentTypeDispatcher();
			Certificates = new CertificateChoicesSet();
			Crls = new AsnConstructed();
			SignerInfos = new SignerInfoSet();
			isLengthKnown = false;
			isIndefinite = false;
			// The dispatcher built above is replaced by one built from source.
			EncapsulatedContent = new ContentTypeDispatcher(source);
			expectedTag = 48;
			Certificates.expectedTag = 160;
			Crls.SetFlag(false);
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			// Version is forced to 1 on every encode, overwriting any stored or decoded value.
			Version.value = 1;
			Version.Encode(content);
			DigestAlgorithms.Encode(content);
			EncapsulatedContent.Encode(content);
			if (Certificates.GetFlag())
			{
				Certificates.SetExpectedTag(160);
				Certificates.Encode(content);
			}
			if (Crls.GetFlag())
			{
				Crls.SetExpectedTag(161);
				Crls.Encode(content);
			}
			SignerInfos.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			offset = Version.DecodeContents(blob, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = DigestAlgorithms.DecodeContents(blob, offset);
			if (!DigestAlgorithms.complete)
			{
				return offset;
			}
			offset = EncapsulatedContent.DecodeContents(blob, offset);
			if (!EncapsulatedContent.complete)
			{
				return offset;
			}
			// The certificates probe runs once and sets or clears the flag from byte 160. At the
			// end of the data the method returns without closing the sequence.
			if (!isLengthKnown)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				CheckCertificates(blob, offset);
			}
			if (Certificates.GetFlag())
			{
				offset = Certificates.DecodeContents(blob, offset);
			}
			// The CRL probe runs once in the same way, using byte 161.
			if (!isIndefinite)
			{
				if (offset >= blob.Length)
				{
					return offset;
				}
				CheckCrls(blob, offset);
			}
			if (Crls.GetFlag())
			{
				offset = Crls.DecodeContents(blob, offset);
			}
			// SignerInfos is required and is read last, before the sequence is closed.
			offset = SignerInfos.DecodeContents(blob, offset);
			if (!SignerInfos.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}

		private void CheckCertificates(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 160)
			{
				Certificates.SetFlag(true);
			}
			else
			{
				Certificates.SetFlag(false);
			}
			isLengthKnown = true;
		}

		private void CheckCrls(byte[] blob, int offset)
		{
			if (ReadByteAt(blob, offset) == 161)
			{
				Crls.SetFlag(true);
			}
			else
			{
				Crls.SetFlag(false);
			}
			isIndefinite = true;
		}
	}

	internal sealed class EmptyExtension : ByteStringField
	{
		public EmptyExtension()
		{
		}
	}

	internal sealed partial class AlgorithmWithParams : AsnValue
	{
		/// <summary>
		/// Algorithm is followed by a required ParameterValue; if ParameterValue is incomplete, the
		/// sequence stays incomplete.
		/// </summary>
		internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
		internal EmptyExtension ParameterValue = new EmptyExtension();

		public AlgorithmWithParams()
		{
			expectedTag = 48;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			Algorithm.Encode(content);
			ParameterValue.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			offset = Algorithm.DecodeContents(blob, offset);
			if (!Algorithm.complete)
			{
				return offset;
			}
			offset = ParameterValue.DecodeContents(blob, offset);
			if (!ParameterValue.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	internal sealed partial class VersionNumber : OptionalElement
	{
		public VersionNumber()
		{
		}
	}

	internal sealed partial class VersionedDataSequence : AsnValue
	{
		internal UriPathElement Version = new UriPathElement();
		internal VersionNumber VersionNumberField = new VersionNumber();
		internal ContentTypeDispatcher Payload = new ContentTypeDispatcher();

		public VersionedDataSequence()
		{
			expectedTag = 48;
		}

		/// <summary>
		/// Only Payload differs from the parameterless constructor; Version and VersionNumberField
		/// keep their field initializers.
		/// </summary>
		public VersionedDataSequence(Asn1Source source)
		{
			expectedTag = 48;
			Payload = new ContentTypeDispatcher(source);
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			Version.Encode(content);
			VersionNumberField.Encode(content);
			Payload.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			// Version, VersionNumberField and Payload are all required and decoded in that order.
			offset = Version.DecodeContents(blob, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = VersionNumberField.DecodeContents(blob, offset);
			if (!VersionNumberField.complete)
			{
				return offset;
			}
			offset = Payload.DecodeContents(blob, offset);
			if (!Payload.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	/// <summary>
	/// Version followed by a SignedDataHeader, both required, inside a SEQUENCE.
	/// </summary>
	internal sealed class AttributeSequence : AsnValue
	{
		internal UriPathElement Version = new UriPathElement();
		internal SignedDataHeader Attributes = new SignedDataHeader();

		public AttributeSequence()
		{
			expectedTag = 48;
		}

		public override void Encode(BerStream encoder)
		{
			BerStream content = new BerStream();
			Version.Encode(content);
			Attributes.Encode(content);
			content.SetTag(expectedTag);
			encoder.WriteEncoded(content.ReadValue());
		}

		protected internal override int DecodeValue(byte[] blob, int offset)
		{
			offset = Version.DecodeContents(blob, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = Attributes.DecodeContents(blob, offset);
			if (!Attributes.complete)
			{
				return offset;
			}
			return DecodeEndOfContents(blob, offset);
		}
	}

	/// <summary>
	/// Adds nothing to OptionalElement beyond giving it a separate type.
	/// </summary>
	internal sealed class EmptyIdentifier : OptionalElement
	{
		public EmptyIdentifier()
		{
		}
	}
}
