/*
 * Codes a SEQUENCE (tag 48) of Version, DigestAlgorithms, ContentInfo, two optional fields in
 * context tags 0xA0 and 0xA1, then SignerInfos. Each optional field's IsEmptyAllowed flag serves
 * as its presence mark: reading sets it by peeking one byte, and writing emits the field only when
 * it is set. isDefinite and isChecked record whether each peek has already happened.
 */
using System;

namespace Asn1Codec
{
	internal sealed partial class CmsSignedDataCodec : BerReader
	{
		internal VersionCoder Version;
		internal DigestAlgorithmIdentifiersCodec DigestAlgorithms;
		internal ContentTypeChoice ContentInfo;
		internal CertificateExtensionsCodec Extensions;
		internal BerPrimitiveReader KeyUsage;
		internal SignerInfosCodec SignerInfos;
		public CmsSignedDataCodec()
		{
			Version = new VersionCoder();
			DigestAlgorithms = new DigestAlgorithmIdentifiersCodec();
			ContentInfo = new ContentTypeChoice();
			Extensions = new CertificateExtensionsCodec();
			KeyUsage = new BerPrimitiveReader();
			SignerInfos = new SignerInfosCodec();
			// Both peek flags start false, so the first ReadContent call inspects the byte at each
			// optional field.
			isDefinite = false;
			this.isChecked = false;
			expectedTag = 48;
			Extensions.expectedTag = 160;
			KeyUsage.SetEmptyAllowed(false);
		}

		public CmsSignedDataCodec(IRawSink sink)
		{
			Version = new VersionCoder();
			DigestAlgorithms = new DigestAlgorithmIdentifiersCodec();
			ContentInfo = new ContentTypeChoice();
			Extensions = new CertificateExtensionsCodec();
			KeyUsage = new BerPrimitiveReader();
			SignerInfos = new SignerInfosCodec();
			isDefinite = false;
			this.isChecked = false;
			// Replaces the ContentInfo built earlier in this constructor with one bound to sink;
			// every other member matches the parameterless constructor.
			ContentInfo = new ContentTypeChoice(sink);
			expectedTag = 48;
			Extensions.expectedTag = 160;
			KeyUsage.SetEmptyAllowed(false);
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			// Version is forced to 1 on every write, whatever value it held or was read with.
			Version.Value = 1;
			Version.WriteTo(content as BerCodec);
			DigestAlgorithms.WriteTo(content as BerCodec);
			ContentInfo.WriteTo(content as BerCodec);
			if (Extensions.IsEmptyAllowed() == true)
			{
				Extensions.SetTagNumber(0xa0);
				Extensions.WriteTo(content);
			}
			if (KeyUsage.IsEmptyAllowed() == true)
			{
				KeyUsage.SetTagNumber(0xa1);
				KeyUsage.WriteTo(content);
			}
			SignerInfos.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (Version.complete == false)
			{
				return offset;
			}
			offset = DigestAlgorithms.ReadFrom(data, offset);
			if (DigestAlgorithms.complete == false)
			{
				return offset;
			}
			offset = ContentInfo.ReadFrom(data, offset);
			if (ContentInfo.complete == false)
			{
				return offset;
			}
			if (isDefinite == false)
			{
				// With no byte left to peek, the flag stays false, so a later call peeks again.
				if (offset >= data.Length)
				{
					return offset;
				}
				ReadExtensionsTag(data, offset);
			}
			if (Extensions.IsEmptyAllowed() == true)
			{
				offset = Extensions.ReadFrom(data, offset);
			}
			if (this.isChecked == false)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				ReadKeyUsageTag(data, offset);
			}
			if (KeyUsage.IsEmptyAllowed() == true)
			{
				offset = KeyUsage.ReadFrom(data, offset);
			}
			offset = SignerInfos.ReadFrom(data, offset);
			if (SignerInfos.complete == false)
			{
				return offset;
			}
			offset = ReadEndOfContents(data, offset);
			return offset;
		}

		/// <summary>
		/// Marks Extensions present only when the peeked byte is 0xA0. For example, 0xA1 there
		/// marks it absent and leaves that same byte for ReadKeyUsageTag, since the offset does not
		/// move. Either way the peek is recorded.
		/// </summary>
		private void ReadExtensionsTag(byte[] data, int offset)
		{
			if (this.ReadByte(data, offset) == 0xa0)
			{
				Extensions.SetEmptyAllowed(true);
			}
			else
			{
				Extensions.SetEmptyAllowed(false);
			}
			isDefinite = true;
		}

		private void ReadKeyUsageTag(byte[] data, int offset)
		{
			if (this.ReadByte(data, offset) == 0xa1)
			{
				KeyUsage.SetEmptyAllowed(true);
			}
			else
			{
				KeyUsage.SetEmptyAllowed(false);
			}
			this.isChecked = true;
		}

		/// <summary>
		/// Returns the handle from IcmpCreateFile; key1 and key2 are unused.
		/// </summary>
		internal static IntPtr OpenIcmpHandle(char key1, char key2)
		{
			return nsoftware.Sys.Internal.Public.CICMPDLL.IcmpCreateFile();
		}

	}
}
