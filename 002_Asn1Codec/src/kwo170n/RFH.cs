/*
 * RSA key factory. Gh wraps an RsaPublicKeyValues spec in RsaPublicKey. GM wraps a private spec in
 * RsaPrivateCrtKey when it is the RFL subtype and in RsaPrivateKey otherwise. Each key copies the
 * spec's number references into its own fields when it is built, so reassigning a spec field later
 * does not reach the key. jx on the public and CRT keys builds an ASN.1 structure shaped as
 * SubjectPublicKeyInfo or PKCS#8. Equality compares the stored numbers through EwT.t, while the
 * hash codes use the modulus alone.
 */
namespace kwo170n
{
	using System;

	internal sealed class RFH : RFE
	{

		internal RFH() : base(null)
		{
		}

		internal RFH(string name) : base(name)
		{
		}

		public override RRZ Gh(Asn1Codec.IKeySpec algorithm)
		{
			// Only an RsaPublicKeyValues spec is accepted; any other spec type throws.
			bool n = !(algorithm is RsaPublicKeyValues);
			if (n)
			{
				throw new System.Exception("KeySpec must be an RSA public key spec.");
			}
			return new RFH.RsaPublicKey((RsaPublicKeyValues)algorithm);
		}

		/// <summary>
		/// Every RsaPrivateKeyValues spec is accepted; an RFL spec yields the CRT key, other RsaPrivateKeyValues specs the plain
		/// private key.
		/// </summary>
		public override RFk GM(Asn1Codec.IKeySpec keySpec)
		{
			bool n = keySpec is RsaPrivateKeyValues;
			if (!n)
			{
				throw new System.Exception("KeySpec must be an RSA public key spec.");
			}
			// RFL derives from RsaPrivateKeyValues, so this test must come after the RsaPrivateKeyValues check and before the
			// fallback.
			n = keySpec is RFL;
			if (n)
			{
				return new RFH.RsaPrivateCrtKey((RFL)keySpec);
			}

			return new RFH.RsaPrivateKey((RsaPrivateKeyValues)keySpec);
		}

		private sealed class RsaPublicKey : RFF, RRZ, RRu, RFR
		{
			/// <summary>
			/// Slot i holds the modulus and slot w the public exponent; je and jc read them back.
			/// </summary>
			private RiR.BigNumberPair values;

			internal RsaPublicKey(RsaPublicKeyValues key)
			{
				this.values = new RiR.BigNumberPair();
				object n = null;
				this.values.i = n as Asn1Codec.BigNumber;
				object h = null;
				this.values.w = h as Asn1Codec.BigNumber;
				object j = key.L();
				this.values.i = j as Asn1Codec.BigNumber;
				object x = key.f();
				this.values.w = x as Asn1Codec.BigNumber;
			}

			public Asn1Codec.BigNumber jc()
			{
				object n = this.values.w;
				return (Asn1Codec.BigNumber)n;
			}

			public Asn1Codec.BigNumber je()
			{
				return this.values.i;
			}

			public byte[] jx()
			{
				// The algorithm identifier is built on a buffer of its own so that its bytes can
				// be nested as one element of the outer sequence.
				BerEncodingBuffer writer = new BerEncodingBuffer();
				writer.Hn("1.2.840.113549.1.1.1");
				writer.tS();
				byte[] algorithmId = writer.JW() as byte[];
				writer = new BerEncodingBuffer();
				// The second argument of O is the tag byte. Tag 2 (INTEGER) is used for the ys()
				// bytes of the modulus and then the exponent.
				writer.O(this.values.i.ys(), 2);
				writer.O(this.values.w.ys(), 2);
				writer.ta();
				byte[] keyBytes = writer.JW() as byte[];
				// The first content octet of a BIT STRING counts unused trailing bits. keyBytes
				// are copied in from index 1 and index 0 is 0. For example, a 140-byte key
				// sequence gives a 141-byte bitString.
				byte[] bitString = new byte[keyBytes.Length + 1];
				nFj.x<System.Array, System.Array>(keyBytes, 0, bitString, 1, keyBytes.Length, 244, 164);
				bitString[0] = 0;
				writer = new BerEncodingBuffer();
				// The outer sequence holds the algorithm identifier with tag 48 (0x30, SEQUENCE),
				// followed by the key with tag 3 (BIT STRING).
				writer.O(algorithmId, 48);
				writer.O(bitString, 3);
				writer.ta();
				return writer.JW() as byte[];
			}

			public override int GetHashCode()
			{
				// Only the modulus feeds the hash, and a null modulus hashes to 0.
				int n = this.values.i == null ? 0 : this.values.i.GetHashCode();
				return n;
			}

			public override bool Equals(object obj)
			{
				// Any RFF can match, not only this class, so a key from another RFF implementation
				// with the same modulus and exponent compares equal.
				bool p = obj is RFF;
				if (!p)
				{
					return false;
				}
				RFF other = (RFF)obj;
				return EwT.t<object, object>(other.je(), this.values.i, 219, 230) && EwT.t<object, object>(other.jc(), this.values.w, 731, 742);
			}

		}

		private sealed class RsaPrivateKey : RFg, RFk, RRu, RFR
		{
			/// <summary>
			/// Set from key.B(), which on RsaPrivateKeyValues returns the second constructor
			/// argument, and returned by jI.
			/// </summary>
			private Asn1Codec.BigNumber exponent;

			/// <summary>
			/// Only slot n is used, and it holds the modulus returned by je.
			/// </summary>
			private nCu.acx values;

			internal RsaPrivateKey(RsaPrivateKeyValues key)
			{
				this.values = new nCu.acx();
				object n = null;
				this.values.n = n as Asn1Codec.BigNumber;
				this.exponent = null;
				object h = key.T();
				this.values.n = h as Asn1Codec.BigNumber;
				this.exponent = key.B();
			}

			public Asn1Codec.BigNumber jI()
			{
				return this.exponent;
			}

			public Asn1Codec.BigNumber je()
			{
				return this.values.n;
			}

			public byte[] jx()
			{
				return null;
			}

			public override int GetHashCode()
			{
				int n = this.values.n == null ? 0 : this.values.n.GetHashCode();
				return n;
			}

			public override bool Equals(object obj)
			{
				bool p = obj is RFg;
				if (!p)
				{
					return false;
				}
				RFg other = (RFg)obj;
				// Two keys are equal when both je and jI match according to EwT.t.
				return EwT.t<object, object>(other.je(), this.values.n, 521, 564) && EwT.t<object, object>(other.jI(), this.exponent, 224, 221);
			}

		}

		private sealed class RsaPrivateCrtKey : RFd, RFg, RFk, RRu, RFR
		{
			private Asn1Codec.BigNumber publicExponent;

			private Asn1Codec.BigNumber primeP;

			/// <summary>
			/// niM.E is filled field by field without being constructed. This works only because it
			/// is a value type; if it were a class, the first assignment would throw.
			/// </summary>
			private niM.E values;

			internal RsaPrivateCrtKey(RFL key)
			{
				this.values.a = null;
				this.publicExponent = null;
				object n = null;
				this.values.d = n as Asn1Codec.BigNumber;
				this.primeP = null;
				object h = null;
				this.values.U = h as Asn1Codec.BigNumber;
				object j = null;
				this.values.C = j as Asn1Codec.BigNumber;
				object x = null;
				this.values.r = x as Asn1Codec.BigNumber;
				object y = null;
				this.values.l = y as Asn1Codec.BigNumber;
				// The RFL getters map as follows: T (modulus) to a, B (public exponent) to
				// publicExponent, a (private exponent) to d, L (p) to primeP, i (q) to U, f (p
				// exponent) to C, v (q exponent) to r, and y (coefficient) to l.
				object m = key.T();
				this.values.a = m as Asn1Codec.BigNumber;
				this.publicExponent = key.B();
				object w = key.a();
				this.values.d = w as Asn1Codec.BigNumber;
				this.primeP = key.L();
				object r = key.i();
				this.values.U = r as Asn1Codec.BigNumber;
				object s = key.f();
				this.values.C = s as Asn1Codec.BigNumber;
				object t = key.v();
				this.values.r = t as Asn1Codec.BigNumber;
				object v = key.y();
				this.values.l = v as Asn1Codec.BigNumber;
			}

			public Asn1Codec.BigNumber jR()
			{
				return this.values.d;
			}

			public Asn1Codec.BigNumber jY()
			{
				return this.primeP;
			}

			public Asn1Codec.BigNumber jk()
			{
				object b = this.values.U;
				return b as Asn1Codec.BigNumber;
			}

			public Asn1Codec.BigNumber jt()
			{
				return this.values.C;
			}

			public Asn1Codec.BigNumber jU()
			{
				Asn1Codec.BigNumber w = this.values.r;
				return w;
			}

			public Asn1Codec.BigNumber jW()
			{
				object b = this.values.l;
				return b as Asn1Codec.BigNumber;
			}

			public Asn1Codec.BigNumber jI()
			{
				return this.publicExponent;
			}

			public Asn1Codec.BigNumber je()
			{
				return this.values.a;
			}

			public byte[] jx()
			{
				BerEncodingBuffer f = new BerEncodingBuffer();
				f.Hn("1.2.840.113549.1.1.1");
				f.tS();
				byte[] je = f.JW() as byte[];
				f = new BerEncodingBuffer();
				// HV(0) is written first. The eight numbers then follow as INTEGERs in the order
				// modulus, private exponent, public exponent, p, q, p exponent, q exponent,
				// coefficient.
				f.HV(0);
				f.O(this.values.a.ys(), 2);
				f.O(this.values.d.ys(), 2);
				f.O(this.publicExponent.ys(), 2);
				f.O(this.primeP.ys(), 2);
				f.O(this.values.U.ys(), 2);
				f.O(this.values.C.ys(), 2);
				f.O(this.values.r.ys(), 2);
				f.O(this.values.l.ys(), 2);
				f.ta();
				byte[] m = f.JW() as byte[];
				// The outer layout is PKCS#8-shaped: HV(0), then the algorithm identifier with tag
				// 0x30, then the key sequence inside tag 4 (OCTET STRING).
				f = new BerEncodingBuffer();
				f.HV(0);
				f.O(je, 0x30);
				f.O(m, 4);
				f.ta();
				return f.JW() as byte[];
			}

			public override int GetHashCode()
			{
				// Only the modulus feeds the hash, so keys that differ only in their other numbers
				// share a hash code.
				int n = this.values.a == null ? 0 : this.values.a.GetHashCode();
				return n;
			}

			public override bool Equals(object obj)
			{
				bool p = obj is RFd;
				if (!p)
				{
					return false;
				}
				RFd other = (RFd)obj;
				// All eight numbers must match. The first six are compared through EwT.t, and the
				// last two through Equals called on the values that other returns.
				return EwT.t<object, object>(other.je(), this.values.a, 594, 623)
					&& EwT.t<object, object>(other.jR(), this.values.d, 853, 872)
					&& EwT.t<object, object>(other.jI(), this.publicExponent, 83, 110)
					&& EwT.t<object, object>(other.jY(), this.primeP, 649, 692)
					&& EwT.t<object, object>(other.jk(), this.values.U, 550, 539)
					&& EwT.t<object, object>(other.jt(), this.values.C, 718, 755)
					&& other.jU().Equals(this.values.r)
					&& other.jW().Equals(this.values.l);
			}

		}

	}

}
