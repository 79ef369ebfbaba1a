/*
 * Models a version 2, 3 or 4 public-key packet: version, creation time, expiry days (versions 2
 * and 3 only), an algorithm id in jdg and the key numbers in separate buffers. VF reads these
 * fields from the base stream and zY writes them back in the same order, choosing buffers by
 * algorithm id: t and M for ids 1-3, x, P, jdh and c for 17, and x, jdh and c for 16. Getters call
 * E before reading, and setters call vR only when a value changes or a buffer is replaced. Bd and
 * zk convert between the buffers and RSAParameters, DSAParameters or RkB, while y and X derive the
 * fingerprint and the 8-byte key id.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class FFR : FRS
	{		
		private int version;
		private long creationTime;

		protected internal byte jdg;
		/// <summary>
		/// Cached fingerprint bytes: y rebuilds them only when this is empty or vp() returns true,
		/// and otherwise returns the cached copy.
		/// </summary>
		private GrowableByteBuffer fingerprint = new GrowableByteBuffer();
		/// <summary>
		/// t and M carry the two numbers for ids 1-3; zk fills them from RSA Modulus and Exponent,
		/// and Bd reads them back the same way.
		/// </summary>
		protected internal GrowableByteBuffer t = new GrowableByteBuffer();
		protected internal GrowableByteBuffer M = new GrowableByteBuffer();
		/// <summary>
		/// x, P, jdh and c carry the numbers for ids 17 and 16; id 16 uses only x, jdh and c, so P
		/// is neither written nor read for it.
		/// </summary>
		protected internal GrowableByteBuffer x = new GrowableByteBuffer();
		protected internal GrowableByteBuffer P = new GrowableByteBuffer();

		internal int R;
		protected internal GrowableByteBuffer jdh = new GrowableByteBuffer();
		protected internal GrowableByteBuffer c = new GrowableByteBuffer();
		
		internal int v4Field;
		internal GrowableByteBuffer l;

		internal GrowableByteBuffer jdi;

		internal GrowableByteBuffer fingerprintData;


		public FFR()
		{
			// The base r value is set first, then the defaults are version 4, algorithm id 1 and
			// expiry 0.
			base.r(6);
			version = 4;
			creationTime = FgL.r();
			jdg = 1; 										
			jbh = 0; //expiration time in days
		}

		public int T()
		{
			E();
			return version;
		}

		public void m(int z)
		{
			if (version != z)
			{
				// Throws CodedException 108 before storing anything, so an unsupported version
				// never reaches the field.
				CheckVersion(z);
				version = z;
				// Dropping to version 3 or lower also calls D(false); moving up to 4 does not.
				if (version <= 3)
				{
					D(false);
				}
				vR();
			}
		}

        public long B()
		{
			E();
			return creationTime;
		}

        public void r(long value)
		{
			if (creationTime != value)
			{
				creationTime = value;
				vR();
			}
		}

		public int L()
		{
			E();
			return jbh;
		}

        public void a(int z)
		{
			if (jbh != z)
			{
				jbh = z;
				vR();
			}
		}

        public byte u()
		{
			E();
			return jdg;
		}

        public void i(byte z)
		{
			if (jdg != z)
			{
				jdg = z;
				vR();
			}
		}

		/// <summary>
		/// Bit length of the first number, t if it holds bytes and otherwise x, after skipping
		/// leading zero bytes. Example: a 129-byte t whose first byte is zero gives (129 - 1)
		/// &lt;&lt; 3 = 1024, since subtraction binds tighter than the shift.
		/// </summary>
		public int v()
		{
			E();

			GrowableByteBuffer data;
			
			if (t.O() > 0 || x.O() > 0)
			{

				data = ((t.O() > 0) ? t : x);


				int k = 0;

				while (((byte[]) data.w())[k] == 0)
				{
					k++;
				}
				return data.O() - k << 3;
			}
			else
				return 0;
		}

		public byte[] J()
		{
			E();
			return (byte[]) t.w();
		}

		public int N()
		{
			E();
			return t.O();
		}

		public void f(byte[] z, int length)
		{
			t.g(z, length);
			vR();
		}

		public byte[] C()
		{
			E();
			return (byte[]) M.w();
		}

		public int O()
		{
			E();
			return M.O();
		}

		public void w(byte[] z, int length)
		{			
			M.g(z, length);
			vR();
		}
		
		public byte[] K()
		{
			E();
			return x.w() as byte[];
		}

		public int g()
		{
			E();
			return x.O();
		}

		public void C(byte[] z, int length)
		{
			x.g(z, length);
			vR();
		}
		
		public byte[] H()
		{
			E();
			return P.w() as byte[];
		}

		public int r()
		{
			E();
			return P.O();
		}

		public void J(byte[] z, int length)
		{
			P.g(z, length);
			vR();
		}
		
		public byte[] BT()
		{
			E();
			return jdh.w() as byte[];
		}

		public int BB()
		{
			E();
			return jdh.O();
		}

		public void u(byte[] z, int length)
		{
			jdh.g(z, length);
			vR();
		}
		
		public byte[] Bx()
		{
			E();
			return c.w() as byte[];
		}

		public int BL()
		{
			E();
			return c.O();
		}

		public void S(byte[] z, int length)
		{
			c.g(z, length);
			vR();
		}


		/// <summary>
		/// Virtual, so a subclass can change the length that y writes as the 2-byte prefix ahead of
		/// base.v() for version 4.
		/// </summary>
		public virtual int zx()
		{
			return base.O();
		}

		
		public object Bd()
		{
			// Throws CodedException 108 for an unsupported version and CodedException 109 for an unknown algorithm.
			CheckVersion(T());
			
			switch (u())
			{
				case 1: 
				case 2: 
				case 3: 
                    // Ids 1, 2 and 3 all yield the same RSAParameters shape, so the caller must
                    // branch on u() to know which type to cast to.
                    return new RSAParameters() { Modulus = J(), Exponent = C() };

				case 17: 
                    return new DSAParameters() { Y = Bx(), P = K(), G = BT(), Q = H() };

				case 16: 
					{
						RkB elGamalPublicKey = new RkB();
						elGamalPublicKey.i = K();
						elGamalPublicKey.p = BT();
						elGamalPublicKey.Q = Bx();
						return elGamalPublicKey;
					}

				default: 
				{
					GrowableByteBuffer message = new GrowableByteBuffer();
					message.m("Unsupport public-key algorithms: ");
					message.S(FgL.QN((int) u()));
					throw new CodedException(109, message.i());
				}

			}
		}
		
		public virtual void zk(object key)
		{
			if (key is RSAParameters)
			{
				RSAParameters rsa = (RSAParameters) key;
				// Leading zero bytes are stripped from Modulus so t holds the minimal form that v
				// and X later read; Exponent is stored as given.
				while (rsa.Modulus[0] == 0)
				{
					byte[] trimmed = new byte[rsa.Modulus.Length - 1];
					HashtableProxy.r(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
					rsa.Modulus = trimmed;
				}
				
				f(rsa.Modulus, rsa.Modulus.Length);
				w(rsa.Exponent, rsa.Exponent.Length);
				// Every RSA key is stored with id 1, even one that was read with id 2 or 3.
				i(1);
			}
			else if (key is DSAParameters)
			{
				DSAParameters dsa = (DSAParameters) key;
				S(dsa.Y, dsa.Y.Length);
				C(dsa.P, dsa.P.Length);
				u(dsa.G, dsa.G.Length);
				J(dsa.Q, dsa.Q.Length);
				i(17);
			}
			else if (key is RkB)
			{
				RkB elGamal = (RkB) key;
				C(elGamal.i, elGamal.i.Length);
				u(elGamal.p, elGamal.p.Length);
				S(elGamal.Q, elGamal.Q.Length);
				i(16);
			}
			else
			{
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupport public-key algorithms: ");
				message.S(FgL.QN((int) u()));
				throw new CodedException(109, message.i());
			}
		}
		
		public void X(GrowableByteBuffer keyId)
		{
			CheckVersion(T());
			
			// Version 4 copies 8 bytes of the fingerprint after trimming it with Sz(length - 8);
			// versions 2 and 3 copy 8 bytes of t starting at offset length - 8, so t needs at
			// least 8 bytes.
			if (T() == 4)
			{
                GrowableByteBuffer digest = new GrowableByteBuffer();
                y(digest);
				digest.Sz(digest.O() - 8);
				keyId.u(digest.w(), 8);
			}
			else
			{
				E();
                keyId.u(t.Sm(t.O() - 8), 8);
			}
		}
		
		public void y(GrowableByteBuffer result)
		{
			CheckVersion(T());
			
			if (fingerprint.O() == 0 || vp())
			{
				GrowableByteBuffer packet = new GrowableByteBuffer();
				if (T() == 4)
				{
					// Version 4 hashes the byte 153 and a 2-byte zx() length before the body from
					// base.v(); versions 2 and 3 hash only t followed by M, with no prefix.
					packet.SA(153);
					FRS.O(packet, zx(), 2);
				}

				// The hash algorithm passed to FgL.B depends on the version, so versions 2 and 3
				// get a different digest from version 4.
				HashAlgorithm hash = (HashAlgorithm) FgL.B(T() == 4?kms.jvy.gKV:kms.jvy.gKU);
				try
				{
					if (T() == 4)
					{
						packet.u(base.v(), zx());
					}
					else if (T() == 2 || T() == 3)
					{
                        packet.u(J(), N());
						packet.u(C(), O());
					}
					FgL.r(hash, packet.w(), packet.O());
					FgL.v(hash, fingerprint);
				}
				catch (CryptographicException ex)
				{
					// Hashing failures are rethrown as CodedException so callers handle one
					// exception type.
					throw new CodedException(ex);
				}
			}
			
			result.g(fingerprint.w(), fingerprint.O());
		}
		
		private void CheckVersion(int packetVersion)
		{
			if (packetVersion != 2 && packetVersion != 3 && packetVersion != 4)
			{
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Do not support version ");
				message.T(packetVersion);
				message.S(" public key or public-subkey packet");
				throw new CodedException(108, message.i());
			}
		}
		
		/// <summary>
		/// Field order must match VF: version (1 byte), creation time, expiry days as 2 bytes for
		/// versions 2 and 3 only, algorithm id (1 byte), then each number through FRS.L. An unknown
		/// id throws 109 here, after the earlier fields are already in output.
		/// </summary>
		protected internal override void zY(GrowableByteBuffer output)
		{
			CheckVersion(version);
			
			FRS.O(output, version, 1);
			
			FRS.w(output, creationTime);
			
			if (version == 2 || version == 3)
			{
				FRS.O(output, jbh, 2);
			}
			
			FRS.O(output, jdg, 1);
			
			switch (jdg)
			{
				case 1: 
				case 2: 
				case 3: 
					FRS.L(output, t.w(), t.O());
					FRS.L(output, M.w(), M.O());
					break;
				
				case 17: 
					FRS.L(output, x.w(), x.O());
					FRS.L(output, P.w(), P.O());
					FRS.L(output, jdh.w(), jdh.O());
					FRS.L(output, c.w(), c.O());
					break;
				
				case 16: 
					FRS.L(output, x.w(), x.O());
					FRS.L(output, jdh.w(), jdh.O());
					FRS.L(output, c.w(), c.O());
					break;
				
				default: 
					GrowableByteBuffer message = new GrowableByteBuffer();
					message.S("Unsupport public-key algorithms: ");
					message.S(FgL.QN(jdg));
					throw new CodedException(109, message.i());
			}
		}
		
		protected internal override void VF()
		{
			// Version is checked before any other field is read, so an unsupported packet throws
			// 108 early. An unknown algorithm id leaves every number buffer untouched.
			version = B(1);
			CheckVersion(version);
			creationTime = vt();
			if (version == 2 || version == 3)
			{
				jbh = B(2);
			}
			jdg = (byte) B(1);
			
			switch (jdg)
			{
				case 1: 
				case 2: 
				case 3: 
					// Each buffer is cleared with D before base.y fills it, so a repeated parse
					// does not keep bytes from an earlier read.
					t.D();
					M.D();
					base.y(t);
					base.y(M);
					break;
				
				case 17: 
					x.D();
					P.D();
					jdh.D();
					c.D();
					base.y(x);
					base.y(P);
					base.y(jdh);
					base.y(c);
					break;
				
				case 16: 
					x.D();
					jdh.D();
					c.D();
					base.y(x);
					base.y(jdh);
					base.y(c);
					break;
			}
		}
		
		
		/// <summary>
		/// Builds the text in base.a after base.ToString() runs and discards its return value;
		/// calling X and y here may compute and cache the fingerprint as a side effect.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			base.a.S("\r\n\tKeyId: ");
			GrowableByteBuffer buffer = new GrowableByteBuffer();
			X(buffer);
			FgL.dd(buffer.w(), buffer.O(), base.a);
			
			base.a.S("\r\n\tFingerPrint: ");
			buffer.D();
			y(buffer);
			FgL.dd(buffer.w(), buffer.O(), base.a);
			base.a.S("\r\n\tVersion: ");
			base.a.T(T());
			
			base.a.S("\r\n\tCreated Time: ");
			FgL.df(B(), "dd-MMM-yyyy HH:mm:ss", base.a);
			
			if (T() == 2 || T() == 3)
			{
				base.a.S("\r\n\tExpire Days: ");
				base.a.T(L());
			}
			
			base.a.S("\r\n\tAlgorithm: ");
			base.a.S(FgL.QN((int) u()));
			
			switch (u())
			{
				case 1: 
				case 2: 
				case 3: 
					base.a.S("\r\n\tn: ");
					FgL.dd(J(), N(), base.a);
					base.a.S("\r\n\te: ");
					FgL.dd(C(), O(), base.a);
					break;
				
				case 17: 
					base.a.S("\r\n\tp: ");
					FgL.dd(K(), g(), base.a);
					base.a.S("\r\n\tq: ");
					FgL.dd(H(), r(), base.a);
					base.a.S("\r\n\tg: ");
					FgL.dd(BT(), BB(), base.a);
					base.a.S("\r\n\ty: ");
					FgL.dd(Bx(), BL(), base.a);
					break;
				
				case 16: 
					base.a.S("\r\n\tp: ");
					FgL.dd(K(), g(), base.a);
					base.a.S("\r\n\tg: ");
					FgL.dd(BT(), BB(), base.a);
					base.a.S("\r\n\ty: ");
					FgL.dd(Bx(), BL(), base.a);
					break;
				
				default: 
					base.a.S("\r\n\tUnsupported public-key algorithm!!!");
					break;
			}
			
			return (base.a.i() as String);
		}

        /// <summary>
        /// Field holder with no behavior of its own.
        /// </summary>
        internal sealed class aku
        {
            internal string b;
            internal int a;
            internal string L;
            internal bool h;
            internal bool i;

            internal aku()
            {
            }
        }
	}
}
