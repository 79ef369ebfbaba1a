using System;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Asn1Codec
{
	internal sealed partial class SafeBag : BerReader
	{
		internal ContentTypeElement ContentType;

		internal ContextTaggedValue ExplicitContent;

		internal PkcsAttributeSet Attributes;

		public SafeBag()
		{
			ContentType = new ContentTypeElement();
			ExplicitContent = new ContextTaggedValue(160);
			Attributes = new PkcsAttributeSet();
			ignoreTrailing = false;
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			ContentType.WriteTo(encoder);
			ExplicitContent.WriteTo(encoder);
			if (Attributes.IsEmptyAllowed())
			{
				Attributes.SetTagNumber(49);
				Attributes.WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = ContentType.ReadFrom(data, offset);
			if (ContentType.complete)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(ContentType.Value, "1.2.840.113549.1.12.10.1.2", 1011, 910))
				{
					offset = ExplicitContent.DecodeWith(data, offset, new DigestInfo());
					if (!ExplicitContent.complete)
					{
						return offset;
					}
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ContentType.Value, "1.2.840.113549.1.12.10.1.3", 315, 326))
				{
					offset = ExplicitContent.DecodeWith(data, offset, new CertificateBagChoice());
					if (!ExplicitContent.complete)
					{
						return offset;
					}
				}
				if (offset < data.Length)
				{
					if (!ignoreTrailing)
					{
						DetectAttributes(data, offset);
					}
					if (Attributes.IsEmptyAllowed())
					{
						offset = Attributes.ReadFrom(data, offset);
					}
				}
				offset = ReadEndOfContents(data, offset);
				return offset;
			}
			return offset;
		}

		private void DetectAttributes(byte[] data, int offset)
		{
			if (ReadByte(data, offset) == 49)
			{
				Attributes.SetEmptyAllowed(true);
			}
			else
			{
				Attributes.SetEmptyAllowed(false);
			}
			ignoreTrailing = true;
		}
	}

	internal sealed class ContentTypeElement : AsnSequenceBase
	{
		public ContentTypeElement()
		{
		}
	}

	internal class PkcsAttributeSequence : BerReader
	{
		internal AttributeTypeElement Identifier = new AttributeTypeElement();

		internal AttributeValueSet Values = new AttributeValueSet();

		public PkcsAttributeSequence()
		{
			base.expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Identifier.WriteTo(encoder);
			Values.WriteTo(encoder);
			encoder.BeginSequence();
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Identifier.ReadFrom(data, offset);
			if (Identifier.complete)
			{
				offset = Values.ReadFrom(data, offset);
				if (Values.complete)
				{
					offset = ReadEndOfContents(data, offset);
					return offset;
				}
				return offset;
			}
			return offset;
		}

		internal static string FormatDecimal<T0>(ref decimal value, T0 format, char first, char second) where T0 : class
		{
			return value.ToString((string)(object)format);
		}

		internal sealed class AttributeContext
		{
			internal SmimeMessage Detail;

			internal CryptoHostBase Source;
		}
	}

	internal sealed class PkcsAttribute : PkcsAttributeSequence
	{
		public PkcsAttribute()
		{
		}
	}

	internal sealed class PkcsAttributeSet : Asn1SetCodec
	{
		public PkcsAttributeSet()
		{
			expectedTag = 49;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			for (int i = 0; i < Items.GetCount(); i++)
			{
				if (!(Items.PeekItem(i) is PkcsAttribute))
				{
					throw new OpmlException(222, "Type validation error in PKCS12AttrSet.");
				}
				((PkcsAttribute)Items.PeekItem(i)).WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override BerReader CreateItem()
		{
			return new PkcsAttribute();
		}
	}

	internal class EncryptedContentInfo : BerReader
	{
		internal VersionCoder Algorithm = new VersionCoder();

		internal DefaultCodec Content = new DefaultCodec();

		internal TerminatorCodec Extra = new TerminatorCodec();

		internal AttributeSet Options = new AttributeSet();

		private execmodel.Debug.AssertState optionsChecked = new execmodel.Debug.AssertState();

		public EncryptedContentInfo()
		{
			optionsChecked.IsEnabled = false;
			expectedTag = 48;
			Options.SetEmptyAllowed(false);
			Options.expectedTag = 160;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Algorithm.WriteTo(encoder);
			Content.WriteTo(encoder);
			Extra.WriteTo(encoder);
			if (Options.IsEmptyAllowed())
			{
				Options.SetTagNumber(160);
				Options.WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			int end = offset + length;
			offset = Algorithm.ReadFrom(data, offset);
			if (Algorithm.complete)
			{
				offset = Content.ReadFrom(data, offset);
				if (Content.complete)
				{
					offset = Extra.ReadFrom(data, offset);
					if (Extra.complete)
					{
						if (offset == end)
						{
							offset = ReadEndOfContents(data, offset);
							return offset;
						}
						if (!optionsChecked.IsEnabled)
						{
							if (offset >= data.Length)
							{
								return offset;
							}
							DetectOptions(data, offset);
						}
						if (Options.IsEmptyAllowed())
						{
							offset = Options.ReadFrom(data, offset);
						}
						offset = ReadEndOfContents(data, offset);
						return offset;
					}
					return offset;
				}
				return offset;
			}
			return offset;
		}

		private void DetectOptions(byte[] data, int offset)
		{
			if (ReadByte(data, offset) == 160)
			{
				Options.SetEmptyAllowed(true);
			}
			optionsChecked.IsEnabled = true;
		}

		internal sealed class KeyWordBuffer
		{
			internal uint[] Words;
		}
	}

	internal sealed partial class StreamFileHelper : EncryptedContentInfo
	{
		public StreamFileHelper()
		{
		}

		internal static void CopyFile<T0, T1>(T1 source, T0 destination, bool overwrite, short first, short second) where T0 : class where T1 : class
		{
			File.Copy((string)(object)source, (string)(object)destination, overwrite);
		}
	}

	internal class DigestInfoSequence : BerReader
	{
		internal FeedbackSizeCodec Version = new FeedbackSizeCodec();

		internal AsnPrimitive Digest = new AsnPrimitive();

		public DigestInfoSequence()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Version.WriteTo(encoder);
			Digest.WriteTo(encoder);
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (Version.complete)
			{
				offset = Digest.ReadFrom(data, offset);
				if (Digest.complete)
				{
					offset = ReadEndOfContents(data, offset);
					return offset;
				}
				return offset;
			}
			return offset;
		}

		internal sealed class EngineState
		{
			internal MelmeTro.MIRORELEngine Engine;

			internal ApiServerConnectionBase Handle;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct FlagState
		{
			internal bool IsPresent;
			internal bool IsValid;
			internal int Length;
		}
	}

	internal sealed class DigestInfo : DigestInfoSequence
	{
		public DigestInfo()
		{
		}
	}

	internal sealed class AlgorithmParameters : BerReader
	{
		internal AsnPrimitive Version = new AsnPrimitive();

		internal AsnIntegerEncoder Body = new AsnIntegerEncoder();

		public AlgorithmParameters()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Version.WriteTo(encoder);
			Body.WriteTo(encoder);
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (Version.complete)
			{
				offset = Body.ReadFrom(data, offset);
				if (Body.complete)
				{
					offset = ReadEndOfContents(data, offset);
					return offset;
				}
				return offset;
			}
			return offset;
		}
	}

	internal sealed class CertificateBagChoice : BerReader
	{
		internal DbDataHelper Header = new DbDataHelper();

		internal ContextTaggedValue Value = new ContextTaggedValue(160);

		public CertificateBagChoice()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Header.WriteTo(encoder);
			Value.WriteTo(encoder);
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Header.ReadFrom(data, offset);
			if (Header.complete)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(Header.Value, "1.2.840.113549.1.9.22.1", 577, 572))
				{
					offset = Value.DecodeWith(data, offset, new CertificateValue());
					if (!Value.complete)
					{
						return offset;
					}
				}
				else
				{
					// Any other certificate type is read as it stands, so decoding goes on after it.
					var other = new AsnPrimitive();
					other.SetRequireEnd(false);
					offset = Value.DecodeWith(data, offset, other);
					if (!Value.complete)
					{
						return offset;
					}
				}
				offset = ReadEndOfContents(data, offset);
				return offset;
			}
			return offset;
		}
	}

	internal sealed class DbDataHelper : AsnSequenceBase
	{
		public DbDataHelper()
		{
		}

		internal static string GetTypeName<T0>(T0 reader, int ordinal, char first, char second) where T0 : DbDataReader
		{
			return reader.GetDataTypeName(ordinal);
		}

		internal static void CommitTransaction<T0>(T0 transaction, short first, short second) where T0 : DbTransaction
		{
			transaction.Commit();
		}
	}

	internal sealed class CertificateValue : AsnPrimitive
	{
		public CertificateValue()
		{
		}
	}

	internal sealed class OidRegistry
	{
		public const string DsaOid = "1.2.840.10040.4.1";

		public const string DsaWithSha1Oid = "1.2.840.10040.4.3";

		public const string RsaEncryptionOid = "1.2.840.113549.1.1.1";

		public const string Md2WithRsaOid = "1.2.840.113549.1.1.2";

		public const string Md5WithRsaOid = "1.2.840.113549.1.1.4";

		public const string Sha1WithRsaOid = "1.2.840.113549.1.1.5";

		public const string MgfOid = "1.2.840.113549.1.1.8";

		public const string PSpecifiedOid = "1.2.840.113549.1.1.9";

		public const string RsassaPssOid = "1.2.840.113549.1.1.10";

		public const string Sha256WithRsaOid = "1.2.840.113549.1.1.11";

		public const string Sha384WithRsaOid = "1.2.840.113549.1.1.12";

		public const string Sha512WithRsaOid = "1.2.840.113549.1.1.13";

		public const string Sha224WithRsaOid = "1.2.840.113549.1.1.14";

		public const string RsaesOaepOid = "1.2.840.113549.1.1.7";

		public const string EcPublicKeyOid = "1.2.840.10045.2.1";

		public const string EcdsaWithSha1Oid = "1.2.840.10045.4.1";

		public const string EcdsaWithSha224Oid = "1.2.840.10045.4.3.1";

		public const string EcdsaWithSha256Oid = "1.2.840.10045.4.3.2";

		public const string EcdsaWithSha384Oid = "1.2.840.10045.4.3.3";

		public const string EcdsaWithSha512Oid = "1.2.840.10045.4.3.4";

		public const string DataContentOid = "1.2.840.113549.1.7.1";

		public const string EnvelopedDataOid = "1.2.840.113549.1.7.3";

		public const string SignedDataOid = "1.2.840.113549.1.7.2";

		public const string EncryptedDataOid = "1.2.840.113549.1.7.6";

		public const string UnstructuredNameOid = "1.2.840.113549.1.9.2";

		public const string ContentTypeOid = "1.2.840.113549.1.9.3";

		public const string MessageDigestOid = "1.2.840.113549.1.9.4";

		public const string SigningTimeOid = "1.2.840.113549.1.9.5";

		public const string UnstructuredAddressOid = "1.2.840.113549.1.9.8";

		public const string SmimeCapabilitiesOid = "1.2.840.113549.1.9.15";

		public const string SmimeAttributeOid = "1.2.840.113549.1.9.16.1.9";

		public const string SmimeAlgorithmOid = "1.2.840.113549.1.9.16.3.8";

		public const string FriendlyNameOid = "1.2.840.113549.1.9.20";

		public const string LocalKeyIdOid = "1.2.840.113549.1.9.21";

		public const string CertificateBagOid = "1.2.840.113549.1.9.22.1";

		public const string PbeSha1Rc4128Oid = "1.2.840.113549.1.12.1.1";

		public const string PbeSha1Rc440Oid = "1.2.840.113549.1.12.1.2";

		public const string PbeSha1TripleDes168Oid = "1.2.840.113549.1.12.1.3";

		public const string PbeSha1TripleDes112Oid = "1.2.840.113549.1.12.1.4";

		public const string PbeSha1Rc2128Oid = "1.2.840.113549.1.12.1.5";

		public const string PbeSha1Rc240Oid = "1.2.840.113549.1.12.1.6";

		public const string KeyBagOid = "1.2.840.113549.1.12.10.1.1";

		public const string ShroudedKeyBagOid = "1.2.840.113549.1.12.10.1.2";

		public const string CertBagOid = "1.2.840.113549.1.12.10.1.3";

		public const string Md5Oid = "1.2.840.113549.2.5";

		public const string Rc2CbcOid = "1.2.840.113549.3.2";

		public const string Rc4Oid = "1.2.840.113549.3.4";

		public const string TripleDesCbcOid = "1.2.840.113549.3.7";

		public const string MicrosoftCspNameOid = "1.3.6.1.4.1.311.17.1";

		public const string MicrosoftUpnOid = "1.3.6.1.4.1.311.20.2.3";

		public const string MicrosoftExtension25Oid = "1.3.6.1.4.1.311.25.1";

		public const string DesCbcOid = "1.3.14.3.2.7";

		public const string Sha1Oid = "1.3.14.3.2.26";

		public const string Sha1WithRsaOiwOid = "1.3.14.3.2.29";

		public const string Sha256Oid = "2.16.840.1.101.3.4.2.1";

		public const string Sha384Oid = "2.16.840.1.101.3.4.2.2";

		public const string Sha512Oid = "2.16.840.1.101.3.4.2.3";

		public const string Sha224Oid = "2.16.840.1.101.3.4.2.4";

		public const string Aes128Oid = "2.16.840.1.101.3.4.1";

		public const string Aes128CbcOid = "2.16.840.1.101.3.4.1.2";

		public const string Aes192CbcOid = "2.16.840.1.101.3.4.1.22";

		public const string Aes256CbcOid = "2.16.840.1.101.3.4.1.42";

		public const string CommonNameOid = "2.5.4.3";

		public const string SurnameOid = "2.5.4.4";

		public const string SerialNumberOid = "2.5.4.5";

		public const string CountryNameOid = "2.5.4.6";

		public const string LocalityNameOid = "2.5.4.7";

		public const string StateOrProvinceNameOid = "2.5.4.8";

		public const string StreetAddressOid = "2.5.4.9";

		public const string OrganizationNameOid = "2.5.4.10";

		public const string OrganizationalUnitNameOid = "2.5.4.11";

		public const string TitleOid = "2.5.4.12";

		public const string PostalCodeOid = "2.5.4.17";

		public const string GivenNameOid = "2.5.4.42";

		public const string InitialsOid = "2.5.4.43";

		public const string UserIdOid = "0.9.2342.19200300.100.1.1";

		public const string RfcMailboxOid = "0.9.2342.19200300.100.1.3";

		public const string EmailAddressOid = "1.2.840.113549.1.9.1";

		public const string DomainComponentOid = "0.9.2342.19200300.100.1.25";

		public const string SubjectKeyIdentifierOid = "2.5.29.14";

		public const string KeyUsageOid = "2.5.29.15";

		public const string SubjectAltNameOid = "2.5.29.17";

		public const string BasicConstraintsOid = "2.5.29.19";

		public const string AuthorityKeyIdentifierOid = "2.5.29.35";

		public const string ExtendedKeyUsageOid = "2.5.29.37";

		public const string ExtensionRequestOid = "1.2.840.113549.1.9.14";

		public const string RsaesOaepAlgorithmName = "RSAES-OAEP";

		public const string RsaesPkcs1v15Name = "RSAES-PKCS1-v1_5";

		public const string RsassaPssName = "RSASSA-PSS";

		public const string RsassaPkcs1v15Name = "RSASSA-PKCS1-v1_5";

		public static string HashNameFromOid(string oid)
		{
			string result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Md5Oid, 553, 596))
			{
				result = "md5";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Sha1Oid, 336, 301))
			{
				result = "sha1";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Sha256Oid, 362, 279))
			{
				result = "sha256";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Sha384Oid, 644, 761))
			{
				result = "sha384";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Sha512Oid, 229, 152))
			{
				result = "sha512";
			}
			else
			{
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Sha224Oid, 411, 486))
				{
					throw new OpmlException("Unknown hash oid:" + oid);
				}
				result = "sha224";
			}
			return result;
		}

		public static string OidFromHashName(string hashName)
		{
			string result;
			if (BufferHelper.EqualsOrdinal(hashName, "md5"))
			{
				result = Md5Oid;
			}
			else if (BufferHelper.EqualsOrdinal(hashName, "sha1"))
			{
				result = Sha1Oid;
			}
			else if (BufferHelper.EqualsOrdinal(hashName, "sha256"))
			{
				result = Sha256Oid;
			}
			else if (BufferHelper.EqualsOrdinal(hashName, "sha384"))
			{
				result = Sha384Oid;
			}
			else if (BufferHelper.EqualsOrdinal(hashName, "sha512"))
			{
				result = Sha512Oid;
			}
			else
			{
				if (!BufferHelper.EqualsOrdinal(hashName, "sha224"))
				{
					throw new OpmlException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unknown hash oid:", hashName, 865, '͘'));
				}
				result = Sha224Oid;
			}
			return result;
		}

		public static string EncryptionPaddingFromOid(string oid)
		{
			string result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, RsaesOaepOid, 423, 474))
			{
				result = RsaesOaepAlgorithmName;
			}
			else
			{
				result = RsaesPkcs1v15Name;
			}
			return result;
		}

		public static string SignaturePaddingFromOid(string oid)
		{
			string result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, RsassaPssOid, 836, 825))
			{
				result = RsassaPssName;
			}
			else
			{
				result = RsassaPkcs1v15Name;
			}
			return result;
		}

		public static int KeySizeFromOid(string oid)
		{
			int result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Rc2CbcOid, 835, 830))
			{
				result = 128;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, TripleDesCbcOid, 760, 645))
			{
				result = 192;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, DesCbcOid, 911, 1010))
			{
				result = 64;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Rc4Oid, 857, 804))
			{
				result = 128;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Aes128CbcOid, 975, 946))
			{
				result = 128;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(oid, Aes192CbcOid, 602, 551))
			{
				result = 192;
			}
			else if (oid.Equals(Aes256CbcOid))
			{
				result = 256;
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public OidRegistry()
		{
		}
	}

	internal sealed class AttributeTypeElement : AsnSequenceBase
	{
		public AttributeTypeElement()
		{
		}
	}

	internal sealed class RelativeDistinguishedName : BerReader
	{
		internal AttributeTypeElement AttributeType = new AttributeTypeElement();

		internal BerReader AttributeValue = new BerReader();

		public RelativeDistinguishedName()
		{
			expectedTag = 48;
			AttributeValue.SetRequireEnd(false);
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			AttributeType.WriteTo(encoder);
			AttributeValue.WriteTo(encoder);
			encoder.BeginSequence();
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = AttributeType.ReadFrom(data, offset);
			if (AttributeType.complete)
			{
				offset = AttributeValue.ReadFrom(data, offset);
				if (AttributeValue.complete)
				{
					AttributeValue.CaptureTag();
					offset = ReadEndOfContents(data, offset);
					return offset;
				}
				return offset;
			}
			return offset;
		}
	}

	internal sealed partial class AttributeValueSet : Asn1SetCodec
	{
		public AttributeValueSet()
		{
			expectedTag = 49;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			for (int i = 0; i < Items.GetCount(); i++)
			{
				if (!(Items.PeekItem(i) is BerReader))
				{
					throw new OpmlException(222, "Type validation error in SetOfAttributeValues.");
				}
				((BerReader)Items.PeekItem(i)).WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override BerReader CreateItem()
		{
			return new BerReader();
		}
	}

	internal sealed class AttributeSet : Asn1SetCodec
	{
		public AttributeSet()
		{
			expectedTag = 49;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			for (int i = 0; i < Items.GetCount(); i++)
			{
				if (!(Items.PeekItem(i) is PkcsAttributeSequence))
				{
					throw new OpmlException(222, "Type validation error in SetOfAttributeValues.");
				}
				((PkcsAttributeSequence)Items.PeekItem(i)).WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override BerReader CreateItem()
		{
			return new PkcsAttributeSequence();
		}

		internal static int GetCodePage<T0>(T0 encoding, short first, short second) where T0 : Encoding
		{
			return encoding.CodePage;
		}
	}

	internal sealed partial class RdnSequence : Asn1SetCodec
	{
		public RdnSequence()
		{
			expectedTag = 49;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			for (int i = 0; i < Items.GetCount(); i++)
			{
				if (!(Items.PeekItem(i) is RelativeDistinguishedName))
				{
					throw new OpmlException(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName)Items.PeekItem(i)).WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override BerReader CreateItem()
		{
			return new RelativeDistinguishedName();
		}


		internal static double RoundUp(double value, short first, int second)
		{
			return Math.Ceiling(value);
		}
	}
}
