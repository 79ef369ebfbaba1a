/*
 * Builds a DSA key from .NET DSAParameters by copying each of P, Q, G, Y and X only when it is
 * present and non-empty, then validates the result.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Text;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed partial class DsaKeyReader : DsaKeyBase
	{
		public DsaKeyReader(DSAParameters dsaKey, string comment)
		{
			try
			{
				// A null or empty member leaves the matching field unassigned, so a public-only
				// DSAParameters gives a key without PrivateValue; ValidateDsaKeyData decides
				// whether the fields that are set are enough.
				if (dsaKey.P != null && dsaKey.P.Length > 0)
				{
					base.PrimeP = new CipherKey(1, dsaKey.P);
				}
				if (dsaKey.Q != null && dsaKey.Q.Length > 0)
				{
					PrimeQ = new CipherKey(1, dsaKey.Q);
				}
				if (dsaKey.G != null && dsaKey.G.Length > 0)
				{
					Generator = new CipherKey(1, dsaKey.G);
				}
				if (dsaKey.Y != null && dsaKey.Y.Length > 0)
				{
					PublicValue = new CipherKey(1, dsaKey.Y);
				}
				if (dsaKey.X != null && dsaKey.X.Length > 0)
				{
					PrivateValue = new CipherKey(1, dsaKey.X);
				}
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			ValidateDsaKeyData(comment);
		}

	}
}
