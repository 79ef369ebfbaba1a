/*
 * Decodes an EC public key structure: an algorithm sequence that names the EC public key OID and
 * the curve, followed by a bit string that holds the point. The key is then validated.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using System.Web;
using System.Collections;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed partial class PublicEcKeyReader : EcKeyBase
	{
		public PublicEcKeyReader(byte[] encodedKey, string comment)
		{
			BerStream reader = new BerStream(encodedKey);
			try
			{
				reader.TrimToContent();
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			object obj = reader.OpenContent();
			// 1.2.840.10045.2.1 is the EC public key algorithm OID; any other algorithm is
			// rejected.
			if (!ObjectStack.AreStringsEqual("1.2.840.10045.2.1", ((BerStream)obj).ReadObjectIdentifier(), 35, 93))
			{
				throw new CodecException(280, "Unknown EC public key format.");
			}
			string curveStr = null;
			if ((((BerStream)obj).PeekByte() & 0x10) == 16)
			{
				Curve = EcPrivateKeyReader.ParseEcParameters(((BerStream)obj).ReadContent());
				curveStr = Asn1Codec.EcUtilities.GetCurveOid(GetCurveBits(Curve));
			}
			else
			{
				curveStr = ((BerStream)obj).ReadObjectIdentifier();
				Curve = EcKeyBase.CurveFromName(curveStr);
			}
			// The point is read from the outer reader, after the algorithm sequence, and must
			// match the coordinate size of the resolved curve.
			PublicPoint = EcKeyBase.DecodePublicPoint(reader.ReadBitString(), curveStr);
			ValidateKey(comment);
		}


		/// <summary>
		/// Matches only when (check2 ^ check1) - 54 is zero, and returns false otherwise; input is
		/// cast to string, so a T1 that is not a string throws.
		/// </summary>
		internal static bool MatchesPattern<T0, T1>(T0 regex, T1 input, char check1, char check2) where T0 : Regex where T1 : class
		{
			bool result = false;
			int num = 0;
			switch ((check2 ^ check1) - 54 ^ num)
			{
				case 0:
					result = regex.IsMatch((string)(object)input);
					break;
			}
			return result;
		}

	}
}
