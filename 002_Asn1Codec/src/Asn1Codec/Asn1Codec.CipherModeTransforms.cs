/*
 * Block-cipher mode transforms built on CipherTransformBase. EncryptModeBase and DecryptModeBase
 * each supply one routine per chaining pattern plus a final-block step, and each concrete cipher
 * only supplies the single-block primitive I() or C(), which acts on the ats register. Chaining
 * state is kept in att between calls, and the per-mode routines work in atq-byte units with ats as
 * scratch. TransformFinalBlock pads on encrypt and strips padding on decrypt. It passes CTS input
 * to the three-argument u, and when atw is set it sends all input through X in one call. The two
 * GCM classes set atw and replace the final step with their own keystream and tag handling; the
 * encryptor's tag is read through GetBlock after encryption, and the decryptor's tag must be set
 * before decryption.
 */
using System;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal abstract partial class EncryptModeBase : CipherTransformBase
	{
		protected EncryptModeBase(byte[] key, int blockSize, int feedbackSize, CipherMode mode, PaddingMode padding) : base(key, blockSize, feedbackSize, mode, padding)
		{
		}

		/// <summary>
		/// A new nonce, associated data and tag length for the next message; only the AEAD
		/// transforms (GCM, CCM) keep them, the plain block modes have none.
		/// </summary>
		public virtual void ResetNonce(byte[] iv, byte[] associatedData, int tagLength)
		{
		}

		/// <summary>
		/// Blocks are independent: each atq-byte block passes through I() on its own, and nothing
		/// is carried in att between blocks or between calls.
		/// </summary>
		protected override void G(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int i = inputCount;
			while (i > 0)
			{
				Clock.c(inputBuffer, inputOffset, this.ats, 0, this.atq);
				inputOffset += this.atq;
				this.I();
				Clock.c(this.ats, 0, outputBuffer, outputOffset, this.atq);
				outputOffset += this.atq;
				i -= this.atq;
			}
		}

		/// <summary>
		/// Chained encryption: ats starts from att and each plaintext block is XORed into it before
		/// I(), so every ciphertext block depends on all earlier ones. The final ats goes back to
		/// att, so the next call continues the same chain.
		/// </summary>
		protected override void n(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			for (int i = inputCount; i > 0; i -= this.atq)
			{
				for (int j = 0; j < this.atq; j++)
				{
					this.ats[j] ^= inputBuffer[inputOffset++];
				}
				this.I();
				Clock.c(this.ats, 0, outputBuffer, outputOffset, this.atq);
				outputOffset += this.atq;
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Output feedback: I() runs on ats with no input mixed in, and the result is XORed with
		/// the input, so encrypting and decrypting are the same operation. The inner loop lowers i
		/// once per byte, which ends the outer loop when it reaches zero.
		/// </summary>
		protected override void A(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			int i = inputCount;
			while (i > 0)
			{
				this.I();
				int num = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(i, this.atq, 802, '\u031E');
				for (int j = 0; j < num; j++)
				{
					outputBuffer[outputOffset++] = (byte)(this.ats[j] ^ inputBuffer[inputOffset++]);
					i--;
				}
			}
			// Keeping the register in att lets a later call continue the keystream instead of
			// restarting it.
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Byte-wide output feedback: there is one I() call per input byte, and only ats[0] of the
		/// result is used. Slot atq-1 then gets that keystream byte, and the Clock.c call takes
		/// paramArray, saved before I(), from offset 1 into the first atq-1 slots. With atq 16,
		/// each step keeps 15 old register bytes and appends one.
		/// </summary>
		protected override void j(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			byte[] paramArray = new byte[this.atq];
			for (int i = inputCount; i > 0; i--)
			{
				Clock.c(this.ats, 0, paramArray, 0, this.atq);
				this.I();
				outputBuffer[outputOffset++] = (byte)(this.ats[0] ^ inputBuffer[inputOffset++]);
				this.ats[this.atq - 1] = this.ats[0];
				Clock.c(paramArray, 1, this.ats, 0, this.atq - 1);
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Uses the same shifting register as the byte-wide output feedback, but the byte appended
		/// is the ciphertext byte b rather than the keystream byte, so each later byte depends on
		/// earlier ciphertext.
		/// </summary>
		protected override void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			byte[] paramArray = new byte[this.atq];
			for (int i = inputCount; i > 0; i--)
			{
				Clock.c(this.ats, 0, paramArray, 0, this.atq);
				this.I();
				byte b = (byte)(this.ats[0] ^ inputBuffer[inputOffset++]);
				this.ats[this.atq - 1] = b;
				outputBuffer[outputOffset++] = b;
				Clock.c(paramArray, 1, this.ats, 0, this.atq - 1);
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Full-block cipher feedback: each ciphertext byte is written back into ats[j], so after a
		/// full block I() next runs on the ciphertext. After a partial last block, only the first
		/// num slots hold ciphertext and the rest keep keystream bytes, and att keeps that mixed
		/// state.
		/// </summary>
		protected override void u(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			int i = inputCount;
			while (i > 0)
			{
				this.I();
				int num = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(i, this.atq, 998, '\u03DA');
				for (int j = 0; j < num; j++)
				{
					byte b = (byte)(this.ats[j] ^ inputBuffer[inputOffset++]);
					this.ats[j] = b;
					outputBuffer[outputOffset++] = b;
					i--;
				}
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Treats the whole input as one unit. ats is reallocated to inputCount bytes whenever its
		/// length differs, so afterwards it need not be atq long; the GCM I() and C() work on
		/// arrays of any length.
		/// </summary>
		protected override void X(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (this.ats == null || this.ats.Length != inputCount)
			{
				this.ats = new byte[inputCount];
			}
			Clock.c(inputBuffer, inputOffset, this.ats, 0, inputCount);
			this.I();
			Clock.c(this.ats, 0, outputBuffer, outputOffset, inputCount);
		}

		/// <summary>
		/// Ciphertext stealing on encrypt. num is the count S returns for array, after which atx is
		/// read as a tail of aty bytes that must exceed one block. The first tail block is
		/// chain-encrypted into array2; atx is then zeroed from aty onward, and its second block is
		/// chain-encrypted into array3. The output is the earlier blocks, then all of array3, then
		/// only aty - atq bytes of array2. With atq 16 and aty 20, atx[20..31] becomes zero and the
		/// result is num + 16 + 4 bytes.
		/// </summary>
		protected override byte[] u(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount + this.aty];
			int num = this.S(inputBuffer, inputOffset, inputCount, array, 0);
			if (this.aty <= this.atq)
			{
				throw new Exception("CTS require the plaintext to be longer than one block.");
			}
			byte[] array2 = new byte[this.atq];
			this.n(this.atx, 0, this.atq, array2, 0);
			// Zeroing gives the short second block a fixed zero fill, so whatever atx held past
			// aty never reaches the cipher.
			for (int i = this.aty; i < this.atx.Length; i++)
			{
				this.atx[i] = 0;
			}
			byte[] array3 = new byte[this.atq];
			this.n(this.atx, this.atq, this.atq, array3, 0);
			byte[] array4 = new byte[num + this.aty];
			Clock.c(array, 0, array4, 0, num);
			Clock.c(array3, 0, array4, num, array3.Length);
			Clock.c(array2, 0, array4, num + array3.Length, this.aty - this.atq);
			return array4;
		}

		/// <summary>
		/// Picks one of three paths from the flags: atw goes to X, CTS uses stealing, and the rest
		/// pad if needed before o. Only the CTS and padded paths call ResetChain here; the atw path
		/// leaves the chain as it is.
		/// </summary>
		public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// Rejects a range that runs past the end of inputBuffer before any state is touched.
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			byte[] result;
			if (this.atw)
			{
				byte[] array = new byte[inputCount];
				this.X(inputBuffer, inputOffset, inputCount, array, 0);
				result = array;
			}
			else if (this.atu == CipherMode.CTS)
			{
				result = this.u(inputBuffer, inputOffset, inputCount);
				this.ResetChain();
			}
			else
			{
				// num2 = atq - num, so input that is already aligned still gets a full block of
				// padding, except with Zeros, which adds nothing then. With 16-byte blocks, 20 bytes
				// gives num 4 and num2 12, and 32 bytes gives num2 16. None is rejected when the
				// length is unaligned.
				int num = inputCount % this.atq;
				// CFB and OFB skip padding entirely because their routines accept any byte count,
				// so a 20-byte message stays 20 bytes.
				if (this.atu != CipherMode.CFB && this.atu != CipherMode.OFB)
				{
					if (num > 0 && this.atv == PaddingMode.None)
					{
						throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
					}
					if (this.atv != PaddingMode.None)
					{
						int num2 = (this.atv == PaddingMode.Zeros && num == 0) ? 0 : this.atq - num;
						byte[] array = new byte[inputCount + num2];
						Clock.c(inputBuffer, inputOffset, array, 0, inputCount);
						byte b = 0;
						switch (this.atv)
						{
						case PaddingMode.PKCS7:
						case PaddingMode.ANSIX923:
						case PaddingMode.ISO10126:
							b = (byte)num2;
							break;
						case PaddingMode.Zeros:
							b = 0;
							break;
						}
						// Random bytes are drawn on every padded call, but only ISO10126 reads
						// them, indexed by i % atq.
						byte[] array2 = CryptoHelper3.GenerateRandomBytes(this.atq);
						for (int i = inputCount; i < inputCount + num2; i++)
						{
							byte b2 = b;
							// Every pad byte except the last is replaced with zero for ANSIX923
							// and with a random byte for ISO10126; the last byte always carries b.
							// With 20 input bytes and atq 16, ANSIX923 writes eleven zeros then
							// 0x0C, while PKCS7 writes twelve bytes of 0x0C.
							if (i < inputCount + num2 - 1)
							{
								if (this.atv == PaddingMode.ANSIX923)
								{
									b2 = 0;
								}
								if (this.atv == PaddingMode.ISO10126)
								{
									b2 = array2[i % this.atq];
								}
							}
							array[i] = b2;
						}
						// Rebinding the three arguments lets the single o call below cover both
						// padded and unpadded input, and the caller's buffer is never written.
						inputBuffer = array;
						inputOffset = 0;
						inputCount += num2;
					}
				}
				// The output is as long as the possibly padded input, so for block modes it is a
				// whole number of blocks.
				byte[] array3 = new byte[inputCount];
				this.o(inputBuffer, inputOffset, inputCount, array3, 0);
				result = array3;
				this.ResetChain();
			}
			return result;
		}
	}

	internal sealed partial class AesEncryptor : EncryptModeBase
	{
		/// <summary>
		/// The base receives iv in its key parameter, with 16-byte blocks and feedback. V is set to
		/// 10 and then replaced by ExpandKey's return value; only s is kept, and the fresh third
		/// array is thrown away.
		/// </summary>
		internal AesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			this.s = new uint[64];
			this.V = 10;
			this.V = AesCore.ExpandKey(key, this.s, new uint[64]);
			this.ato = true;
			this.atp = true;
		}

		/// <summary>
		/// Every EncryptModeBase routine calls this primitive, which encrypts ats in place with s
		/// and V, so ats must hold exactly one 16-byte block whenever a block routine calls it.
		/// </summary>
		protected override void I()
		{
			AesCore.EncryptBlock(this.ats, this.s, this.V);
		}
	}

	internal abstract partial class DecryptModeBase : CipherTransformBase
	{
		protected DecryptModeBase(byte[] key, int blockSize, int feedbackSize, CipherMode mode, PaddingMode padding) : base(key, blockSize, feedbackSize, mode, padding)
		{
		}

		/// <summary>
		/// Independent block decryption through C(), the inverse of the encrypt side's
		/// block-by-block routine.
		/// </summary>
		protected override void G(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int i = inputCount;
			while (i > 0)
			{
				Clock.c(inputBuffer, inputOffset, this.ats, 0, this.atq);
				inputOffset += this.atq;
				this.C();
				Clock.c(this.ats, 0, outputBuffer, outputOffset, this.atq);
				outputOffset += this.atq;
				i -= this.atq;
			}
		}

		/// <summary>
		/// Chained decryption: each block is decrypted and then XORed with att, which holds the
		/// previous ciphertext block or the starting value. In the inner loop att[j] is read before
		/// it is overwritten with the current ciphertext byte; swapping the two statements would
		/// XOR with the wrong block. inputOffset advances only inside that loop, so each ciphertext
		/// block is read twice.
		/// </summary>
		protected override void n(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			for (int i = inputCount; i > 0; i -= this.atq)
			{
				Clock.c(inputBuffer, inputOffset, this.ats, 0, this.atq);
				this.C();
				for (int j = 0; j < this.atq; j++)
				{
					this.ats[j] ^= this.att[j];
					this.att[j] = inputBuffer[inputOffset++];
				}
				Clock.c(this.ats, 0, outputBuffer, outputOffset, this.atq);
				outputOffset += this.atq;
			}
		}

		/// <summary>
		/// Matches the encrypt side, since the keystream comes from C(), which AesDecryptor routes
		/// to block encryption for OFB.
		/// </summary>
		protected override void A(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			int i = inputCount;
			while (i > 0)
			{
				this.C();
				int num = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(i, this.atq, 294, '\u011A');
				for (int j = 0; j < num; j++)
				{
					outputBuffer[outputOffset++] = (byte)(this.ats[j] ^ inputBuffer[inputOffset++]);
					i--;
				}
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// Byte-wide output feedback is its own inverse, so this matches the encrypt side line for
		/// line, with C() in place of I().
		/// </summary>
		protected override void j(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			byte[] rparamArray = new byte[this.atq];
			for (int i = inputCount; i > 0; i--)
			{
				Clock.c(this.ats, 0, rparamArray, 0, this.atq);
				this.C();
				outputBuffer[outputOffset++] = (byte)(this.ats[0] ^ inputBuffer[inputOffset++]);
				this.ats[this.atq - 1] = this.ats[0];
				Clock.c(rparamArray, 1, this.ats, 0, this.atq - 1);
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// On decrypt, the register takes the incoming ciphertext byte, read before inputOffset
		/// advances, not the output byte, so both sides shift in the same bytes.
		/// </summary>
		protected override void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			byte[] buffer = new byte[this.atq];
			for (int i = inputCount; i > 0; i--)
			{
				Clock.c(this.ats, 0, buffer, 0, this.atq);
				this.C();
				byte b = (byte)(this.ats[0] ^ inputBuffer[inputOffset]);
				this.ats[this.atq - 1] = inputBuffer[inputOffset++];
				outputBuffer[outputOffset++] = b;
				Clock.c(buffer, 1, this.ats, 0, this.atq - 1);
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		/// <summary>
		/// b must be computed before ats[j] is overwritten with the ciphertext byte; in the other
		/// order, the ciphertext would be XORed with itself.
		/// </summary>
		protected override void u(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			Clock.c(this.att, 0, this.ats, 0, this.atq);
			int i = inputCount;
			while (i > 0)
			{
				this.C();
				int num = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(i, this.atq, 201, '\u00F5');
				for (int j = 0; j < num; j++)
				{
					byte b = (byte)(this.ats[j] ^ inputBuffer[inputOffset]);
					this.ats[j] = inputBuffer[inputOffset++];
					outputBuffer[outputOffset++] = b;
					i--;
				}
			}
			Clock.c(this.ats, 0, this.att, 0, this.atq);
		}

		protected override void X(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (this.ats == null || this.ats.Length != inputCount)
			{
				this.ats = new byte[inputCount];
			}
			Clock.c(inputBuffer, inputOffset, this.ats, 0, inputCount);
			this.C();
			Clock.c(this.ats, 0, outputBuffer, outputOffset, inputCount);
		}

		/// <summary>
		/// Reverses the stealing done on encrypt. att is set to the short tail block filled with
		/// zeros, so array3 starts with the last aty - atq plaintext bytes and ends with the bytes
		/// cut from the earlier ciphertext block. array4 rebuilds that block, and decrypting it
		/// with the saved chain value in array2 gives the second-to-last plaintext block. With atq
		/// 16 and aty 20, array4 is 4 bytes from atx plus 12 from array3.
		/// </summary>
		protected override byte[] u(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] array = new byte[inputCount + this.aty];
			int num = this.S(inputBuffer, inputOffset, inputCount, array, 0);
			if (this.aty <= this.atq)
			{
				throw new Exception("CTS require the cipher text to be longer than one block.");
			}
			byte[] array2 = new byte[this.atq];
			Clock.c(this.att, 0, array2, 0, this.atq);
			Clock.c(this.atx, this.atq, this.att, 0, this.aty - this.atq);
			for (int i = this.aty - this.atq; i < this.atq; i++)
			{
				this.att[i] = 0;
			}
			byte[] array3 = new byte[this.atq];
			this.n(this.atx, 0, this.atq, array3, 0);
			// n leaves the last block it read in att, so the saved chain value must be restored
			// before the second decryption.
			Clock.c(array2, 0, this.att, 0, this.atq);
			byte[] array4 = new byte[this.atq];
			Clock.c(this.atx, this.atq, array4, 0, this.aty - this.atq);
			Clock.c(array3, this.aty - this.atq, array4, this.aty - this.atq, 2 * this.atq - this.aty);
			byte[] array5 = new byte[this.atq];
			this.n(array4, 0, this.atq, array5, 0);
			byte[] array6 = new byte[num + this.aty];
			Clock.c(array, 0, array6, 0, num);
			Clock.c(array5, 0, array6, num, array5.Length);
			Clock.c(array3, 0, array6, num + array5.Length, this.aty - this.atq);
			return array6;
		}

		public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			byte[] paramArray;
			if (this.atw)
			{
				byte[] array = new byte[inputCount];
				this.X(inputBuffer, inputOffset, inputCount, array, 0);
				paramArray = array;
			}
			else if (this.atu == CipherMode.CTS)
			{
				paramArray = this.u(inputBuffer, inputOffset, inputCount);
			}
			else
			{
				// Block modes require whole blocks. Padding is then read from the end of the
				// decrypted result and stripped.
				if (this.atu != CipherMode.CFB && this.atu != CipherMode.OFB && inputCount % this.atq != 0)
				{
					throw new Exception("Length must be a multiple of InputBlockSize.");
				}
				byte[] array2 = new byte[inputCount];
				this.o(inputBuffer, inputOffset, inputCount, array2, 0);
				if (this.atu != CipherMode.CFB && this.atu != CipherMode.OFB)
				{
					int num = 0;
					switch (this.atv)
					{
					case PaddingMode.PKCS7:
					case PaddingMode.ANSIX923:
					case PaddingMode.ISO10126:
						// These three modes take the count from the last byte alone, so a trailing
						// 0x04 removes four bytes.
						num = (int)array2[array2.Length - 1];
						break;
					case PaddingMode.Zeros:
						// Zeros removes every trailing zero byte. The length test stops the loop
						// on an all-zero buffer, which then becomes empty.
						while (array2.Length > num && array2[array2.Length - 1 - num] == 0)
						{
							num++;
						}
						break;
					}
					// A count larger than the buffer, such as a last byte of 0x20 in a 16-byte
					// result, throws CryptographicException rather than taking an out-of-range
					// slice.
					if (num > array2.Length)
					{
						throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
					}
					// A count of zero, from PaddingMode.None or a last byte of 0, leaves the
					// buffer unchanged.
					if (num > 0)
					{
						byte[] array3 = new byte[array2.Length - num];
						Clock.c(array2, 0, array3, 0, array3.Length);
						array2 = array3;
					}
				}
				paramArray = array2;
			}
			// As on the encrypt side, the next message starts again from the IV.
			this.ResetChain();
			return paramArray;
		}


		internal static Type[] GetAssemblyTypes<T0>(T0 assembly, char key, int check) where T0 : Assembly
		{
			// Returns null unless key XOR check, minus the fixed constant, is zero; otherwise it
			// returns the assembly's types.
			if ((key ^ check) - 60 != 0)
			{
				return null;
			}
			return assembly.GetTypes();
		}

		internal static bool TryParseInt<T0>(T0 text, ref int value, short key, short check) where T0 : class
		{
			// Uses the same gate as GetAssemblyTypes and leaves value untouched when it fails.
			// text is cast to string, so a T0 other than string throws InvalidCastException.
			if ((check ^ key) - 44 != 0)
			{
				return false;
			}
			return int.TryParse((string)(object)text, out value);
		}
	}

	internal sealed partial class AesDecryptor : DecryptModeBase
	{
		internal AesDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			this.M = new uint[64];
			this.F = 10;
			// M takes ExpandKey's second array for CFB and OFB, the slot AesEncryptor hands to
			// EncryptBlock, and the third array otherwise.
			if (this.atu == CipherMode.CFB || this.atu == CipherMode.OFB)
			{
				this.F = AesCore.ExpandKey(key, this.M, new uint[64]);
			}
			else
			{
				this.F = AesCore.ExpandKey(key, new uint[64], this.M);
			}
			this.ato = true;
			this.atp = true;
		}

		/// <summary>
		/// Must agree with the constructor's choice, because M holds the schedule meant for
		/// EncryptBlock only in CFB and OFB.
		/// </summary>
		protected override void C()
		{
			if (this.atu == CipherMode.CFB || this.atu == CipherMode.OFB)
			{
				AesCore.EncryptBlock(this.ats, this.M, this.F);
				return;
			}
			AesCore.DecryptBlock(this.ats, this.M, this.F);
		}
	}

	internal partial class AesGcmCipher : AeadAlgorithm
	{
		internal sealed partial class AesGcmEncryptor : EncryptModeBase, IBlockTransform, ICryptoTransform, IDisposable
		{
			/// <summary>
			/// TransformFinalBlock is overridden, so the mode and padding given to the base do not
			/// shape the final block. H starts at 96 and is then replaced by tagBitLength; N.Index
			/// takes ExpandKey's return value.
			/// </summary>
			internal AesGcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagBitLength) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.S = new ParameterFallback.v();
				this.N = new HashState();
				this.S.y = null;
				this.aua = null;
				this.H = 96;
				this.ato = true;
				this.atp = true;
				this.atw = true;
				this.N.State = new uint[64];
				this.S.y = iv;
				this.aua = associatedData;
				this.H = tagBitLength;
				this.N.Index = AesCore.ExpandKey(key, this.N.State, new uint[64]);
			}

			/// <summary>
			/// Replaces the nonce, associated data and tag length without touching N; whether setup
			/// runs again depends on N.Offset in ApplyKeystream.
			/// </summary>
			public void SetNonce(byte[] newNonce, byte[] newAssociatedData, int newTagBitLength)
			{
				this.S.y = newNonce;
				this.aua = newAssociatedData;
				this.H = newTagBitLength;
			}

			/// <summary>
			/// ats is replaced by a new array of the same length rather than filled in place.
			/// </summary>
			protected override void I()
			{
				this.ats = this.ApplyKeystream(this.ats);
			}

			/// <summary>
			/// Setup runs whenever N.Offset is not 2. Its order is Initialize, then ProcessAad with
			/// the nonce in S.y, then ProcessData with the associated data in aua. The result is a
			/// new array of b's length, and the decrypt class passes false where this passes true.
			/// </summary>
			protected byte[] ApplyKeystream(byte[] b)
			{
				if (this.N.Offset != 2)
				{
					GaloisCounterMode.Initialize(this.N);
					GaloisCounterMode.ProcessAad(this.N, this.S.y);
					GaloisCounterMode.ProcessData(this.N, this.aua);
				}
				byte[] array = new byte[b.Length];
				GaloisCounterMode.Transform(this.N, b, array, true);
				return array;
			}

			protected byte[] EncryptWithTag(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				if (inputOffset + inputCount > inputBuffer.Length)
				{
					throw new Exception("Offset and length combination goes beyond bounds of array.");
				}
				byte[] input = new byte[inputCount];
				Clock.c(inputBuffer, inputOffset, input, 0, inputCount);
				byte[] array = this.ApplyKeystream(input);
				// The tag is H / 8 bytes, for example 12 for the default 96 bits or 16 for 128.
				// CompleteTag fills it only after the data has passed through ApplyKeystream, and
				// callers read it back through GetBlock.
				byte[] tag = new byte[this.H / 8];
				GaloisCounterMode.CompleteTag(this.N, tag);
				this.N.ByteBuffer = tag;
				return array;
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				return this.EncryptWithTag(inputBuffer, inputOffset, inputCount);
			}

			public byte[] GetBlock()
			{
				return this.N.ByteBuffer;
			}

			/// <summary>
			/// Does nothing, because the encryptor keeps only the tag it computes.
			/// </summary>
			public void SetBlock(byte[] newTag)
			{
			}
		}

		internal sealed partial class AesGcmDecryptor : DecryptModeBase, IBlockTransform, ICryptoTransform, IDisposable
		{
			/// <summary>
			/// nonce goes to u, associated data to j.primary and the expected tag to j.secondary;
			/// the tag may be null here but must be set before TransformFinalBlock.
			/// </summary>
			internal AesGcmDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag) : base(nonce, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.j = new PriorityFrame.PayloadBuffers();
				this.a = new HashState();
				this.u = null;
				this.j.primary = null;
				this.j.secondary = null;
				this.ato = true;
				this.atp = true;
				this.atw = true;
				this.a.State = new uint[64];
				this.u = nonce;
				this.j.primary = associatedData;
				this.j.secondary = tag;
				this.a.Index = AesCore.ExpandKey(key, this.a.State, new uint[64]);
			}

			public void SetParameters(byte[] newNonce, byte[] newAssociatedData, byte[] newTag)
			{
				this.u = newNonce;
				this.j.primary = newAssociatedData;
				this.j.secondary = newTag;
			}

			protected override void C()
			{
				this.ats = this.ApplyKeystreamDecrypt(this.ats);
			}

			protected byte[] ApplyKeystreamDecrypt(byte[] b)
			{
				if (this.a.Offset != 2)
				{
					GaloisCounterMode.Initialize(this.a);
					GaloisCounterMode.ProcessAad(this.a, this.u);
					GaloisCounterMode.ProcessData(this.a, this.j.primary);
				}
				byte[] array = new byte[b.Length];
				// Uses the same setup order as the encryptor, but here the new array is passed
				// before b, where the encryptor passes b first.
				GaloisCounterMode.Transform(this.a, array, b, false);
				return array;
			}

			protected byte[] DecryptAndVerify(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				if (inputOffset + inputCount > inputBuffer.Length)
				{
					throw new Exception("Offset and length combination goes beyond bounds of array.");
				}
				if (this.j.secondary == null || this.j.secondary.Length <= 0)
				{
					throw new MimeCodecException("Tag must be specified.");
				}
				// Only the legal tag sizes, 96 to 128 bits (12 to 16 bytes), are compared.
				if (this.j.secondary.Length < 96 / 8 || this.j.secondary.Length > 128 / 8)
				{
					throw new MimeCodecException("Tag length is not valid.");
				}
				byte[] array = new byte[inputCount];
				Clock.c(inputBuffer, inputOffset, array, 0, inputCount);
				byte[] result = this.ApplyKeystreamDecrypt(array);
				// The computed tag is made as long as the supplied one, so a 12-byte tag is
				// compared against 12 bytes from CompleteTag.
				byte[] array2 = new byte[this.j.secondary.Length];
				GaloisCounterMode.CompleteTag(this.a, array2);
				// Every byte is compared, so the time taken does not depend on where the tags first
				// differ. A mismatch throws with code 2001, and decrypted data is returned only
				// after the whole tag matches.
				int diff = 0;
				for (int i = 0; i < this.j.secondary.Length; i++)
				{
					diff |= array2[i] ^ this.j.secondary[i];
				}
				if (diff != 0)
				{
					throw new MimeCodecException(2001, "Failed to decrypt: invalid cipher/tag.");
				}
				return result;
			}

			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				return this.DecryptAndVerify(inputBuffer, inputOffset, inputCount);
			}

			public byte[] GetBlock()
			{
				return this.j.secondary;
			}

			/// <summary>
			/// Sets the expected tag that DecryptAndVerify checks.
			/// </summary>
			public void SetBlock(byte[] newTag)
			{
				this.j.secondary = newTag;
			}
		}
	}

	internal sealed partial class BlowfishEncryptor : EncryptModeBase
	{
		/// <summary>
		/// Uses 8-byte blocks and feedback. P has 18 entries and f, k.q, N and J have 256 each; all
		/// five go to BlowfishCipherAlgorithm.w with the key, and later to v for each block.
		/// </summary>
		internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			this.P = new uint[18];
			this.f = new uint[256];
			this.k.q = new uint[256];
			this.N = new uint[256];
			this.J = new uint[256];
			BlowfishCipherAlgorithm.w(key, this.P, this.f, this.k.q, this.N, this.J);
			this.ato = true;
			this.atp = true;
		}

		protected override void I()
		{
			// The five arrays are passed in the same order as to w, and ats must hold one 8-byte
			// block.
			BlowfishCipherAlgorithm.v(this.ats, this.P, this.f, this.k.q, this.N, this.J);
		}
	}
}
