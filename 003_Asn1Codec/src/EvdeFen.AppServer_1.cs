/*
 * Produces random output in five selectable modes, either as a buffer of RandBytesLength bytes or
 * as one integer clamped into a minimum/maximum range. Changing the mode or adding seed bytes
 * calls Invalidate, and the next FillRandomBuffer or NextValue then runs Initialize to rebuild
 * that mode's generator from the seed. ResetDefaults restores range 0 to 100, length 16 and an
 * empty seed. ApplySetting exposes the output encoding and a dump of the RC4 state table.
 */
using System;

namespace Asn1Codec
{
	internal sealed class RandomBytesGenerator : SessionBase
	{
		public const int ModeCustomRandom = 0;

		public const int ModeProvider = 1;

		public const int ModeSystemRandom = 2;

		public const int ModeCryptoProvider = 3;

		public const int ModeFortuna = 4;

		private const int NotInitialized = 0;

		private const int Initialized = 1;

		private int mode;

		private ExtensionChecks output;

		private int lastValue;

		private int initState;

		private SystemRandom systemRandom;

		internal Random random;

		private System.Security.Cryptography.RNGCryptoServiceProvider cryptoProvider;

		private int outputEncoding;

		private RevocationKeyPacket.RandomSettings settings;

		/// <summary>
		/// settings.W keeps the writer only when it is an ISymbolWriter; any other object, null
		/// included, leaves it null.
		/// </summary>
		public RandomBytesGenerator(object writer, object owner) : base(owner)
		{
			object seed = new ByteBuffer2();
			this.settings.P = (ByteBuffer2)seed;
			this.output = new ExtensionChecks();
			object encoded = new ExtensionChecks();
			this.settings.h = (encoded as ExtensionChecks);
			object noWriter = null;
			this.settings.W = (noWriter as ISymbolWriter);
			bool flag = writer is ISymbolWriter;
			if (flag)
			{
				object symbolWriter = (ISymbolWriter)writer;
				this.settings.W = (ISymbolWriter)symbolWriter;
			}
			this.ResetDefaults();
			this.outputEncoding = 0;
		}

		public void SetGeneratorMode(int value)
		{
			// Invalidates only on a real change, so setting the same mode again keeps the running
			// generator.
			if (this.mode != value)
			{
				this.Invalidate();
				this.mode = value;
			}
		}

		/// <summary>
		/// Returns the current mode, not any bytes.
		/// </summary>
		public int ReadOutputBytes()
		{
			int result = this.mode;
			return result;
		}

		public void SetMaximum(int value)
		{
			this.settings.i = value;
		}

		public int GetMaximum()
		{
			int result = this.settings.i;
			return result;
		}

		public void SetMinimum(int value)
		{
			this.settings.q = value;
		}

		public int GetSignerCertificate()
		{
			int result = this.settings.q;
			return result;
		}

		public void SetLength(int value)
		{
			this.settings.J = value;
		}

		/// <summary>
		/// Returns the requested byte length.
		/// </summary>
		public int IsFlagSet()
		{
			int result = this.settings.J;
			return result;
		}

		public void AddSeedBytes(byte[] seed)
		{
			// Invalidates so the next draw rebuilds the generator from the new seed bytes.
			this.Invalidate();
			this.settings.P.u(seed);
		}

		public byte[] GetSeedBytes()
		{
			return this.settings.P.j();
		}

		public int GetCompressionId()
		{
			int result = this.lastValue;
			return result;
		}

		public byte[] ComputeSeedBytes()
		{
			// Draws nothing new: it calls b() on h, then passes the current output and
			// outputEncoding to SignatureCryptoHelper.l with h as the target, and returns h's
			// bytes.
			this.settings.h.b();
			SignatureCryptoHelper.l(this.output, this.outputEncoding, this.settings.h);
			return (object)this.settings.h.t() as byte[];
		}

		public void FillRandomBuffer()
		{
			// A negative length throws first. initState becomes Initialized only after Initialize
			// returns, so a throw there leaves the next call to retry. The output is resized only
			// when its size differs from the requested length.
			if (this.settings.J < 0)
			{
				throw new OpmlException(105, "RandBytesLength must not be negative.");
			}
			if (this.initState == NotInitialized)
			{
				this.Initialize();
				this.initState = Initialized;
			}
			if (this.output.P() != this.settings.J)
			{
				this.output.Bq(this.settings.J);
			}
			byte[] bytes = this.output.t();
			switch (this.mode)
			{
			case ModeCustomRandom:
				this.systemRandom.Y(ref bytes);
				this.output.C(bytes);
				return;
			case ModeProvider:
				CryptoHelper.CopyRandomBytes(this.settings.r, bytes, 0, bytes.Length);
				this.output.V(bytes, bytes.Length);
				return;
			case ModeSystemRandom:
				CharAppender.R<System.Random>(this.random, bytes, 'Ə', 497);
				this.output.C(bytes);
				return;
			case ModeCryptoProvider:
				AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(this.cryptoProvider, bytes, '˛', 749);
				this.output.C(bytes);
				return;
			case ModeFortuna:
				AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(this.settings.N, bytes, '¹', 143);
				this.output.C(bytes);
				return;
			default:
				throw new OpmlException(101, "Unsupported algorithm.");
			}
		}

		/// <summary>
		/// Builds an int from 4 random bytes, or asks the custom or System.Random generator
		/// directly, and clamps it into [minimum, maximum). The result stays in lastValue, which
		/// GetCompressionId returns.
		/// </summary>
		public void NextValue()
		{
			if (this.initState == NotInitialized)
			{
				this.Initialize();
				this.initState = Initialized;
			}
			byte[] bytes = new byte[4];
			switch (this.mode)
			{
			case ModeCustomRandom:
				this.lastValue = this.systemRandom.W();
				break;
			case ModeProvider:
				CryptoHelper.CopyRandomBytes(this.settings.r, bytes, 0, bytes.Length);
				this.lastValue = SignatureCryptoHelper.H(bytes, 0, bytes.Length);
				break;
			case ModeSystemRandom:
				this.lastValue = Sha384Hash.O<System.Random>(this.random, 45, 90);
				break;
			case ModeCryptoProvider:
				AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(this.cryptoProvider, bytes, 'Ρ', 919);
				this.lastValue = SignatureCryptoHelper.H(bytes, 0, bytes.Length);
				break;
			case ModeFortuna:
				AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(this.settings.N, bytes, '\u0314', 802);
				this.lastValue = SignatureCryptoHelper.H(bytes, 0, bytes.Length);
				break;
			default:
				throw new OpmlException(101, "Unsupported algorithm.");
			}
			this.lastValue = this.Clamp(this.lastValue, this.settings.q, this.settings.i);
		}

		public void Reset()
		{
			this.ResetDefaults();
		}

		protected internal override string ApplySetting(IConfigReader setting)
		{
			// For RC4SArray, a true t() returns the state dump text and a false t() falls through
			// to the empty string. OutputEncoding is read back or set from C().
			if (setting.X("RC4SArray"))
			{
				if (setting.t())
				{
					object buffer = new ByteBuffer2();
					this.WriteRc4State(buffer as ByteBuffer2);
					return AtomFeed.ConcatValues<string, string>("", (buffer as ByteBuffer2).Q(), 605, 612) as string;
				}
			}
			else if (setting.X("OutputEncoding"))
			{
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>("", (object)this.outputEncoding, 28, 89) as string;
				}
				this.outputEncoding = setting.C();
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		protected internal void ResetDefaults()
		{
			this.Invalidate();
			this.settings.i = 100;
			this.settings.q = 0;
			this.settings.P.K();
			this.settings.J = 16;
			this.lastValue = 0;
			this.output.b();
		}

		private void EnsureSeed()
		{
			// Only an empty seed leads to SignatureCryptoHelper.Q with 256; a seed from
			// AddSeedBytes is used as it is.
			if (this.settings.P.S() <= 0)
			{
				SignatureCryptoHelper.Q(this.settings.P, 256);
			}
		}

		private void Initialize()
		{
			// Checks the range even for FillRandomBuffer, so minimum 5 with maximum 5 throws there
			// too. The custom mode reuses one SystemRandom and reseeds it. System.Random is seeded
			// with P.r(), or with the seed read as a big-endian int when that is 0. The crypto
			// provider ignores the seed.
			if (this.settings.q >= this.settings.i)
			{
				throw new OpmlException(105, "Min must be less than max.");
			}
			this.EnsureSeed();
			if (this.mode == ModeCustomRandom)
			{
				if (this.systemRandom == null)
				{
					this.systemRandom = new SystemRandom();
				}
				this.systemRandom.S(this.settings.P.j());
				return;
			}
			if (this.mode == ModeSystemRandom)
			{
				this.random = new Random((this.settings.P.r() == 0) ? PemEncodingHelper.ReadBigEndianInt(this.settings.P.j(), 0, this.settings.P.S()) : this.settings.P.r());
			}
			else if (this.mode == ModeCryptoProvider)
			{
				this.cryptoProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();
			}
			else if (this.mode == ModeFortuna)
			{
				System.Security.Cryptography.RandomNumberGenerator randomNumberGenerator = new Rc4RandomGenerator();
				this.settings.N = (Rc4RandomGenerator)randomNumberGenerator;
				this.settings.N.Seed(this.settings.P.j());
			}
			else if (this.mode == ModeProvider)
			{
				object provider = CryptoHelper.CreateRandomGeneratorSafe("RNG");
				this.settings.r = (provider as System.Security.Cryptography.RandomNumberGenerator);
			}
		}

		private int Clamp(int value, int minimum, int maximum)
		{
			// Values in [minimum, maximum) pass unchanged; others are folded by absolute value.
			// With range 0 to 100, -250 gives 250 % 100 + 0 = 50; with range 10 to 20, 1234 gives
			// 1234 % 10 + 10 = 14.
			if (minimum >= maximum)
			{
				throw new OpmlException(105, "Min must be less than max.");
			}
			int num;
			if (value < maximum && value >= minimum)
			{
				num = value;
			}
			else
			{
				num = (((value < 0) ? (-value) : value) % (maximum - minimum) + minimum);
			}
			return num;
		}

		private void Invalidate()
		{
			this.initState = NotInitialized;
		}

		private void WriteRc4State(ByteBuffer2 target)
		{
			// Writes only in ModeFortuna. Before initialization it seeds a throwaway generator
			// from the current seed to get the starting table; after that it reads the live
			// generator. Each of the 256 entries keeps its low 8 bits before
			// SignatureCryptoHelper.e writes them.
			if (this.mode != ModeFortuna)
			{
				return;
			}
			int[] state = null;
			Rc4RandomGenerator generator = new Rc4RandomGenerator();
			if (this.initState == NotInitialized)
			{
				generator.Seed(this.settings.P.j());
				state = generator.GetState() as int[];
			}
			else
			{
				state = this.settings.N.GetState() as int[];
			}
			if (state == null)
			{
				return;
			}
			byte[] stateBytes = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				stateBytes[i] = (byte)(state[i] & 255);
			}
			SignatureCryptoHelper.e(stateBytes, 256, target);
		}
	}
}
