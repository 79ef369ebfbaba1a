/*
 * Builds EC public and private key objects from their specs, each keeping the spec's domain
 * parameters and key value. The public key encodes as ASN.1. First comes a SEQUENCE of the
 * id-ecPublicKey OID and a curve OID chosen from a bit count derived from the parameters. The
 * point bytes follow under tag 3. Equality requires the same runtime type.
 */
using System;

namespace Asn1Codec
{
	internal sealed class EcKeyFactory : CharConverter
	{
		internal EcKeyFactory() : base(null)
		{
		}
		
		internal EcKeyFactory(string names) : base(names)
		{
		}
		
		public override KeyData2 GeneratePublicKey(KeySpecBase keySpec)
		{
			IKeyProvider PublicKey;
			// Null or any other spec type throws before a key is built. The spec itself has
			// already refused a null point or Infinity.
			if (!(keySpec is EcPublicKeySpec))
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			PublicKey = new EcKeyFactory.EcPublicKey((EcPublicKeySpec)keySpec);
			return PublicKey as KeyData2;
		}
		
		public override KeyInfo GeneratePrivateKey(KeySpecBase keySpec)
		{
			IKeyProvider PrivateKey;
			if (!(keySpec is EcPrivateKeySpec))
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			PrivateKey = new EcKeyFactory.EcPrivateKey((EcPrivateKeySpec)keySpec);
			return PrivateKey as KeyInfo;
		}
		
		private sealed class EcPublicKey : IModelSource, KeyData2, IKeyProvider, IResolver
		{
			internal EcPublicKey(EcPublicKeySpec spec)
			{
				domainParameters = spec.GetParams();
				w = spec.GetW();
			}
			
			public EcDomainParameters GetDomainParameters()
			{
				return domainParameters as EcDomainParameters;
			}
			
			public AffinePoint GetW()
			{
				return w as AffinePoint;
			}
			
			public byte[] EncodeKey()
			{
				BerCodec codec = new BerCodec();
				codec.WriteObjectIdentifier("1.2.840.10045.2.1");
				// The same bits value is used both to pick the curve OID and, together with x and
				// y, in MatchAt.d, so both parts come from one parameter set.
				int bits = MatchAt.m(domainParameters);
				codec.WriteObjectIdentifier(EcMath.t(bits));
				byte[] enc = codec.GetEncodedBytes();
				codec = new BerCodec();
				codec.WriteContent(enc, 48);
				codec.WriteContent(MatchAt.d(w.GetX().q(), w.GetY().q(), bits), 3);
				codec.BeginSequence();
				return codec.GetEncodedBytes();
			}
			
			public override int GetHashCode()
			{
				int hash = domainParameters.GetHashCode() << 5 + w.GetHashCode();
				return hash;
			}
			
			public override bool Equals(object obj)
			{
				bool result;
				if (obj == null)
				{
					result = false;
				}
				else if (obj == this)
				{
					result = true;
				}
				else if (obj.GetType() != base.GetType())
				{
					result = false;
				}
				else
				{
					IModelSource key = (IModelSource)obj;
					// EcDomainParameters does not override Equals, so keys match only when they
					// share the same parameters instance and their points are equal.
					result = (object.Equals(key.GetDomainParameters(), domainParameters) && key.GetW().Equals(w));
				}
				return result;
			}
			
			private EcDomainParameters domainParameters = null;
			
			private AffinePoint w = null;
		}
		
		private sealed class EcPrivateKey : IRequestSource, KeyInfo, IKeyProvider, IResolver
		{
			internal EcPrivateKey(EcPrivateKeySpec spec)
			{
				domainParameters = null;
				sHolder.d = null;
				// The spec's GetW returns the private scalar, which is stored here and read back
				// by GetS.
				domainParameters = spec.GetParams();
				sHolder.d = spec.GetW();
			}
			
			public EcDomainParameters GetDomainParameters()
			{
				return domainParameters as EcDomainParameters;
			}
			
			public BigNumber2 GetS()
			{
				return sHolder.d as BigNumber2;
			}
			
			public byte[] EncodeKey()
			{
				return null;
			}
			
			public override int GetHashCode()
			{
				int hash = domainParameters.GetHashCode() << 5 + sHolder.d.GetHashCode();
				return hash;
			}
			
			public override bool Equals(object obj)
			{
				bool result;
				if (obj == null)
				{
					result = false;
				}
				else if (obj == this)
				{
					result = true;
				}
				else if (obj.GetType() != base.GetType())
				{
					result = false;
				}
				else
				{
					IRequestSource key = (IRequestSource)obj;
					// As for the public key, the parameters must be the same instance and the
					// scalars must be equal.
					result = (object.Equals(key.GetDomainParameters(), domainParameters) && key.GetS().Equals(sHolder.d));
				}
				return result;
			}
			
			private EcDomainParameters domainParameters = null;
			
			private EntryInfo.ParamHolder sHolder;
		}
	}
}
