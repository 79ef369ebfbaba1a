/*
 * Turns DSA key specs into key objects and serialises them as ASN.1 DER. Each factory method
 * checks the spec type, then a nested key class stores the key value and a parameters object
 * holding p, q and g. The public key's EncodeKey writes the algorithm identifier with those
 * parameters, followed by y in a bit string. The private key's EncodeKey writes a version 0, the
 * same identifier, and x in an octet string. Equality compares the parameters and the key value
 * against any object that has the matching interface.
 */
using System;

namespace Asn1Codec
{
	internal sealed class DsaKeyFactory : CharConverter
	{
		internal DsaKeyFactory() : base(null)
		{
		}
		
		internal DsaKeyFactory(string names) : base(names)
		{
		}
		
		public override KeyData2 GeneratePublicKey(KeySpecBase keySpec)
		{
			IKeyProvider PublicKey;
			// Any other spec type is rejected before construction, and so is null, because the
			// type test fails for it.
			if (!(keySpec is DsaPublicKeySpec))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			PublicKey = new DsaKeyFactory.DsaPublicKey((DsaPublicKeySpec)keySpec);
			return PublicKey as KeyData2;
		}
		
		public override KeyInfo GeneratePrivateKey(KeySpecBase keySpec)
		{
			IKeyProvider PrivateKey;
			if (!(keySpec is DsaPrivateKeySpec))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			PrivateKey = new DsaKeyFactory.DsaPrivateKey((DsaPrivateKeySpec)keySpec);
			return PrivateKey as KeyInfo;
		}
		
		private sealed class DsaDomainParameters : IFetcher
		{
			/// <summary>
			/// The fields are cleared and then set with no checks, so p, q and g are stored exactly
			/// as passed, null included.
			/// </summary>
			internal DsaDomainParameters(BigNumber2 p, BigNumber2 q, BigNumber2 g)
			{
				pHolder.d = null;
				this.q = null;
				this.g = null;
				pHolder.d = p;
				this.q = q;
				this.g = g;
			}
			
			public BigNumber2 GetP()
			{
				return pHolder.d as BigNumber2;
			}
			
			public BigNumber2 GetQ()
			{
				return q as BigNumber2;
			}
			
			public BigNumber2 GetG()
			{
				return g as BigNumber2;
			}
			
			private BigNumber2 q = null;
			
			private BigNumber2 g = null;
			
			private EntryInfo.ParamHolder pHolder;
		}
		
		private sealed class DsaPublicKey : IResponseFactory, IProvider, KeyData2, IKeyProvider
		{
			internal DsaPublicKey(DsaPublicKeySpec spec)
			{
				y = null;
				paramsHolder.Content = null;
				// The spec's accessors X, m, N and W feed y, p, q and g in that order; swapping
				// them would swap the encoded INTEGERs.
				y = spec.X();
				paramsHolder.Content = new DsaKeyFactory.DsaDomainParameters(spec.m(), spec.N(), spec.W());
			}
			
			public BigNumber2 GetY()
			{
				return y as BigNumber2;
			}
			
			public IFetcher GetParams()
			{
				return paramsHolder.Content;
			}
			
			public byte[] EncodeKey()
			{
				BerCodec codec = new BerCodec();
				// Each domain value is written under tag 2 (INTEGER), and the three together
				// become the content of a tag 48 SEQUENCE placed after the DSA OID.
				codec.WriteContent(this.GetParams().GetP().q(), 2);
				codec.WriteContent(this.GetParams().GetQ().q(), 2);
				codec.WriteContent(this.GetParams().GetG().q(), 2);
				byte[] enc = codec.GetEncodedBytes();
				codec = new BerCodec();
				codec.WriteObjectIdentifier("1.2.840.10040.4.1");
				codec.WriteContent(enc, 48);
				byte[] ed = codec.GetEncodedBytes();
				codec = new BerCodec();
				codec.WriteContent(y.q(), 2);
				byte[] yd = codec.GetEncodedBytes();
				// The buffer is one byte longer and takes the encoded y from offset 1. Its first
				// byte keeps the default 0, the unused-bits count that BIT STRING (tag 3) content
				// starts with.
				byte[] ydwh = new byte[yd.Length + 1];
				Array.Copy(yd, 0, ydwh, 1, yd.Length);
				yd[0] = 0;
				codec = new BerCodec();
				codec.WriteContent(ed, 48);
				codec.WriteContent(ydwh, 3);
				codec.BeginSequence();
				return codec.GetEncodedBytes();
			}
			
			public override int GetHashCode()
			{
				int hash = y == null ? 0 : y.GetHashCode();
				return hash;
			}
			
			public override bool Equals(object obj)
			{
				bool result;
				// Any IResponseFactory qualifies, not only this class. p, q and g are compared
				// with null-tolerant object.Equals, and y is compared last.
				if (!(obj is IResponseFactory))
				{
					result = false;
				}
				else
				{
					IResponseFactory DSAPublicKey = (IResponseFactory)obj;
					IFetcher param = DSAPublicKey.GetParams();
					result = (object.Equals(param.GetP(), paramsHolder.Content.GetP()) && object.Equals(param.GetQ(), paramsHolder.Content.GetQ()) && object.Equals(param.GetG(), paramsHolder.Content.GetG()) && DSAPublicKey.GetY().Equals(y));
				}
				return result;
			}
			
			private BigNumber2 y = null;
			
			private PaddedBlock.ItemHolder paramsHolder = new PaddedBlock.ItemHolder();
		}
		
		private sealed class DsaPrivateKey : IFactory, IProvider, KeyInfo, IKeyProvider
		{
			internal DsaPrivateKey(DsaPrivateKeySpec DSAPrivateKey)
			{
				keyHolder.r = null;
				keyHolder.S = null;
				// The spec's m supplies x, and u, X and P supply p, q and g in that order.
				keyHolder.r = DSAPrivateKey.m();
				keyHolder.S = new DsaKeyFactory.DsaDomainParameters(DSAPrivateKey.u(), DSAPrivateKey.X(), DSAPrivateKey.P());
			}
			
			public BigNumber2 GetX()
			{
				return keyHolder.r as BigNumber2;
			}
			
			public IFetcher GetParams()
			{
				return keyHolder.S as IFetcher;
			}
			
			public byte[] EncodeKey()
			{
				BerCodec codec = new BerCodec();
				codec.WriteContent(this.GetParams().GetP().q(), 2);
				codec.WriteContent(this.GetParams().GetQ().q(), 2);
				codec.WriteContent(this.GetParams().GetG().q(), 2);
				byte[] enc = codec.GetEncodedBytes();
				codec = new BerCodec();
				codec.WriteObjectIdentifier("1.2.840.10040.4.1");
				codec.WriteContent(enc, 48);
				byte[] ed = codec.GetEncodedBytes();
				codec = new BerCodec();
				codec.WriteContent(keyHolder.r.q(), 2);
				byte[] yd = codec.GetEncodedBytes();
				codec = new BerCodec();
				// The leading INTEGER 0 is the version field of the PKCS#8 private key layout. It
				// is followed by the algorithm sequence and by x wrapped in tag 4 (OCTET STRING).
				codec.WriteInteger(0);
				codec.WriteContent(ed, 48);
				codec.WriteContent(yd, 4);
				codec.BeginSequence();
				return codec.GetEncodedBytes();
			}
			
			public override int GetHashCode()
			{
				int hash = keyHolder.r == null ? 0 : keyHolder.r.GetHashCode();
				return hash;
			}
			
			public override bool Equals(object obj)
			{
				bool result;
				if (!(obj is IFactory))
				{
					result = false;
				}
				else
				{
					IProvider DSAPrivateKey = (IFactory)obj;
					IFetcher param = DSAPrivateKey.GetParams();
					result = (object.Equals(param.GetP(), keyHolder.S.GetP()) && object.Equals(param.GetQ(), keyHolder.S.GetQ()) && object.Equals(param.GetG(), keyHolder.S.GetG()) && (DSAPrivateKey as IFactory).GetX().Equals(keyHolder.r));
				}
				return result;
			}
			
			private Ac.KeyHolder keyHolder = new Ac.KeyHolder();
		}
	}
}
