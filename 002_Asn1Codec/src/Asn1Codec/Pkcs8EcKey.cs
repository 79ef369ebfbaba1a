/*
 * Decodes EC private-key encodings: a version integer, the private value, an optional element with
 * tag number 0 carrying the curve, and an optional element with tag number 1 carrying the public
 * point. The curve is either a named OID or explicit parameters, which ParseEcPrivateKey turns
 * into domain parameters. Subclasses may parse an outer wrapper first and pass in a curve OID they
 * resolved themselves. DecodeEncryptedKey always ends in ValidateKey.
 */
using System;

namespace Asn1Codec 
{

	internal class Pkcs8EcKey : EcKeyBase 
	{

		/// <summary>
		/// Lets subclasses that parse an outer wrapper call DecodeEncryptedKey themselves.
		/// </summary>
		protected internal Pkcs8EcKey() {			
		}

        public Pkcs8EcKey(byte[] data, string provider) 
		{
			DecodeEncryptedKey(data, provider, null);
		}

        /// <summary>
        /// Reads explicit curve parameters in this order: a version integer, a field-id sequence
        /// (OID, then prime), a curve sequence (a, b and an optional seed bit string), the encoded
        /// base point, the order, and an optional cofactor that defaults to 1. The field OID is
        /// read but not checked, so the field is always built as a prime field.
        /// </summary>
        protected internal static DateDifference ParseEcPrivateKey(byte[] data)
		{
			object result = null;
			BerStream sequence = new BerStream(data);
			sequence.ReadInteger();
			BerStream fieldId = new BerStream(sequence.ReadContentBytes());
			fieldId.ReadObjectIdComponents();
			BigNumber prime = new BigNumber(1, fieldId.ReadContentBytes());
			PrimeField2 field = new PrimeField2(prime);
			BerStream curve = new BerStream(sequence.ReadContentBytes());
			BigNumber coefficientA = new BigNumber(1, curve.ReadContentBytes());
			BigNumber coefficientB = new BigNumber(1, curve.ReadContentBytes());
			byte[] seed = null;
			object ecCurve, encodedPoint;
			int coordinateLength;
			byte[] x, y;
			object basePoint, order;
            int cofactor;
			object parameters;
			bool atEnd = curve.IsAtEnd();
			if (!atEnd) {
				seed = curve.ReadBitStringBytes();
			}
			ecCurve = new EcCurve2(field, coefficientA, coefficientB, seed);
			encodedPoint = sequence.ReadContentBytes();
			// Assumes an uncompressed point: a 65-byte encoding gives (65 - 1) / 2 = 32 bytes per
			// coordinate.
			coordinateLength = ((encodedPoint as byte[]).Length - 1) / 2;
			x = new Byte[coordinateLength];
			y = new Byte[coordinateLength];
			EcUtilities.DecodePoint(encodedPoint as byte[], ref x, ref y);
			basePoint = new AffinePoint(new BigNumber(1, x), new BigNumber(1, y));
			order = new BigNumber(1, sequence.ReadContentBytes());
			cofactor = 1;
			atEnd = sequence.IsAtEnd();
			if (!atEnd) {
				cofactor = sequence.ReadInteger();
			}
			result = new DateDifference(ecCurve as EcCurve2, basePoint as AffinePoint, order as BigNumber, cofactor);
			parameters = result as DateDifference;
			return parameters as DateDifference;
		}

        /// <summary>
        /// curveName is used only when no tag-0 parameters element is found; when one is found, the
        /// OID derived from it replaces the argument.
        /// </summary>
        protected internal void DecodeEncryptedKey(byte[] data, string provider, String curveName) 
		{
			BerStream reader = new BerStream(data);
			String message;
			try
			{
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (System.Exception)
			{
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			try 
			{
				PrivateValue = new BigNumber(1, reader.ReadContentBytes());
			} 
			catch (System.Exception) 
			{
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			byte[] content = null;
			BerStream nested;
			bool skip = reader.IsAtEnd();
			if (!skip) 
			{
				content = reader.ReadContentBytes();
			}
			// Continues only for a constructed element whose low tag bits are 0. When it does not,
			// content still holds the element just read, so the check below can treat it as the
			// public key.
			skip = content == null || (reader.GetIdentifier() & 0x20) != 0x20 || (reader.GetIdentifier() & 15) != 0;
			if (!skip) 
			{
				nested = new BerStream(content);
				skip = !((nested.PeekByte() & 0x10) == 0x10);
				if (!skip) 
				{
					this.DomainParameters = ParseEcPrivateKey(nested.ReadContentBytes());
					curveName = EcUtilities.GetCurveOid(EcKeyBase.CalculateCurveBits(this.DomainParameters));
				} 
				else 
				{
					curveName = nested.ReadObjectIdText();
					this.DomainParameters = EcKeyBase.GetDomainParameters(curveName);
				}
				// After the parameters the next element, if any, is read so that the public-key
				// check tests it.
				skip = reader.IsAtEnd();
				if (!skip) 
				{
					content = reader.ReadContentBytes();
				}
			}
			// The public point needs a constructed element with tag number 1. If that element is
			// absent, only the private value is set, and ValidateKey can still succeed on it.
			skip = content == null || (reader.GetIdentifier() & 0x20) != 0x20 || ((reader.GetIdentifier() & 0xf) != 0x01);
			if (!skip) 
			{
				nested = new BerStream(content);
				PublicPoint = EcKeyBase.DecodePoint(nested.ReadBitStringBytes(), curveName);
			}
			ValidateKey(provider);
		}

	}
}
