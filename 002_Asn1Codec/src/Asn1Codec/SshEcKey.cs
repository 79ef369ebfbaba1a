/*
 * Reads and writes EC public keys in SSH wire form: a curve name string followed by a
 * length-prefixed uncompressed point. The reading constructor maps the name to an OID, derives the
 * domain parameters and decodes the point. The two writers emit "ecdsa-sha2-" plus the curve name,
 * then the bare curve name, then the point encoded at the curve's coordinate size.
 */
using System;

namespace Asn1Codec 
{

	internal sealed class SshEcKey : EcKeyBase
	{

		public SshEcKey(PacketBuffer reader, string provider) 
		{
			object oid = null;
			String message;
			try 
			{
				oid = EcKeyBase.CurveNameToOid(reader.ReadDefaultString());
			} 
			catch (System.Exception) 
			{
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			this.DomainParameters = EcKeyBase.GetDomainParameters(oid as String);
			try 
			{
				PublicPoint = EcKeyBase.DecodePoint(reader.ReadLengthPrefixedBytes(), oid as String);
			} 
			catch (System.Exception) 
			{
				message = "Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message);
			}
			ValidateKey(provider);
		}

		public static void WriteSshPublicKey(EcPublicKeyData key, PacketBuffer output) 
		{
			int curveBits;
			object curveName;
			// A null key or output returns without writing anything.
			bool valid = key != null && output != null;
			if (!valid) 
			{
				return;
			}
			// The curve is identified from the key's domain parameters. When the resolved OID is
			// 1.2.840.10045.3.1.7, the strings written are "ecdsa-sha2-nistp256" and "nistp256".
			// An unrecognised curve makes the name null, which String.Concat treats as empty.
			curveBits = EcKeyBase.CalculateCurveBits(key.yy());
			curveName = EcKeyBase.OidToCurveName(EcUtilities.GetCurveOid(curveBits));
			output.WriteString(String.Concat("ecdsa-sha2-", curveName as String));
			output.WriteString(curveName as String);
			output.WriteLengthPrefixed(EcKeyBase.EncodeUncompressedPoint(EcKeyBase.FieldToBytes(key.yX().X()), EcKeyBase.FieldToBytes(key.yX().Y()), curveBits));
		}

        public static void WriteEcdsaKey(KeyMaterial2 key, PacketBuffer output) 
		{
			object curveName;
			bool valid = key != null && output != null;
			if (!valid) 
			{
				return;
			}
			// Unlike WriteSshPublicKey, this writer uses KeyKind directly as the curve value for
			// both the OID lookup and the coordinate size.
			curveName = EcKeyBase.OidToCurveName(EcUtilities.GetCurveOid(key.KeyKind));
			output.WriteString(String.Concat("ecdsa-sha2-", curveName as String));
			output.WriteString(curveName as String);
			output.WriteLengthPrefixed(EcKeyBase.EncodeUncompressedPoint(key.PrivateValue, key.PublicValue, key.KeyKind));
		}

	}
}
