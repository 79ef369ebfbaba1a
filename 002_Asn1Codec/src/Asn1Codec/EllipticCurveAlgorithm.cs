/*
 * Provides an abstract elliptic-curve base on AsymmetricAlgorithm whose fields hold point bytes,
 * private bytes, curve parameters and encoding settings for subclasses to fill. CreateEccAlgorithm
 * forwards to CreateNamedAlgorithm, which builds an EcUtilities only for the exact name "ECC".
 * Subclasses move keys in and out through KeyMaterial2.
 */
using System;
using System.Security.Cryptography;
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal abstract class EllipticCurveAlgorithm : AsymmetricAlgorithm
	{
		internal sealed class LookupState
		{
			internal SqlCollection<SqlTable> TableCollection;

			internal SqlCatalogEntry ArrayUtil;

			internal LookupState()
			{
			}
		}
		internal byte[] PublicPoint;
		internal byte[] PrivateBytes;
		internal int KeySizeBits;
		internal CurveParameters CurveSpec;
		internal bool IsPrivate;
		internal bool IsPublic;
		internal int BlockSize;
		internal int WindowSize;
		internal int KeyOffset;
		internal bool IsCompressed;
		internal byte[] SeedBytes;
		internal int SeedLength;
		internal ICryptoTransform Transform;
		internal HmacBase PointFormat;
		internal int HashLength;
		public static AsymmetricAlgorithm CreateEccAlgorithm()
		{
			return CreateNamedAlgorithm("ECC");
		}

		public static AsymmetricAlgorithm CreateNamedAlgorithm(string c)
		{
			AsymmetricAlgorithm result;
			// The match is case-sensitive and ordinal, so "ecc" is rejected, and a null name
			// throws NullReferenceException here.
			if (c.Equals("ECC"))
			{
				result = new EcUtilities();
			}
			else
			{
				throw new CryptographicException(StringFormatter.FormatMessage<string, string, string>("ECC implementation ", c, " is not supported.", 'ǵ', 473));
			}
			return result;
		}

		public abstract KeyMaterial2 ExportKeyParameters(bool p0);

		public abstract void ImportKeyParameters(KeyMaterial2 p0);

		protected EllipticCurveAlgorithm()
		{
		}

		/// <summary>
		/// d is cast through object to string, so a T0 that is not string throws
		/// InvalidCastException before FindCert runs.
		/// </summary>
		internal static IntPtr FindCertificateHandle<T0>(IntPtr c, T0 d, byte[] e, bool j, short k, char l) where T0 : class
		{
			return CertLib.FindCert(c, (string)(object)d, e, j);
		}
	}
}
