/*
 * Drives block modes for derived classes whose ProcessBlock transforms the shared _buff array,
 * with _feedback carrying the chaining register between calls. TransformFinalBlock picks the path:
 * stream mode sends all input through one ProcessBlock call, CTS uses ciphertext stealing, and the
 * other modes run TransformCore and then strip padding.
 */
namespace Asn1Codec
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Chaining modes for block ciphers whose single block step is supplied by the derived class.
	/// </summary>
	internal abstract class BlockCipherModeBase : CipherTransformBase
	{
		protected BlockCipherModeBase(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding) : base(iv, inputBlockSize, outputBlockSize, mode, padding)
		{
		}

		/// <summary>
		/// Blocks are transformed one at a time and _feedback is not used; count must be a whole
		/// number of blocks, since each pass copies a full _blockSize.
		/// </summary>
		protected override void EncryptCfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			while (count > 0)
			{
				Array.Copy(input, inputOffset, _buff, 0, _blockSize);
				inputOffset += _blockSize;
				ProcessBlock();
				Array.Copy(_buff, 0, output, outputOffset, _blockSize);
				outputOffset += _blockSize;
				count -= _blockSize;
			}
		}

		/// <summary>
		/// Each transformed block is XORed with _feedback, and the untransformed input block then
		/// becomes _feedback, so _feedback must hold the IV before the first block.
		/// </summary>
		protected override void DecryptCfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			while (count > 0)
			{
				Array.Copy(input, inputOffset, _buff, 0, _blockSize);
				ProcessBlock();

				for (int i = 0; i < _blockSize; i++)
				{
					_buff[i] ^= _feedback[i];
					_feedback[i] = input[inputOffset++];
				}

				Array.Copy(_buff, 0, output, outputOffset, _blockSize);
				outputOffset += _blockSize;
				count -= _blockSize;
			}
		}

		/// <summary>
		/// _buff starts from the saved register and is transformed again for each block to mask the
		/// input; a short last chunk uses only its first bytes, e.g. count 20 with block 8 uses 8,
		/// 8 and 4 bytes.
		/// </summary>
		protected override void TransformOfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			Array.Copy(_feedback, 0, _buff, 0, _blockSize);

			while (count > 0)
			{
				ProcessBlock();
				int chunk = Math.Min(count, _blockSize);

				for (int i = 0; i < chunk; i++)
				{
					output[outputOffset++] = (byte)(_buff[i] ^ input[inputOffset++]);
					count--;
				}
			}

			Array.Copy(_buff, 0, _feedback, 0, _blockSize);
		}

		/// <summary>
		/// Per byte, the first byte of the transformed register masks one input byte; then the
		/// register shifts left one byte and its last byte takes that transformed first byte.
		/// </summary>
		protected override void EncryptCfb8Blocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			Array.Copy(_feedback, 0, _buff, 0, _blockSize);
			byte[] register = new byte[_blockSize];

			while (count > 0)
			{
				Array.Copy(_buff, 0, register, 0, _blockSize);
				ProcessBlock();
				output[outputOffset++] = (byte)(_buff[0] ^ input[inputOffset++]);
				count--;
				_buff[_blockSize - 1] = _buff[0];
				Array.Copy(register, 1, _buff, 0, _blockSize - 1);
			}

			Array.Copy(_buff, 0, _feedback, 0, _blockSize);
		}

		/// <summary>
		/// Same byte-by-byte shift as the encrypting loop, but the byte shifted into the last
		/// position is the input byte.
		/// </summary>
		protected override void DecryptCfb8Blocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			Array.Copy(_feedback, 0, _buff, 0, _blockSize);
			byte[] register = new byte[_blockSize];

			while (count > 0)
			{
				Array.Copy(_buff, 0, register, 0, _blockSize);
				ProcessBlock();
				byte value = (byte)(_buff[0] ^ input[inputOffset]);
				_buff[_blockSize - 1] = input[inputOffset++];
				output[outputOffset++] = value;
				count--;
				Array.Copy(register, 1, _buff, 0, _blockSize - 1);
			}

			Array.Copy(_buff, 0, _feedback, 0, _blockSize);
		}

		/// <summary>
		/// Each input byte replaces the register byte it was XORed with, so the next ProcessBlock
		/// runs over the previous input block; any count is accepted.
		/// </summary>
		protected override void DecryptCfbRemainder(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			Array.Copy(_feedback, 0, _buff, 0, _blockSize);

			while (count > 0)
			{
				ProcessBlock();
				int chunk = Math.Min(count, _blockSize);

				for (int i = 0; i < chunk; i++)
				{
					byte value = (byte)(_buff[i] ^ input[inputOffset]);
					_buff[i] = input[inputOffset++];
					output[outputOffset++] = value;
					count--;
				}
			}

			Array.Copy(_buff, 0, _feedback, 0, _blockSize);
		}

		/// <summary>
		/// _buff is resized to count so ProcessBlock sees the whole input at once; stream-mode
		/// transforms rely on this to take any length in one call.
		/// </summary>
		protected override void TransformEcbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (_buff == null || _buff.Length != count)
			{
				_buff = new byte[count];
			}

			Array.Copy(input, inputOffset, _buff, 0, count);
			ProcessBlock();
			Array.Copy(_buff, 0, output, outputOffset, count);
		}

		/// <summary>
		/// The final _pendingCount bytes left in _pending must exceed one block. Example with block
		/// 8 and 13 pending: _feedback becomes the 5 tail bytes plus 3 zeros, the first pending
		/// block gives lastBlock, the tail plus lastBlock's last 3 bytes give secondLastBlock, and
		/// the result ends with those 8 bytes then lastBlock's first 5.
		/// </summary>
		protected override byte[] EncryptCiphertextStealing(byte[] input, int inputOffset, int count)
		{
			byte[] head = new byte[count + _pendingCount];
			int written = TransformBuffered(input, inputOffset, count, head, 0);

			if (_pendingCount <= _blockSize)
			{
				throw new Exception("CTS require the cipher text to be longer than one block.");
			}

			// DecryptCfbBlocks overwrites _feedback, so the chaining value is saved here and
			// restored before the second call.
			byte[] savedFeedback = new byte[_blockSize];
			Array.Copy(_feedback, 0, savedFeedback, 0, _blockSize);
			Array.Copy(_pending, _blockSize, _feedback, 0, _pendingCount - _blockSize);

			for (int i = _pendingCount - _blockSize; i < _blockSize; i++)
			{
				_feedback[i] = 0;
			}

			byte[] lastBlock = new byte[_blockSize];
			DecryptCfbBlocks(_pending, 0, _blockSize, lastBlock, 0);
			Array.Copy(savedFeedback, 0, _feedback, 0, _blockSize);

			byte[] joined = new byte[_blockSize];
			Array.Copy(_pending, _blockSize, joined, 0, _pendingCount - _blockSize);
			Array.Copy(lastBlock, _pendingCount - _blockSize, joined, _pendingCount - _blockSize, 2 * _blockSize - _pendingCount);

			byte[] secondLastBlock = new byte[_blockSize];
			DecryptCfbBlocks(joined, 0, _blockSize, secondLastBlock, 0);

			byte[] result = new byte[written + _pendingCount];
			Array.Copy(head, 0, result, 0, written);
			Array.Copy(secondLastBlock, 0, result, written, secondLastBlock.Length);
			Array.Copy(lastBlock, 0, result, written + secondLastBlock.Length, _pendingCount - _blockSize);

			return result;
		}

		/// <summary>
		/// No-op here; AuthenticatedDecryptor overrides it to replace its IV, additional data, tag
		/// and tag length.
		/// </summary>
		public virtual void ResetState(byte[] iv, byte[] aad, byte[] tag, int tagLength)
		{
		}

		public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			if (inputOffset + inputCount > inputBuffer.Length)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}

			if (_streamMode)
			{
				byte[] data = new byte[inputCount];
				TransformEcbBlocks(inputBuffer, inputOffset, inputCount, data, 0);
				return data;
			}

			if (_cipherMode == CipherMode.CTS)
			{
				return EncryptCiphertextStealing(inputBuffer, inputOffset, inputCount);
			}

			bool feedbackMode = _cipherMode == CipherMode.CFB || _cipherMode == CipherMode.OFB;

			// CFB and OFB accept any length; other modes need a whole number of blocks, so 0
			// passes and gives an empty array.
			if (!feedbackMode && inputCount % _blockSize != 0)
			{
				throw new Exception("Length must be a multiple of InputBlockSize.");
			}

			byte[] output = new byte[inputCount];
			TransformCore(inputBuffer, inputOffset, inputCount, output, 0);

			if (!feedbackMode)
			{
				int padding = 0;

				// PKCS7, ANSIX923 and ISO10126 read the pad length from the last byte, so 16 bytes
				// ending in 0x04 return 12; Zeros counts trailing zero bytes, so an all-zero
				// result becomes empty.
				switch (_paddingMode)
				{
					case PaddingMode.PKCS7:
					case PaddingMode.ANSIX923:
					case PaddingMode.ISO10126:
						padding = output[output.Length - 1];
						break;
					case PaddingMode.Zeros:
						while (output.Length > padding && output[output.Length - (1 + padding)] == 0)
						{
							padding++;
						}
						break;
				}

				if (padding > output.Length)
				{
					throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
				}

				if (padding > 0)
				{
					byte[] trimmed = new byte[output.Length - padding];
					Array.Copy(output, 0, trimmed, 0, trimmed.Length);
					output = trimmed;
				}
			}

			return output;
		}
	}
}
