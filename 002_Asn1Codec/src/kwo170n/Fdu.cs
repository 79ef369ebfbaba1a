/*
 * Derives and caches key material from a password and salt. Fvn, run with 1000 iterations, yields
 * 2 × keyLength + 2 bytes, split into key i, key p and a 2-byte verifier jho. E skips the work
 * when the password, salt and key length match the previous call. D chooses the salt: a fresh
 * random one of strength.w() bytes, unless reuse was set through f and the stored salt already has
 * that length.
 */
#pragma warning disable 1591

namespace kwo170n
{
	using System.Security.Cryptography;

    /// <summary>A standard AES Key</summary>
	internal sealed class Fdu
	{
		internal byte[] i = null;

		internal byte[] p = null;

		internal byte[] jho = null;

		internal int jhp = 0;

		internal byte[] u = new byte[0];

		internal byte[] t = new byte[0];

		internal bool jhq = false;

		public Fdu()
		{
		}

		public void f(bool reuseSalt)
		{
			this.jhq = reuseSalt;
		}

		public byte[] J()
		{
			return ((this.i is byte[]) ? ((byte[])this.i) : null);
		}

		public byte[] v()
		{
			return ((this.p is byte[]) ? ((byte[])this.p) : null);
		}

		public byte[] Q()
		{
			return this.jho;
		}

		public byte[] X()
		{
			return this.u;
		}

		public void E(byte[] password, byte[] salt, ZipAesStrength strength)
		{
			// Compares with the inputs of the last derivation, so a repeated call keeps the
			// existing keys.
			if (TextByteUtil.Bx(password, this.t) && TextByteUtil.Bx(salt, this.u) && this.jhp == strength.i())
			{
				return;
			}
			Fvn derivation = new Fvn(password, salt, 1000);
			int keyLength = strength.i();
			// Strength 3: keyLength 32 gives 66 bytes, with 0–31 for i, 32–63 for p and 64–65 for
			// jho.
			byte[] derived = derivation.v(2 + 2 * keyLength) as byte[];
			this.i = new byte[keyLength];
			this.p = new byte[keyLength];
			this.jho = new byte[2];
			RMO.y(derived, 0, this.i, 0, keyLength);
			RMO.y(derived, keyLength, this.p, 0, keyLength);
			RMO.y(derived, keyLength * 2, this.jho, 0, 2);
			this.t = password;
			this.u = salt;
			this.jhp = strength.i();
		}

		public void D(byte[] password, ZipAesStrength strength)
		{
			byte[] array = null;
			// When reuse is off or the sizes differ, a new random salt is drawn; otherwise the
			// stored salt is reused.
			if (!this.jhq || this.u.Length != strength.w())
			{
				array = EZd.yR(strength.w());
			}
			else
			{
				array = this.u;
			}
			this.E(password, array, strength);
		}

		internal sealed class w
		{
			internal nk o;

			internal bool W;

			internal w()
			{
			}
		}

		internal sealed class F
		{
			internal int C;

			internal int x;

			internal StreamWrapperBase Q;

			internal F()
			{
			}
		}
	}
}
