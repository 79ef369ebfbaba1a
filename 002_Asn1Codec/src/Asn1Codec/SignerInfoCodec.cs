/*
 * Codes a SEQUENCE (tag 48) of Version, SerialNumber, Algorithm, an optional CertificateAuthority
 * in context tag 0xA0, DigestAlgorithm, SignatureParameters and an optional trailing UsageFlag in
 * tag 0xA1. Each optional member's IsEmptyAllowed flag marks it present: ReadContent sets it by
 * peeking one byte through ReadCriticalFlag or ReadKeyUsageFlag, and WriteTo emits the member only
 * when it is set. authorityRead and usageState.IsEnabled record that each peek has happened, so
 * each runs at most once per instance.
 */
using System;
using static execmodel.Debug;

namespace Asn1Codec
{
		internal sealed class SignerInfoCodec : BerReader
		{
				internal VersionCoder Version;
				internal AlgorithmParser SerialNumber;
				internal AlgorithmIdentifierCodec Algorithm;
				internal AttributeSet CertificateAuthority;
				internal SubjectPublicKeyCoder DigestAlgorithm;
				internal EmptyContentCodec SignatureParameters;
				internal BerPrimitiveReader UsageFlag;
				private bool authorityRead;
				private AssertState usageState;

				public SignerInfoCodec()
				{
						usageState = new AssertState();
						Version = new VersionCoder();
						SerialNumber = new AlgorithmParser();
						Algorithm = new AlgorithmIdentifierCodec();
						CertificateAuthority = new AttributeSet();
						// DigestAlgorithm is declared as SubjectPublicKeyCoder but built as an
						// AlgorithmIdentifierCodec, which derives from it.
						DigestAlgorithm = new AlgorithmIdentifierCodec();
						SignatureParameters = new EmptyContentCodec();
						UsageFlag = new BerPrimitiveReader();
						authorityRead = false;
						bool enabled = false;
						usageState.IsEnabled = enabled;
						expectedTag = 48;
						// Both optional members start absent, so WriteTo emits them only after a
						// peek during reading or a caller sets the flag.
						CertificateAuthority.SetEmptyAllowed(false);
						UsageFlag.SetEmptyAllowed(false);
						CertificateAuthority.expectedTag = 160;
						UsageFlag.expectedTag = 161;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						Version.WriteTo(content);
						SerialNumber.WriteTo(content);
						Algorithm.WriteTo(content);
						if (CertificateAuthority.IsEmptyAllowed() == true)
						{
								CertificateAuthority.SetTagNumber(0xa0);
								CertificateAuthority.WriteTo(content);
						}
						DigestAlgorithm.WriteTo(content);
						SignatureParameters.WriteTo(content);
						if (UsageFlag.IsEmptyAllowed() == true)
						{
								UsageFlag.SetTagNumber(0xa1);
								UsageFlag.WriteTo(content);
						}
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
						offset = SerialNumber.ReadFrom(data, offset);
						if (SerialNumber.complete == false)
						{
								return offset;
						}
						offset = Algorithm.ReadFrom(data, offset);
						if (Algorithm.complete == false)
						{
								return offset;
						}
						if (authorityRead == false)
						{
								// With no byte left, the peek is not recorded, so a later call
								// peeks again.
								if (offset >= data.Length)
								{
										return offset;
								}
								ReadCriticalFlag(data, offset);
						}
						if (CertificateAuthority.IsEmptyAllowed() == true)
						{
								offset = CertificateAuthority.ReadFrom(data, offset);
								if (CertificateAuthority.complete == false)
								{
										return offset;
								}
						}
						offset = DigestAlgorithm.ReadFrom(data, offset);
						if (DigestAlgorithm.complete == false)
						{
								return offset;
						}
						offset = SignatureParameters.ReadFrom(data, offset);
						if (SignatureParameters.complete == false)
						{
								return offset;
						}
						// Unlike the first peek, running out of bytes here does not return early:
						// reading goes straight to the end-of-contents step and UsageFlag is not
						// read.
						if (offset < data.Length)
						{
								if (usageState.IsEnabled == false)
								{
										ReadKeyUsageFlag(data, offset);
								}
								if (UsageFlag.IsEmptyAllowed() == true)
								{
										offset = UsageFlag.ReadFrom(data, offset);
								}
						}
						offset = ReadEndOfContents(data, offset);
						return offset;
				}

				protected internal void ReadCriticalFlag(byte[] data, int offset)
				{
						// Unlike ReadKeyUsageFlag, this compares the whole byte, so 0xA1 here
						// marks CertificateAuthority absent.
						if (this.ReadByte(data, offset) == 0xa0)
						{
								CertificateAuthority.SetEmptyAllowed(true);
						}
						else
						{
								CertificateAuthority.SetEmptyAllowed(false);
						}
						authorityRead = true;
				}

				protected internal void ReadKeyUsageFlag(byte[] data, int offset)
				{
						// Masks the byte, so any byte with both 0x80 and 0x20 set marks UsageFlag
						// present. For example, 0xA1 & 0xA0 = 0xA0 (present), while 0x30 & 0xA0 =
						// 0x20 (absent).
						if ((this.ReadByte(data, offset) & 0xa0) == 0xa0)
						{
								UsageFlag.SetEmptyAllowed(true);
						}
						else
						{
								UsageFlag.SetEmptyAllowed(false);
						}
						SignerInfoCodec codec = this;
						bool read = true;
						codec.usageState.IsEnabled = read;
				}
		}
}
