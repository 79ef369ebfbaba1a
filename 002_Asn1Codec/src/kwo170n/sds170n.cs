/*
 * Builds a symmetric block cipher with 64-bit blocks and keys of 40 to 128 bits, defaulting to CBC
 * mode without padding. The algorithm class hands its key, IV, mode and padding to separate
 * encryptor and decryptor transforms. Each transform expands the key through EZk.X into sixteen
 * words and sixteen bytes and keeps the round count it returns. The per-block work happens in dq
 * or dG through EZk.f or EZk.K.
 */
using System.IO.Compression;
using System.Security.Cryptography;

using kwo170n;

namespace kwo170n
{
	internal class Eui : Eug
	{
		protected const int C = 16;

		public Eui()
		{
			// Keys may be 5 to 16 bytes long, in whole bytes.
			this.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(40, 128, 8)
			};
			this.LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(64, 64, 0)
			};
			this.BlockSizeValue = 64;
			// Feedback size equals the block size, so GenerateIV produces an 8-byte IV.
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new EuZ(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new Euu(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
		}

		public override void GenerateKey()
		{
			// With the default 128-bit size this requests 16 random bytes.
			this.Gx(EZd.yR(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			this.Gl(EZd.yR(this.FeedbackSizeValue / 8));
		}
        public override void Gx(byte[] key)
        {
            base.Gx(key);
        }

        internal sealed class e
        {
            internal Fpv f;
            internal Fpv l;
            internal GrowableByteBuffer K;
            internal int E;
        }
    }
	internal sealed class Euu : Euv
	{
        private int rounds;
        private Rpn.v schedule;

        internal Euu(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
            schedule.F = new uint[16];
            schedule.g = new byte[16];
			this.rounds = 16;
			// The placeholder of 16 is replaced by the round count that EZk.X derives from the
			// key.
			this.rounds = EZk.X(key, schedule.F, schedule.g);
			this.fun = true;
			this.fuo = true;
		}

		protected override void dq()
		{
			EZk.f(this.fur, schedule.F, schedule.g, this.rounds);
		}
	}
	internal sealed class EuZ : EuH
	{
		private byte[] rotationKeys;
		private int rounds;

		internal EuZ(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
            q = new uint[16];
			this.rotationKeys = new byte[16];
			this.rounds = 16;
			this.rounds = EZk.X(key, this.q, this.rotationKeys);
			this.fun = true;
			this.fuo = true;
		}

		protected override void dG()
		{
			// CFB and OFB run the forward function in both directions, so decryption in those
			// modes uses EZk.f instead of the inverse EZk.K.
			bool b = this.fut != System.Security.Cryptography.CipherMode.CFB && this.fut != System.Security.Cryptography.CipherMode.OFB;
			if (b)
			{
				EZk.K(this.fur, this.q, this.rotationKeys, this.rounds);
			}
			else
			{
				EZk.f(this.fur, this.q, this.rotationKeys, this.rounds);
			}
		}
	}
}
