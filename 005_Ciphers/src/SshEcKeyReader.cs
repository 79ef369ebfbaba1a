/*
 * Reads and writes SSH ECDSA public keys. The reader maps the SSH curve name to an OID, resolves
 * the curve and decodes the point. The writers emit the key-type string, the curve name and the
 * point blob.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;
using PacketBuffer = Asn1Codec.PacketBuffer;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed class SshEcKeyReader : EcKeyBase
	{
		public SshEcKeyReader(PacketBuffer sshpubKey, string comment)
		{
			string text = null;
			try
			{
				text = EcKeyBase.CurveNameToOid(sshpubKey.ReadDefaultString());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			// This call sits outside the try, so an unsupported curve keeps CurveFromName's own
			// message rather than the password one.
			Curve = EcKeyBase.CurveFromName(text);
			try
			{
				PublicPoint = EcKeyBase.DecodePublicPoint(sshpubKey.ReadBlock(), text);
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			ValidateKey(comment);
		}

		/// <summary>
		/// ki is the global-namespace EcKeyBase, not the Ciphers class. A null key or buffer writes
		/// nothing. For a curve whose OID is 1.2.840.10045.3.1.7, it writes ecdsa-sha2-nistp256,
		/// then nistp256, then the point blob.
		/// </summary>
		public static void WriteEcdsaKey(global::EcKeyBase ki, PacketBuffer buffer)
		{
			if (ki == null || buffer == null)
			{
				return;
			}
			int num = EcKeyBase.GetCurveBits(ki.GetDomainParameters());
			string value = EcKeyBase.OidToCurveName(Asn1Codec.EcUtilities.GetCurveOid(num));
			buffer.WriteString("ecdsa-sha2-" + value);
			buffer.WriteString(value);
			buffer.WriteBlock(EcKeyBase.BuildEcdsaBlob(EcKeyBase.ToUnsignedBytes(ki.GetPublicPoint().GetX()), EcKeyBase.ToUnsignedBytes(ki.GetPublicPoint().GetY()), num));
		}

		public static void WriteEcdsaPublicKey(EccParameters ecDomainParameters, PacketBuffer buffer)
		{
			if (ecDomainParameters == null || buffer == null)
			{
				return;
			}
			string text = EcKeyBase.OidToCurveName(Asn1Codec.EcUtilities.GetCurveOid(ecDomainParameters.I));
			buffer.WriteString("ecdsa-sha2-" + text);
			buffer.WriteString(text);
			buffer.WriteBlock(EcKeyBase.BuildEcdsaBlob(ecDomainParameters.d, ecDomainParameters.f, ecDomainParameters.I));
		}
	}
}
