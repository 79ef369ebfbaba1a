/*
 * DSA key factory. Gh accepts only DsaPublicKeyValues and GM only DsaPrivateKeyValues. Each copies
 * the spec into a key object that keeps p, q and g in its own DsaParameters, read through jq. jx
 * on both key types writes the algorithm identifier with a sequence of p, q and g, then the key
 * number. The public key puts the number in a BIT STRING; the private key puts it in an OCTET
 * STRING after HV(0). Equality compares the parameters and the key number, while hashes use the
 * key number alone.
 */
namespace kwo170n
{
	using System;

	internal sealed class RFQ : RFE
	{

		internal RFQ() : base(null)
		{
		}

		internal RFQ(string name) : base(name)
		{
		}

		/// <summary>
		/// Only an DsaPublicKeyValues spec is accepted; any other spec type throws.
		/// </summary>
		public override RRZ Gh(Asn1Codec.IKeySpec algorithm)
		{
			bool n = !(algorithm is DsaPublicKeyValues);
			if (n)
			{
				throw new System.Exception("KeySpec must be a DSA public key spec.");
			}
			return new RFQ.DsaPublicKey((DsaPublicKeyValues)algorithm);
		}

		/// <summary>
		/// Only an DsaPrivateKeyValues spec is accepted; any other spec type throws.
		/// </summary>
		public override RFk GM(Asn1Codec.IKeySpec keySpec)
		{
			bool n = !(keySpec is DsaPrivateKeyValues);
			if (n)
			{
				throw new System.Exception("KeySpec must be a DSA public key spec.");
			}
			return new RFQ.DsaPrivateKey((DsaPrivateKeyValues)keySpec);
		}

		private sealed class DsaParameters : RFp
		{
			private Asn1Codec.BigNumber subprime;

			private Asn1Codec.BigNumber baseValue;

			/// <summary>
			/// Only slot n is used, holding the prime p returned by jp; jn returns q and jo returns
			/// g.
			/// </summary>
			private nCu.acx values;

			internal DsaParameters(Asn1Codec.BigNumber prime, Asn1Codec.BigNumber subprime, Asn1Codec.BigNumber baseValue)
			{
				this.values = new nCu.acx();
				object n = null;
				this.values.n = n as Asn1Codec.BigNumber;
				this.subprime = null;
				this.baseValue = null;
				object h = prime;
				this.values.n = h as Asn1Codec.BigNumber;
				this.subprime = subprime;
				this.baseValue = baseValue;
			}

			public Asn1Codec.BigNumber jp()
			{
				return this.values.n;
			}

			public Asn1Codec.BigNumber jn()
			{
				object n = this.subprime;
				return (Asn1Codec.BigNumber)n;
			}

			public Asn1Codec.BigNumber jo()
			{
				Asn1Codec.BigNumber w = this.baseValue;
				return w;
			}

		}

		private sealed class DsaPublicKey : RFw, RFT, RRZ, RRu
		{
			private Asn1Codec.BigNumber publicValue;

			/// <summary>
			/// ajj is written through its n field without being constructed, so it must be a value
			/// type. Its n field holds the DsaParameters built from the spec's H, O and g.
			/// </summary>
			private RXn.ajj parameters;

			internal DsaPublicKey(DsaPublicKeyValues key)
			{
				this.publicValue = null;
				object n = null;
				this.parameters.n = n as RFp;
				this.publicValue = key.K();
				object h = new RFQ.DsaParameters(key.H(), key.O(), key.g());
				this.parameters.n = h as RFp;
			}

			public Asn1Codec.BigNumber jd()
			{
				return this.publicValue;
			}

			public RFp jq()
			{
				return this.parameters.n;
			}

			public byte[] jx()
			{
				// p, q and g become three INTEGERs (tag 2) on one buffer. Their bytes are then
				// placed after the OID inside a 0x30 element.
				BerEncodingBuffer x = new BerEncodingBuffer();
				x.O(this.parameters.n.jp().ys(), 2);
				x.O(this.parameters.n.jn().ys(), 2);
				x.O(this.parameters.n.jo().ys(), 2);
				byte[] m = x.JW() as byte[];
				x = new BerEncodingBuffer();
				// The OID and the parameter sequence together form the algorithm identifier, which
				// is nested as one 0x30 element of the outer sequence.
				x.Hn("1.2.840.10040.4.1");
				x.O(m, 48);
				byte[] n = x.JW() as byte[];
				x = new BerEncodingBuffer();
				x.O(this.publicValue.ys(), 2);
				byte[] h = x.JW() as byte[];
				// A new byte array starts zeroed, so j[0] is 0, the BIT STRING's unused-bits
				// count. The copy places the encoded public value in j from index 1.
				byte[] j = new byte[h.Length + 1];
				nFj.x<System.Array, System.Array>(h, 0, j, 1, h.Length, 956, 1004);
				h[0] = 0;
				// The outer sequence holds the algorithm identifier, followed by the public value
				// as a BIT STRING (tag 3).
				x = new BerEncodingBuffer();
				x.O(n, 48);
				x.O(j, 3);
				x.ta();
				return x.JW() as byte[];
			}

			public override int GetHashCode()
			{
				// Only the public value feeds the hash, and a null value gives 0.
				int n = this.publicValue == null ? 0 : this.publicValue.GetHashCode();
				return n;
			}

			/// <summary>
			/// Matches any RFw with the same p, q, g and public value; equal keys share a hash
			/// code.
			/// </summary>
			public override bool Equals(object obj)
			{
				bool q = obj is RFw;
				if (!q)
				{
					return false;
				}
				RFw other = (RFw)obj;
				// The parameters are read from other through jq, so other must return non-null
				// parameters for the comparison to run.
				RFp o = other.jq();
				return EwT.t<object, object>(o.jp(), this.parameters.n.jp(), 953, 900)
					&& EwT.t<object, object>(o.jn(), this.parameters.n.jn(), 701, 640)
					&& EwT.t<object, object>(o.jo(), this.parameters.n.jo(), 472, 485)
					&& other.jd().Equals(this.publicValue);
			}

		}

		private sealed class DsaPrivateKey : RFj, RFT, RFk, RRu
		{
			private Asn1Codec.BigNumber privateValue;

			/// <summary>
			/// The same value-type holder as in DsaPublicKey. Here it is set to the DsaParameters
			/// built from the spec's P, D and E.
			/// </summary>
			private RXn.ajj parameters;

			internal DsaPrivateKey(DsaPrivateKeyValues key)
			{
				this.privateValue = null;
				this.parameters.n = null;
				this.privateValue = key.f();
				object n = new RFQ.DsaParameters(key.P(), key.D(), key.E());
				this.parameters.n = n as RFp;
			}

			public Asn1Codec.BigNumber jG()
			{
				return this.privateValue;
			}

			public RFp jq()
			{
				return this.parameters.n;
			}

			public byte[] jx()
			{
				// The parameter encoding and the algorithm identifier are built the same way as in
				// DsaPublicKey.jx.
				BerEncodingBuffer s = new BerEncodingBuffer();
				s.O(this.parameters.n.jp().ys(), 2);
				s.O(this.parameters.n.jn().ys(), 2);
				s.O(this.parameters.n.jo().ys(), 2);
				byte[] a = s.JW() as byte[];
				s = new BerEncodingBuffer();
				s.Hn("1.2.840.10040.4.1");
				s.O(a, 48);
				byte[] j = s.JW() as byte[];
				s = new BerEncodingBuffer();
				// The private value is encoded as a single INTEGER and later placed inside tag 4
				// (OCTET STRING).
				s.O(this.privateValue.ys(), 2);
				byte[] l = s.JW() as byte[];
				// The result is PKCS#8-shaped: HV(0), then the algorithm identifier with tag 0x30,
				// then the INTEGER bytes in an OCTET STRING.
				s = new BerEncodingBuffer();
				s.HV(0);
				s.O(j, 48);
				s.O(l, 4);
				s.ta();
				return s.JW() as byte[];
			}

			public override int GetHashCode()
			{
				int n = this.privateValue == null ? 0 : this.privateValue.GetHashCode();
				return n;
			}

			public override bool Equals(object obj)
			{
				bool p = obj is RFj;
				if (!p)
				{
					return false;
				}
				RFj other = (RFj)obj;
				RFp n = other.jq();
				// Matches any RFj whose p, q and g agree according to EwT.t and whose private
				// value is equal.
				return EwT.t<object, object>(n.jp(), this.parameters.n.jp(), 942, 915)
					&& EwT.t<object, object>(n.jn(), this.parameters.n.jn(), 925, 928)
					&& EwT.t<object, object>(n.jo(), this.parameters.n.jo(), 893, 832)
					&& other.jG().Equals(this.privateValue);
			}

		}

	}

}
