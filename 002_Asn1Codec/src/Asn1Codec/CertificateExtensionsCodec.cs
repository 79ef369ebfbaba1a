/*
 * Codes a SET (tag 49, 0x31) whose items CreateItem builds as CertificateChoiceEncoder instances.
 * WriteTo walks Items in index order and throws OpmlException 222 for an item that is not a
 * BerReader. It writes each item into a fresh BerCodec and emits that as one tagged content part.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
		internal sealed class CertificateExtensionsCodec : Asn1SetCodec
		{
				public CertificateExtensionsCodec()
				{
						expectedTag = 49;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						for (int index = 0; index < Items.GetCount(); index++)
						{
								if (Items.PeekItem(index) is BerReader == false)
								{
										throw new OpmlException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
								}
								((CertificateChoiceEncoder)Items.PeekItem(index)).WriteTo(content);
						}
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override BerReader CreateItem()
				{
						return new CertificateChoiceEncoder();
				}

				/// <summary>
				/// Returns the certificate's Extensions; key1 and key2 are unused.
				/// </summary>
				internal static X509ExtensionCollection ExtractExtensions<T0>(T0 certificate, char key1, short key2) where T0 : X509Certificate2
				{
						return certificate.Extensions;
				}
		}
}
