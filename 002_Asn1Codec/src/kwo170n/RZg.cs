/*
 * Produces random byte strings and bounded integers from one of five generators chosen by
 * settings.V. Setting the algorithm or the seed only resets the state; the next P or B call builds
 * the generator, checks min against max, and fills an empty seed first. P stores settings.m bytes
 * in settings.H, K returns them encoded with the OutputEncoding value, and B stores a value
 * clamped to the min and max range in settings.l.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RZg : ComponentCore
	{
		public const int d = 0;
		public const int iqh = 1;
		public const int A = 2;
		public const int W = 3;
		public const int k = 4;
		private const int StateReset = 0;
		private const int StateInitialized = 1;
		private int state;
		private RnS defaultGenerator;
		private System.Security.Cryptography.RandomNumberGenerator platformGenerator;
		internal System.Random iqj;
		private RNGCryptoServiceProvider cryptoProvider;
		private FnC listener;
		private FEB.akm settings;

		public RZg(object listener, object owner) : base(owner)
		{
			this.settings = new FEB.akm();
			this.settings.T = new GrowableByteBuffer();
			this.settings.H = new FpS();
			this.settings.P = new FpS();
			this.listener = null;
			if (listener is FnC)
			{
				this.listener = (FnC)listener;
			}
			this.u();
			// OutputEncoding is set here rather than in u, so H() resets everything except the
			// encoding.
			this.settings.i = 0;
		}

		public void L(int algorithm)
		{
			bool unchanged = this.settings.V == algorithm;
			// Switching algorithm makes the next P or B build the new generator; setting the same
			// value again keeps the current one.
			if (!unchanged)
			{
				this.ResetState();
				this.settings.V = algorithm;
			}
		}

		public int O()
		{
			return this.settings.V;
		}

		public void f(int max)
		{
			// Min and max are not checked here; InitializeGenerator and ClampToRange reject min >=
			// max when a value is produced.
			this.settings.U = max;
		}

		public int i()
		{
			return this.settings.U;
		}

		public void K(int min)
		{
			this.settings.g = min;
		}

		public int L()
		{
			return this.settings.g;
		}

		public void B(int length)
		{
			this.settings.m = length;
		}

		public int D()
		{
			return this.settings.m;
		}

		public void u(byte[] seed)
		{
			this.ResetState();
			this.settings.T.SR(seed);
		}

		public byte[] X()
		{
			return this.settings.T.w() as byte[];
		}

		public int g()
		{
			return this.settings.l;
		}

		public byte[] K()
		{
			this.settings.P.X();
			Fnp.y(this.settings.H, this.settings.i, this.settings.P);
			return this.settings.P.u();
		}

		public void P()
		{
			if (this.settings.m < 0)
			{
				throw new CodedException(105, "RandBytesLength must not be negative.");
			}
			if (this.state == 0)
			{
				this.InitializeGenerator();
				this.state = 1;
			}
			// H is resized only when its length differs from RandBytesLength.
			if (this.settings.H.K() != this.settings.m)
			{
				this.settings.H.vs(this.settings.m);
			}
			byte[] bytes = this.settings.H.u();
			switch (this.settings.V)
			{
				case 1:
					EZd.P(this.platformGenerator, bytes, 0, bytes.Length);
					this.settings.H.L(bytes, bytes.Length);
					break;
				case 0:
					this.defaultGenerator.v(ref bytes);
					this.settings.H.vv(bytes);
					break;
				case 2:
					Evj.i<System.Random>(this.iqj, bytes, '϶', 'ϫ');
					this.settings.H.vv(bytes);
					break;
				case 3:
					niS.n<System.Security.Cryptography.RandomNumberGenerator>(this.cryptoProvider, bytes, 717, 'ʟ');
					this.settings.H.vv(bytes);
					break;
				case 4:
					niS.n<System.Security.Cryptography.RandomNumberGenerator>(this.settings.K, bytes, 156, 'Î');
					this.settings.H.vv(bytes);
					break;
				default:
					throw new CodedException(101, "Unsupported algorithm.");
			}
		}

		public void B()
		{
			if (this.state == 0)
			{
				this.InitializeGenerator();
				this.state = 1;
			}
			// For the byte-based generators, four bytes are turned into an int by Fnp.u; RnS and
			// System.Random produce the int directly.
			byte[] buffer = new byte[4];
			switch (this.settings.V)
			{
				case 1:
					EZd.P(this.platformGenerator, buffer, 0, buffer.Length);
					this.settings.l = Fnp.u(buffer, 0, buffer.Length);
					break;
				case 0:
					this.settings.l = this.defaultGenerator.J();
					break;
				case 2:
					this.settings.l = RQ.V<System.Random>(this.iqj, 62, '\u0006');
					break;
				case 3:
					niS.n<System.Security.Cryptography.RandomNumberGenerator>(this.cryptoProvider, buffer, 245, '§');
					this.settings.l = Fnp.u(buffer, 0, buffer.Length);
					break;
				case 4:
					niS.n<System.Security.Cryptography.RandomNumberGenerator>(this.settings.K, buffer, 556, 'ɾ');
					this.settings.l = Fnp.u(buffer, 0, buffer.Length);
					break;
				default:
					throw new CodedException(101, "Unsupported algorithm.");
			}
			this.settings.l = this.ClampToRange(this.settings.l, this.settings.g, this.settings.U);
		}

		public void H()
		{
			this.u();
		}

		protected internal override string dx(RTZ request)
		{
			if (request.y("RC4SArray"))
			{
				if (request.a())
				{
					GrowableByteBuffer sArray = new GrowableByteBuffer();
					this.GetRC4SArray(sArray);
					return TwoPartConcatProxy.B<string, string>("", sArray.i(), 'έ', 957);
				}
			}
			else if (request.y("OutputEncoding"))
			{
				if (request.a())
				{
					return ConcatProxy.K<object, object>("", (object)this.settings.i, '͇', '̸');
				}
				this.settings.i = request.yx();
			}
			else
			{
				return base.dx(request);
			}
			return "";
		}

		protected internal void u()
		{
			this.ResetState();
			this.settings.U = 100;
			this.settings.g = 0;
			this.settings.T.D();
			// Defaults are a range of 0 to 100 and 16 bytes per P call, with an empty seed that
			// EnsureSeed fills on first use.
			this.settings.m = 16;
			this.settings.l = 0;
			this.settings.H.X();
		}

		private void EnsureSeed()
		{
			if (this.settings.T.O() <= 0)
			{
				// An empty seed buffer is passed to Fnp.g with a length of 256 before any
				// generator is built.
				Fnp.g(this.settings.T, 256);
			}
		}

		private void InitializeGenerator()
		{
			if (this.settings.g >= this.settings.U)
			{
				throw new CodedException(105, "Min must be less than max.");
			}
			this.EnsureSeed();
			// Only algorithms 0, 2 and 4 are seeded from settings.T; 1 and 3 ignore it.
			if (this.settings.V == 0)
			{
				if (this.defaultGenerator == null)
				{
					this.defaultGenerator = new RnS();
				}
				this.defaultGenerator.g(this.settings.T.w());
			}
			else if (this.settings.V == 2)
			{
				// System.Random takes T.X() as its seed when that is non-zero, otherwise a value
				// TextByteUtil.u derives from the seed bytes.
				this.iqj = new System.Random(this.settings.T.X() != 0 ? this.settings.T.X() : TextByteUtil.u(this.settings.T.w(), 0, this.settings.T.O()));
			}
			else if (this.settings.V == 3)
			{
				this.cryptoProvider = new RNGCryptoServiceProvider();
			}
			else if (this.settings.V == 4)
			{
				this.settings.K = new RER();
				this.settings.K.L(this.settings.T.w());
			}
			else if (this.settings.V == 1)
			{
				this.platformGenerator = EZd.yt("RNG");
			}
		}

		private int ClampToRange(int value, int min, int max)
		{
			if (min >= max)
			{
				throw new CodedException(105, "Min must be less than max.");
			}
			int result;
			if (value < max && value >= min)
			{
				result = value;
			}
			else
			{
				// Out-of-range values are folded. With min 0 and max 100, -1234 becomes 1234 % 100
				// + 0 = 34; with min 10 and max 20, 250 becomes 250 % 10 + 10 = 10.
				result = (value < 0 ? -value : value) % (max - min) + min;
			}
			return result;
		}

		private void ResetState()
		{
			this.state = 0;
		}

		private void GetRC4SArray(GrowableByteBuffer target)
		{
			if (this.settings.V == 4)
			{
				System.Array sArray;
				RER generator = new RER();
				// Before initialization, a separate RER keyed from the current seed is read, so
				// the live generator is neither built nor touched.
				if (this.state == 0)
				{
					generator.L(this.settings.T.w());
					sArray = generator.v();
				}
				else
				{
					sArray = this.settings.K.v();
				}
				int[] values = sArray as int[];
				if (values != null)
				{
					byte[] bytes = new byte[256];
					for (int index = 0; index < 256; index++)
					{
						// Only the low 8 bits of each of the 256 entries are kept before Fnp.X
						// encodes them into target.
						bytes[index] = (byte)(values[index] & 255);
					}
					Fnp.X(bytes, 256, target);
				}
			}
		}
	}
}
