namespace Asn1Codec
{
	/// <summary>
	/// CMS enveloped data: SEQUENCE (tag 48) of the version, the recipient infos (SerialNumber) and
	/// the encrypted content info (Signature), whose content goes to the sink when one is given.
	/// The BER reader form of SignedDataElement, ContentTypeChoice's reader for 1.2.840.113549.1.7.3.
	/// </summary>
	internal sealed partial class CertificateSequence : BerReader
	{
		internal VersionCoder Version = new VersionCoder();
		internal PrivateKeyInfoSequenceCoder SerialNumber = new PrivateKeyInfoSequenceCoder();
		internal CertExtensionsCoder Signature;

		public CertificateSequence()
		{
			expectedTag = 48;
			Signature = new CertExtensionsCoder();
		}

		public CertificateSequence(IRawSink sink)
		{
			expectedTag = 48;
			Signature = new CertExtensionsCoder(sink);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Version.WriteTo(content);
			SerialNumber.WriteTo(content);
			Signature.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = SerialNumber.ReadFrom(data, offset);
			if (!SerialNumber.complete)
			{
				return offset;
			}
			offset = Signature.ReadFrom(data, offset);
			if (!Signature.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
