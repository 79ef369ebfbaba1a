namespace Asn1Codec
{
	/// <summary>
	/// Certificate or PKCS#6 extended certificate (CHOICE): a universal SEQUENCE (48) is a plain
	/// X.509 certificate, tag 160 an extended certificate. The BER reader form of CertificateChoice.
	/// </summary>
	internal sealed class CertificateChoiceEncoder : BerReader
	{
		internal SignedDataEncoder CertificateChoice = null;
		internal ExtendedCertificateEncoder ExtendedChoice = null;

		public override void WriteTo(BerCodec writer)
		{
			if (CertificateChoice != null)
			{
				CertificateChoice.WriteTo(writer);
			}
			else if (ExtendedChoice != null)
			{
				ExtendedChoice.WriteTo(writer);
			}
			else
			{
				throw new OpmlException(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
			}
		}

		/// <summary>
		/// The alternative is chosen from the first byte once; a resumed read goes on with it.
		/// </summary>
		public override int ReadFrom(byte[] data, int offset)
		{
			if (complete)
			{
				return offset;
			}
			BerReader chosen = CertificateChoice ?? (BerReader)ExtendedChoice;
			if (chosen == null)
			{
				if (offset >= data.Length)
				{
					return offset;
				}
				if (ReadByte(data, offset) == 160)
				{
					chosen = ExtendedChoice = new ExtendedCertificateEncoder();
				}
				else if (ReadByte(data, offset) == 48)
				{
					chosen = CertificateChoice = new SignedDataEncoder();
				}
				else
				{
					throw new OpmlException(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
				}
			}
			offset = chosen.ReadFrom(data, offset);
			headerLength = chosen.headerLength;
			length = chosen.length;
			complete = chosen.complete;
			return offset;
		}
	}

	/// <summary>
	/// X.509 Certificate: SEQUENCE of the to-be-signed part, the signature algorithm and the
	/// signature BIT STRING. The BER reader form of SignedDataEncoder2.
	/// </summary>
	internal sealed class SignedDataEncoder : BerReader
	{
		internal TbsCertificateCodec Content = new TbsCertificateCodec();
		internal SubjectPublicKeyCoder SignatureAlgorithm = new SubjectPublicKeyCoder();
		internal BerReader Signature = new BerReader();

		public SignedDataEncoder()
		{
			expectedTag = 48;
			Signature.SetTagNumber(3);
		}

		internal TbsCertificateCodec TbsCertificate
		{
			get { return Content; }
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Content.WriteTo(content);
			SignatureAlgorithm.WriteTo(content);
			Signature.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Content.ReadFrom(data, offset);
			if (!Content.complete)
			{
				return offset;
			}
			offset = SignatureAlgorithm.ReadFrom(data, offset);
			if (!SignatureAlgorithm.complete)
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

	/// <summary>
	/// TBSCertificate: optional [0] version, serial number, signature algorithm, issuer, validity,
	/// subject, subject public key info, then the optional [1] issuer and [2] subject unique ids and
	/// [3] extensions. The BER reader form of ContentBodyEncoder; names are kept as raw DER.
	/// </summary>
	internal sealed class TbsCertificateCodec : BerReader
	{
		internal ContextTaggedValue Version = new ContextTaggedValue(160);
		internal CoderBase SerialNumber = new CoderBase();
		internal SubjectPublicKeyCoder Signature = new SubjectPublicKeyCoder();
		internal BerReader Issuer = new BerReader();
		internal ValidityCodec Validity = new ValidityCodec();
		internal BerReader Subject = new BerReader();
		internal SubjectPublicKeyInfoCodec SubjectPublicKeyInfo = new SubjectPublicKeyInfoCodec();
		internal BerPrimitiveReader IssuerUniqueId = new BerPrimitiveReader();
		internal BerPrimitiveReader SubjectUniqueId = new BerPrimitiveReader();
		internal ContextTaggedValue Extensions = new ContextTaggedValue(163);
		// Once-only marks: set when the byte where an optional field may start has been looked at.
		private bool versionChecked;
		private bool issuerIdChecked;
		private bool subjectIdChecked;
		private bool extensionsChecked;
		private int contentEnd = -1;

		public TbsCertificateCodec()
		{
			expectedTag = 48;
			Issuer.SetTagNumber(48);
			Subject.SetTagNumber(48);
			IssuerUniqueId.SetTagNumber(161);
			SubjectUniqueId.SetTagNumber(162);
			IssuerUniqueId.SetEmptyAllowed(false);
			SubjectUniqueId.SetEmptyAllowed(false);
			Version.Inner = new VersionCoder();
			Extensions.Inner = new BerReader();
			Extensions.Inner.SetTagNumber(48);
			Extensions.SetEmptyAllowed(false);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			if (Version.IsEmptyAllowed())
			{
				Version.WriteTo(content);
			}
			SerialNumber.WriteTo(content);
			Signature.WriteTo(content);
			Issuer.WriteTo(content);
			Validity.WriteTo(content);
			Subject.WriteTo(content);
			SubjectPublicKeyInfo.WriteTo(content);
			if (IssuerUniqueId.IsEmptyAllowed())
			{
				IssuerUniqueId.WriteTo(content);
			}
			if (SubjectUniqueId.IsEmptyAllowed())
			{
				SubjectUniqueId.WriteTo(content);
			}
			if (Extensions.IsEmptyAllowed())
			{
				Extensions.WriteTo(content);
			}
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			if (contentEnd < 0)
			{
				contentEnd = offset + length;
			}
			if (!ReadOptional(Version, 160, ref versionChecked, data, ref offset))
			{
				return offset;
			}
			BerReader[] fields = { SerialNumber, Signature, Issuer, Validity, Subject, SubjectPublicKeyInfo };
			foreach (BerReader field in fields)
			{
				offset = field.ReadFrom(data, offset);
				if (!field.complete)
				{
					return offset;
				}
			}
			if (!ReadOptional(IssuerUniqueId, 161, ref issuerIdChecked, data, ref offset)
				|| !ReadOptional(SubjectUniqueId, 162, ref subjectIdChecked, data, ref offset)
				|| !ReadOptional(Extensions, 163, ref extensionsChecked, data, ref offset))
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}

		/// <summary>
		/// Reads an optional field when the next byte carries its tag (constructed bit ignored).
		/// At the end of a definite content or before an end-of-contents pair it is absent; at the
		/// end of the buffer it waits for more data. Returns false while the field is incomplete.
		/// </summary>
		private bool ReadOptional(BerReader field, int fieldTag, ref bool isChecked, byte[] data, ref int offset)
		{
			if (!isChecked)
			{
				if (!indefinite && offset >= contentEnd)
				{
					isChecked = true;
					return true;
				}
				if (offset >= data.Length)
				{
					return false;
				}
				field.SetEmptyAllowed((ReadByte(data, offset) & -33) == (fieldTag & -33));
				isChecked = true;
			}
			if (field.IsEmptyAllowed())
			{
				offset = field.ReadFrom(data, offset);
				return field.complete;
			}
			return true;
		}
	}

	/// <summary>Validity: SEQUENCE of the notBefore and notAfter times.</summary>
	internal sealed class ValidityCodec : BerReader
	{
		internal DateField NotBefore = new DateField();
		internal DateField NotAfter = new DateField();

		public ValidityCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			NotBefore.WriteTo(content);
			NotAfter.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = NotBefore.ReadFrom(data, offset);
			if (!NotBefore.complete)
			{
				return offset;
			}
			offset = NotAfter.ReadFrom(data, offset);
			if (!NotAfter.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}

	/// <summary>SubjectPublicKeyInfo: SEQUENCE of the key algorithm and the key BIT STRING.</summary>
	internal sealed class SubjectPublicKeyInfoCodec : BerReader
	{
		internal SubjectPublicKeyCoder Algorithm = new SubjectPublicKeyCoder();
		internal BerReader PublicKey = new BerReader();

		public SubjectPublicKeyInfoCodec()
		{
			expectedTag = 48;
			PublicKey.SetTagNumber(3);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Algorithm.WriteTo(content);
			PublicKey.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Algorithm.ReadFrom(data, offset);
			if (!Algorithm.complete)
			{
				return offset;
			}
			offset = PublicKey.ReadFrom(data, offset);
			if (!PublicKey.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}

	/// <summary>
	/// PKCS#6 extended certificate ([0] in the choice): SEQUENCE of the extended certificate info
	/// (version, certificate, attributes), the signature algorithm and the signature. The BER
	/// reader form of ExtendedCertificateChoice.
	/// </summary>
	internal sealed class ExtendedCertificateEncoder : BerReader
	{
		internal ExtendedCertificateInfoCodec M = new ExtendedCertificateInfoCodec();
		internal SubjectPublicKeyCoder SignatureAlgorithm = new SubjectPublicKeyCoder();
		internal BerReader Signature = new BerReader();

		public ExtendedCertificateEncoder()
		{
			expectedTag = 160;
			Signature.SetTagNumber(3);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			M.WriteTo(content);
			SignatureAlgorithm.WriteTo(content);
			Signature.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = M.ReadFrom(data, offset);
			if (!M.complete)
			{
				return offset;
			}
			offset = SignatureAlgorithm.ReadFrom(data, offset);
			if (!SignatureAlgorithm.complete)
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

	/// <summary>ExtendedCertificateInfo: SEQUENCE of the version, the certificate (v) and a SET of attributes.</summary>
	internal sealed class ExtendedCertificateInfoCodec : BerReader
	{
		internal VersionCoder Version = new VersionCoder();
		internal SignedDataEncoder v = new SignedDataEncoder();
		internal BerReader Attributes = new BerReader();

		public ExtendedCertificateInfoCodec()
		{
			expectedTag = 48;
			Attributes.SetTagNumber(49);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Version.WriteTo(content);
			v.WriteTo(content);
			Attributes.WriteTo(content);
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
			offset = v.ReadFrom(data, offset);
			if (!v.complete)
			{
				return offset;
			}
			offset = Attributes.ReadFrom(data, offset);
			if (!Attributes.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
