/*
 * Reads an outer structure with a version integer, an algorithm sequence naming the curve, and an
 * inner private-key encoding. It then hands the inner bytes and the resolved curve OID to the
 * inherited DecodeEncryptedKey.
 */
using System;

namespace Asn1Codec 
{

	internal sealed class LegacyEncryptedKey : Pkcs8EcKey 
	{

		public LegacyEncryptedKey(byte[] data, string provider) 
		{
			BerStream reader = new BerStream(data);
			String message;
			try {
				reader.TrimToContent();
				reader.ReadInteger();
			} catch (System.Exception) {
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			byte[] content = reader.ReadContentBytes();
			BerStream algorithm;
			object curveName;
			// The algorithm element is used only when its tag has bit 0x10 set. Otherwise the
			// constructor ends with no key fields set and ValidateKey is not called.
			bool constructed = (reader.GetIdentifier() & 0x10) == 0x10;
			if (constructed) {
				algorithm = new BerStream(content);
				// The algorithm OID is read only to move past it; its value is not checked.
				algorithm.ReadObjectIdText();
				curveName = null;
				constructed = (algorithm.PeekByte() & 0x10) == 0x10;
				if (constructed) {
					this.DomainParameters = Pkcs8EcKey.ParseEcPrivateKey(algorithm.ReadContentBytes());
					curveName = EcUtilities.GetCurveOid(EcKeyBase.CalculateCurveBits(this.DomainParameters));
				} else {
					curveName = algorithm.ReadObjectIdText();
					this.DomainParameters = EcKeyBase.GetDomainParameters(curveName as String);
				}
				content = reader.ReadContentBytes();
				DecodeEncryptedKey(content, provider, curveName as String);
			}
		}

	}
}
