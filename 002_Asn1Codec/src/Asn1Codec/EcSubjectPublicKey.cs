/*
 * Parses an ASN.1 subject-public-key structure for an EC key. It checks the algorithm OID, takes
 * the curve either as a named OID or as explicit parameters, decodes the public point from the
 * trailing bit string and validates the result with the given provider.
 */
using System;

namespace Asn1Codec 
{

	internal sealed class EcSubjectPublicKey : EcKeyBase 
	{

		public EcSubjectPublicKey(byte[] data, string provider) 
		{
			BerStream reader = new BerStream(data);
			String message;
			try {
				reader.TrimToContent();
			} catch (System.Exception) {
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			object algorithm = reader.ReadNestedRequired();
			object curveName;
			bool matches = MelmeTro.unauth_rst.StringsEqual<string, string>("1.2.840.10045.2.1", (algorithm as BerStream).ReadObjectIdText(), 673, 732);
			if (!matches) {
				throw new MimeCodecException(280, "Unknown EC public key format.");
			}
			curveName = null;
			// A tag byte with bit 0x10 set, as in a SEQUENCE (0x30), means explicit curve
			// parameters; an OBJECT IDENTIFIER tag (0x06) lacks that bit and names the curve. For
			// explicit parameters the OID is recovered through CalculateCurveBits so that
			// DecodePoint can size the coordinates.
			matches = ((algorithm as BerStream).PeekByte() & 0x10) == 0x10;
			if (matches) {
				this.DomainParameters = Pkcs8EcKey.ParseEcPrivateKey((algorithm as BerStream).ReadContentBytes());
				curveName = EcUtilities.GetCurveOid(EcKeyBase.CalculateCurveBits(this.DomainParameters));
			} else {
				curveName = (algorithm as BerStream).ReadObjectIdText();
				this.DomainParameters = EcKeyBase.GetDomainParameters(curveName as String);
			}
			PublicPoint = EcKeyBase.DecodePoint(reader.ReadBitStringBytes(), curveName as String);
			ValidateKey(provider);
		}

	}
}
