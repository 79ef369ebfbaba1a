/*
 * Implements ElGamal with Asn1Codec.BigNumber values: prime, the generator keys.r, the private
 * value keys.C and publicValue. A key is either loaded through ImportParameters or generated on
 * the first ExportParameters call with no generator set. EncryptCore and DecryptCore throw while
 * keys.r is unset. Messages are framed in the style of PKCS #1 v1.5 encryption padding (zero, 2,
 * non-zero padding, zero delimiter, data). The framed block becomes one number, and the result is
 * returned as two byte arrays that decryption recombines before stripping the framing.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class ElGamalManaged : ElGamal {
		Asn1Codec.BigNumber prime;
		private EQT.a keys;
		public ElGamalManaged() : this(false) {}
		/// <summary>
		/// enforceKeySize is kept in keys.I and makes ImportParameters consult EZd.yW with
		/// LegalKeySizesValue. Legal sizes run from 512 to 4096 bits in steps of 64, with 1024 as
		/// the default.
		/// </summary>
		public ElGamalManaged(bool enforceKeySize) {
			this.keys = new EQT.a();
			prime = null;
			this.keys.r = default(Asn1Codec.BigNumber);
			publicValue = null;
			this.keys.C = default(Asn1Codec.BigNumber);
			this.keys.I = default(bool);
			bool c = enforceKeySize;
			this.keys.I = c;
			LegalKeySizesValue = new KeySizes[] { new KeySizes(512, 4096, 64) };
			KeySizeValue = 1024;
		}
		
		public override byte[] Decrypt(byte[][] data) {
			return(byte[])DecryptCore(data);
		}
		
		public override byte[][] Encrypt(byte[] data) {
			return(byte[][])EncryptCore(data);
		}
		
		/// <summary>
		/// With no generator set, a key is generated with fullSizeSubgroup true, which gives a
		/// subgroup of KeySizeValue - 1 bits. X is exported only on request.
		/// </summary>
		public override ElGamalParameters ExportParameters(bool includePrivateParameters) {
			ElGamalParameters parameters;
			if(this.keys.r == null)
				this.GenerateKey(true);
			parameters = new ElGamalParameters();
			parameters.P = EZd.yI(prime);
			parameters.G = EZd.yI(this.keys.r);
			parameters.Y = EZd.yI(publicValue);
			if(includePrivateParameters)
				parameters.X = EZd.yI(this.keys.C);
			return parameters;
		}
		
		/// <summary>
		/// Generates through the SubgroupBits table only when no key exists and fullSizeSubgroup is
		/// false. When it is true, the other overload generates a full-size key instead.
		/// </summary>
		public ElGamalParameters ExportParameters(bool includePrivateParameters, bool fullSizeSubgroup) {
			if(this.keys.r == null ? !fullSizeSubgroup : false)
				this.GenerateKey(false);
			return ExportParameters(includePrivateParameters);
		}
		
		public override void ImportParameters(ElGamalParameters parameters) {
			Asn1Codec.BigNumber modulus = null;
			// P must be present with a non-zero yP, and G and Y must be present, or the method
			// throws. X is optional, and a missing X leaves keys.C as it was.
			if(((parameters.P != null) && new Asn1Codec.BigNumber(1, parameters.P).yP() != 0) && parameters.G != null && parameters.Y != null) {
				modulus = new Asn1Codec.BigNumber(1, parameters.P);
				if(this.keys.I && !EZd.yW(LegalKeySizesValue, modulus.yk()))
					EZd.ym(LegalKeySizesValue);
				// KeySizeValue follows the imported modulus, even outside LegalKeySizesValue when
				// keys.I is false.
				KeySizeValue = modulus.yk();
				prime = modulus;
				this.keys.r = new Asn1Codec.BigNumber(1, parameters.G);
				if(parameters.Y != null)
					publicValue = new Asn1Codec.BigNumber(1, parameters.Y);
				if(parameters.X != null)
					this.keys.C = new Asn1Codec.BigNumber(1, parameters.X);
				return;
			}
			throw new CryptographicException("Specified ElGamal parameters are invalid.");
		}
		
		public override string KeyExchangeAlgorithm {
			get {
				string b = null;
				return b;
			}
		}
		
		public override string SignatureAlgorithm {
			get {
				string b = "http://www.w3.org/2000/09/xmldsig#elgamal";
				return b;
			}
		}
		~ElGamalManaged() {
			Dispose(false);
		}
		
		protected override void Dispose(bool disposing) {
			return;
		}
		
		private byte[] DecryptCore(byte[][] rgb) {
			int modulusLength;
			Asn1Codec.BigNumber first;
			Asn1Codec.BigNumber second;
			Asn1Codec.BigNumber value;
			byte[] padded;
			string message;
			int index;
			byte[] result;
			byte[] output;
			if(rgb == null)
				throw new ArgumentNullException("rgb");
			if(rgb.Length != 2)
				throw new CryptographicException("Invlid ElGamal data.");
			if(this.keys.r == null)
				throw new CryptographicException("ElGamal parameters not set.");
			if(this.keys.C == null)
				throw new CryptographicException("Cannot decrypt without a private key.");
			// (n + 7) / 8 turns a bit count into whole bytes, rounding up: 1024 gives 128 and 1025
			// gives 129.
			modulusLength = (prime.yk() + 7) / 8;
			// rgb[0] and rgb[1] must be in the order EncryptCore writes them.
			first = new Asn1Codec.BigNumber(1, rgb[0]);
			second = new Asn1Codec.BigNumber(1, rgb[1]);
			value = first.C(prime.L(Asn1Codec.BigNumber.gdi).L(this.keys.C), prime);
			value = value.P(second).u(prime);
			padded = value.ys();
			if(padded.Length > modulusLength) {
				message = "Invalid cipher text length.";
				throw new CryptographicException(message);
			}
			// The first byte may be at most 2. The scan for the zero delimiter starts at index 1.
			if(padded[0] > 2) {
				message = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
				throw new CryptographicException(message);
			}
			index = 1;
			while((index < padded.Length ? padded[index] != 0 : false))
				index++;
			// A delimiter found before index 9 is rejected, and so is a scan that runs off the
			// end.
			if(index < 9)
				throw new CryptographicException("Inadequate amount of padding in encrypted message.");
			if(index == padded.Length)
				throw new CryptographicException("No delimiter between padding and encrypted data found.");
			// The data is everything after the delimiter. For example, a 128-byte block with its
			// delimiter at 27 returns 100 bytes.
			result = new byte[padded.Length - index - 1];
			nFj.x<System.Array, System.Array>(padded, index + 1, result, 0, result.Length, 128, 208);
			output = result;
			return output;
		}
		
		public byte[][] EncryptCore(byte[] rgb) {
			int modulusLength;
			byte[] padded;
			int index;
			Asn1Codec.BigNumber message;
			Asn1Codec.BigNumber ephemeral;
			byte[][] pair;
			Asn1Codec.BigNumber shared;
			byte[][] output;
			if(rgb == null)
				throw new ArgumentNullException("rgb");
			if(this.keys.r == null)
				throw new CryptographicException("ElGamal parameters not set.");
			modulusLength = (prime.yk() + 7) / 8;
			// Eleven bytes are reserved for framing, so a 128-byte modulus carries at most 117
			// message bytes.
			if(rgb.Length > modulusLength - 11)
				throw new CryptographicException("Message too long.");
			padded = new byte[modulusLength];
			// padded[0] stays 0 from allocation, and padded[1] holds the block type 2.
			padded[1] = 2;
			EZd.y(padded, 2, modulusLength - rgb.Length - 3);
			// Any zero in indices 2 to modulusLength - rgb.Length - 2 becomes 1, so the only zero
			// after index 1 is the untouched delimiter. For 128 bytes and a 100-byte message,
			// bytes 2 to 26 are non-zero, byte 27 is zero, and the message fills bytes 28 to 127.
			for(index = 2; index < modulusLength - rgb.Length - 1; index++) {
				if(padded[index] == 0)
					padded[index] = 1;
			}
			nFj.x<System.Array, System.Array>(rgb, 0, padded, modulusLength - rgb.Length, rgb.Length, 703, 751);
			message = new Asn1Codec.BigNumber(1, padded);
			ephemeral = new Asn1Codec.BigNumber(1, EZd.yR(KeySizeValue - 1));
			if(ephemeral.vh(prime.L(Asn1Codec.BigNumber.gdi)) > 0)
				ephemeral = new Asn1Codec.BigNumber(1, EZd.yR(KeySizeValue - 1));
			pair = new byte[2][];
			// pair[0] comes from keys.r and the ephemeral value, and pair[1] from the message and
			// shared. DecryptCore reads them in this order.
			pair[0] = this.keys.r.C(ephemeral, prime).ys();
			shared = publicValue.C(ephemeral, prime);
			pair[1] = message.P(shared).u(prime).ys();
			output = pair;
			return output;
		}
		
		public void ClearKeys() {
			prime = null;
			this.keys.r = default(Asn1Codec.BigNumber);
			publicValue = null;
			this.keys.C = default(Asn1Codec.BigNumber);
		}
		
		/// <summary>
		/// The order of steps matters. Each step after the first uses the values set before it:
		/// </summary>
		private void GenerateKey(bool fullSizeSubgroup) {
			// SecureRandom draws every random value from RandomNumberGenerator.
			Random random = new SecureRandom();
			// The subgroup and the prime are drawn first.
			int subgroupBits = KeySizeValue - 1;
			if(!fullSizeSubgroup)
				subgroupBits = this.SubgroupBits(KeySizeValue);
			Asn1Codec.BigNumber subgroupOrder = new Asn1Codec.BigNumber(subgroupBits, 100, random);
			prime = new Asn1Codec.BigNumber(KeySizeValue, 100, random);
			Asn1Codec.BigNumber h;
			Asn1Codec.BigNumber j;
			// keys.r is then redrawn until neither h nor j gives 1 from yP.
			do {
				this.keys.r = new Asn1Codec.BigNumber(KeySizeValue / 2, random);
				h = this.keys.r.C(new Asn1Codec.BigNumber(2, random), prime);
				j = this.keys.r.C(subgroupOrder, prime);
			} while(h.yP() == 1 || j.yP() == 1);
			bool tooLarge;
			// keys.C is then redrawn until its vh comparison against the value from prime and gdi
			// is negative.
			do {
				this.keys.C = new Asn1Codec.BigNumber(KeySizeValue, random);
				tooLarge = this.keys.C.vh(prime.L(Asn1Codec.BigNumber.gdi)) >= 0;
			} while(tooLarge);
			// publicValue is derived last, from keys.r and keys.C.
			publicValue = this.keys.r.C(this.keys.C, prime);
		}
		
		/// <summary>
		/// Maps a key size to a subgroup bit count by upper bounds. For example, 1024 gives 165,
		/// 2048 gives 225, and both 2560 and 2816 give 249. Above 5120 the count is keySize / 8 +
		/// 200, so 6144 gives 968.
		/// </summary>
		private int SubgroupBits(int keySize) {
			int bits;
			if(!(keySize > 512))
				bits = 119;
			else if(!(keySize > 768))
				bits = 145;
			else if(!(keySize > 1024))
				bits = 165;
			else if(!(keySize > 1280))
				bits = 183;
			else if(!(keySize > 1536))
				bits = 198;
			else if(!(keySize > 1792))
				bits = 212;
			else if(!(keySize > 2048))
				bits = 225;
			else if(!(keySize > 2304))
				bits = 237;
			else if(!(keySize > 2560))
				bits = 249;
			else if(!(keySize > 2816))
				bits = 249;
			else if(!(keySize > 3072))
				bits = 259;
			else if(!(keySize > 3328))
				bits = 269;
			else if(!(keySize > 3584))
				bits = 279;
			else if(!(keySize > 3840))
				bits = 288;
			else if(!(keySize > 4096))
				bits = 296;
			else if(!(keySize > 4352))
				bits = 305;
			else if(!(keySize > 4608))
				bits = 313;
			else if(!(keySize > 4864))
				bits = 320;
			else if(!(keySize > 5120))
				bits = 328;
			else
				bits = keySize / 8 + 200;
			return bits;
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime order the fields, so this struct cannot be marshaled by
		/// layout.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct Slot {
			internal RYT Value;
		}

		/// <summary>
		/// Redirects Random's sampling to RandomNumberGenerator.
		/// </summary>
		private sealed class SecureRandom : Random {
			private readonly RandomNumberGenerator source = RandomNumberGenerator.Create();
			protected override double Sample() {
				byte[] bytes = new byte[4];
				source.GetBytes(bytes);
				// Shifting right by one leaves 31 bits, from 0 to 2^31 - 1. Dividing by 2^31 gives
				// a value in [0, 1) that never reaches 1.
				return (BitConverter.ToUInt32(bytes, 0) >> 1) / (int.MaxValue + 1.0);
			}
			public override int Next() {
				// Results run from 0 to int.MaxValue - 1.
				return (int)(Sample() * int.MaxValue);
			}
			public override int Next(int minValue, int maxValue) {
				// The long cast keeps maxValue - minValue from overflowing: int.MinValue to
				// int.MaxValue spans 2^32 - 1.
				return (int)(minValue + Sample() * ((long)maxValue - minValue));
			}
			public override void NextBytes(byte[] buffer) {
				// Fills the whole buffer directly from the generator and bypasses Sample.
				source.GetBytes(buffer);
			}
		}
	}
}
