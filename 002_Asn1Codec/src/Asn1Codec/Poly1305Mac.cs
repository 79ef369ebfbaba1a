using System;

namespace Asn1Codec
{
	/// <summary>
	/// Poly1305 one-time authenticator over 16-byte blocks. SetKey must run before any data, and a
	/// key must be used for one message only.
	/// </summary>
	internal sealed partial class Poly1305Mac
	{
		//block size
		private const int QUAD_BYTE_SIZE = 128/8;

		private const int KEY_BITS = 128;

		private ErrorSlot.Poly1305State state;

		public Poly1305Mac()
		{
			state = new ErrorSlot.Poly1305State();
			state.O = new uint[4];
			state.k = new uint[4];
			state.w = new uint[5];
			state.A = 0;
			state.F = new byte[QUAD_BYTE_SIZE];
			state.H = new byte[0];
		}

		public int GetKeyBits()
		{
			return KEY_BITS;
		}

		/// <summary>
		/// Copies key, pad, accumulator and buffered bytes so the two instances can go on hashing
		/// on their own. The last tag H is not copied.
		/// </summary>
		public object Clone()
		{
			object res = new Poly1305Mac();
			
			//set all the fields
			Array.Copy(state.O, 0, ((Poly1305Mac) res).state.O, 0, state.O.Length);
			Array.Copy(state.k, 0, ((Poly1305Mac) res).state.k, 0, state.k.Length);
			Array.Copy(state.w, 0, ((Poly1305Mac) res).state.w, 0, state.w.Length);
			Array.Copy(state.F, 0, ((Poly1305Mac) res).state.F, 0, state.F.Length);
			((Poly1305Mac) res).state.A = this.state.A;

			return res;
		}

		/// <summary>
		/// Takes 32 bytes: the first 16 become the clamped multiplier k, the next 16 the pad O
		/// added at the end. A shorter array throws IndexOutOfRangeException.
		/// </summary>
		public void SetKey(byte[] salt)
		{
			ConvertKeyTo4Words(salt, 0, QUAD_BYTE_SIZE, state.k);
			ConvertKeyTo4Words(salt, 4*4, QUAD_BYTE_SIZE, state.O);
			OnSetKey();
		}

		public void ResetAccumulator()
		{
			state.A = 0;
			for (int i = 0; i < state.w.Length; i++)
			{
				state.w[i] = 0;
			}
		}

		public byte[] GetTag()
		{
			return state.H;
		}

		public int TransformBlock(byte[] buf, int offset, int length)
		{
			HashTransform(buf, offset, length);
			return length;
		}

		public void ComputeHash(byte[] buf, int offset, int length)
		{
			HashTransform(buf, offset, length);
			state.H = HashFinal();
		}

		/// <summary>
		/// Buffers a partial block in F with its fill count in A, so data may arrive in pieces of
		/// any size and still yields the same tag.
		/// </summary>
		private void HashTransform(byte[] buf, int offset, int length)
		{
			if (buf == null)
			{
				throw new ArgumentNullException("data");
			}
			
			int left_in_block;

			// If there's currently some work in the chunk, complete it

			if (state.A > 0) 
			{
				// left_in_block is the number of bytes we need to work until the chunk is
				// complete
				left_in_block = QUAD_BYTE_SIZE - state.A;
				// If the length of the data buffer passed in is less than left_in_block, add
				// it all to the chunk and return.

				if (length < left_in_block) 
				{
					Array.Copy(buf, offset, state.F, state.A, length);
					state.A += length;
					return;
				}
				else // We are able to complete the chunk
				{
					Array.Copy(buf, offset, state.F, state.A, left_in_block);
					Process_Data(state.F, QUAD_BYTE_SIZE, 0, 1);
					//increment the processing pointer and decrease the length counter
					offset += left_in_block;
					length -= left_in_block;
				} // if the length wasn't enough to complete the chunk
			} // if there's work in the chunk

			// Compute left_in_buffer which is the number of bytes left over after
			// complete chunks have been processed in the block.

			left_in_block = length % QUAD_BYTE_SIZE;
			length -= left_in_block;

			// Process all of the completed chunks

			if (length >= QUAD_BYTE_SIZE)
				Process_Data(buf, length, offset, 1);
			//increment process pointer
			offset += length;

			// If there data left over that doesn't complete a chunk, put it in the
			// chunk space
			if (left_in_block > 0)
				Array.Copy(buf, offset, state.F, 0, left_in_block);

			state.A = left_in_block;
		}

		/// <summary>
		/// A partial last block gets a 1 byte after the data and zero fill, and is processed with
		/// pad 0 so no 2^128 bit is added. Full blocks were already padded with 1.
		/// </summary>
		private byte[] HashFinal()
		{
			uint[] FinalState = new uint[5];
			ulong carry;

			// prepare a final chunk if there's no empty space remaining
			if (state.A > 0)
			{
				// Since there will always be space to add the first byte we add it here
				state.F[state.A++] = 1;
				for (int i = state.A; i < QUAD_BYTE_SIZE; i++)
					state.F[i] = 0;
			    //Process this last block
				Process_Data(state.F, QUAD_BYTE_SIZE, 0, 0);
			}

			// Fully reduce H mod 2^130-5: compute H' = H + 5 - 2^130 and keep it when it
			// does not underflow, otherwise keep H.
			FinalState[0] = (uint) (carry = (state.w[0] & 0xFFFFFFFFUL) + 5);
			FinalState[1] = (uint) (carry = (state.w[1] & 0xFFFFFFFFUL) + (carry >> 32));
			FinalState[2] = (uint) (carry = (state.w[2] & 0xFFFFFFFFUL) + (carry >> 32));
			FinalState[3] = (uint) (carry = (state.w[3] & 0xFFFFFFFFUL) + (carry >> 32));
			FinalState[4] = state.w[4] + (uint) (carry >> 32);

			// FinalState[4] >> 2 is 1 only when H + 5 reached 2^130, so Flag is all ones when H >=
			// 2^130-5 and zero otherwise. This selects without a branch.
			uint Flag = 0u - (FinalState[4] >> 2);
			FinalState[0] &= Flag;
			FinalState[1] &= Flag;
			FinalState[2] &= Flag;
			FinalState[3] &= Flag;

			// Same as Flag = ~Flag.
			Flag = 0xFFFFFFFF - Flag;
			state.w[0] = state.w[0] & Flag | FinalState[0];
			state.w[1] = state.w[1] & Flag | FinalState[1];
			state.w[2] = state.w[2] & Flag | FinalState[2];
			state.w[3] = state.w[3] & Flag | FinalState[3];

			// Add the pad
			state.w[0] = (uint) (carry = (state.w[0] & 0xFFFFFFFFUL) + state.O[0]);
			state.w[1] = (uint) (carry = (state.w[1] & 0xFFFFFFFFUL) + (carry >> 32) + state.O[1]);
			state.w[2] = (uint) (carry = (state.w[2] & 0xFFFFFFFFUL) + (carry >> 32) + state.O[2]);
			state.w[3] = (uint) (carry = (state.w[3] & 0xFFFFFFFFUL) + (carry >> 32) + state.O[3]);

			state.H = ToByteArray(state.w);

			//Clear the accumulator
			state.w[4] = state.w[3] = state.w[2] = state.w[1] = state.w[0] = 0;

			state.A = 0;

			return state.H;
		}

		private byte[] ToByteArray(uint[] wx)
		{
			uint j = 0;

			byte[] res = new byte[16];
			for (uint i = 0; i < 4; i++)
			{
				res[j++] = (byte) ((wx[i] >> 0) & 0xFF);
				res[j++] = (byte) ((wx[i] >> 8) & 0xFF);
				res[j++] = (byte) ((wx[i] >> 16) & 0xFF);
				res[j++] = (byte) ((wx[i] >> 24) & 0xFF);
			}
				
			return res;
		}

		/// <summary>
		/// Reads little-endian 32-bit words. length must be a multiple of 4 and hmac must hold
		/// length/4 words.
		/// </summary>
		private void ConvertKeyTo4Words(byte[] input, int offset, int length, uint[] hmac)
		{
			length += offset;
			int wp = 0;
			for (int i = offset; i < length;)
			{
				hmac[wp] = ((uint) (input[i++] & 0xFF) << 0 | (uint) (input[i++] & 0xFF) << 8 | (uint) (input[i++] & 0xFF) << 16 |
				            (uint) (input[i++] & 0xFF) << 24);
				wp++;
			}
		}

		/// <summary>
		/// Clears the top 4 bits of every word and the low 2 bits of words 1 to 3. Process_Data
		/// relies on this, both for r + r/4 = 5r/4 and to keep the 64-bit sums from overflowing.
		/// </summary>
		private void OnSetKey()
		{
			// Clamp the key
			state.k[0] &= 0x0FFFFFFF;
			state.k[1] &= 0x0FFFFFFC;
			state.k[2] &= 0x0FFFFFFC;
			state.k[3] &= 0x0FFFFFFC;
		}

		/// <summary>
		/// numOfBytes must be a multiple of 16, because a remainder is ignored. finalBlock_pad is 1
		/// for full message blocks (bit 128) and 0 for the padded last block.
		/// </summary>
		private void Process_Data(byte[] buffer, int numOfBytes, int offset, int finalBlock_pad)
		{
			// pre-calculate the rest of the key
			uint section_shiftL2_4 = state.k[1] + (state.k[1] >> 2);
			uint section_shiftL2_8 = state.k[2] + (state.k[2] >> 2);
			uint section_shiftL2_12 = state.k[3] + (state.k[3] >> 2);

			// Loop on "numOfBytes" in block
			while (numOfBytes >= QUAD_BYTE_SIZE)
			{
				ulong Temp, Temp2, Temp3, Temp4;

				// w += next 16 bytes
				uint KeyDataToAdd = (uint) (buffer[offset++] & 0xFF) |
				                    ((uint) (buffer[offset++] & 0xFF) << 8 | (uint) (buffer[offset++] & 0xFF) << 16) |
				                    ((uint) (buffer[offset++] & 0xFF) << 24);
				state.w[0] = (uint) (Temp = (state.w[0] & 0xFFFFFFFFUL) + KeyDataToAdd);
				KeyDataToAdd = (uint) (buffer[offset++] & 0xFF) |
				               ((uint) (buffer[offset++] & 0xFF) << 8 | (uint) (buffer[offset++] & 0xFF) << 16) |
				               ((uint) (buffer[offset++] & 0xFF) << 24);
				state.w[1] = (uint) (Temp2 = (state.w[1] & 0xFFFFFFFFUL) + (Temp >> 32) + KeyDataToAdd);
				KeyDataToAdd = (uint) (buffer[offset++] & 0xFF) |
				               ((uint) (buffer[offset++] & 0xFF) << 8 | (uint) (buffer[offset++] & 0xFF) << 16) |
				               ((uint) (buffer[offset++] & 0xFF) << 24);
				state.w[2] = (uint) (Temp3 = (state.w[2] & 0xFFFFFFFFUL) + (Temp2 >> 32) + KeyDataToAdd);
				KeyDataToAdd = (uint) (buffer[offset++] & 0xFF) |
				               ((uint) (buffer[offset++] & 0xFF) << 8 | (uint) (buffer[offset++] & 0xFF) << 16) |
				               ((uint) (buffer[offset++] & 0xFF) << 24);
				state.w[3] = (uint) (Temp4 = (state.w[3] & 0xFFFFFFFFUL) + (Temp3 >> 32) + KeyDataToAdd);

				// Adds the carry from word 3 and the 2^128 pad bit.
				state.w[4] += (uint) (Temp4 >> 32) + (uint) finalBlock_pad;

				// Update the state
				// We handle the 130-bit integers as five 32-bit integers.  The multiplication involves products of
				// 32-bit integers with 64-bit integers.  Terms that overflow 2^130 are folded back multiplied
				// by 5, since 2^130 = 5 (mod 2^130-5).
				// Let w = a + b*2^32 + c*2^64 + d*2^96 + e*2^128, and
				// key = r0 + r1*2^32 + r2*2^64 + r3*2^96
				// then w*key = ((a*r0) + (b*5*r3 + c*5*r2 + d*5*r1)) + ((a*r1) + (b*r0 + c*5*r3 + d*5*r2))* 2^32 +
				// ((a*r2) + (b*r1 + c*r0 + d*5*r3)) * 2^64 + ((a*r3) + (b*r2 + c*r1 + d*r0)) * 2^96 + (e*r0)*2^128
				// (the r1..r3 multiples of 5 are r + r/4 because the low bits of r1..r3 are clamped).
				Temp = ((state.w[0] & 0xFFFFFFFFUL) * state.k[0])
				             + ((state.w[1] & 0xFFFFFFFFUL) * section_shiftL2_12)
				             + ((state.w[2] & 0xFFFFFFFFUL) * section_shiftL2_8)
				             + ((state.w[3] & 0xFFFFFFFFUL) * section_shiftL2_4);
				Temp2 = ((state.w[0] & 0xFFFFFFFFUL) * state.k[1])
				              + ((state.w[1] & 0xFFFFFFFFUL) * state.k[0])
				              + ((state.w[2] & 0xFFFFFFFFUL) * section_shiftL2_12)
				              + ((state.w[3] & 0xFFFFFFFFUL) * section_shiftL2_8)
				              + ((ulong) state.w[4] * section_shiftL2_4);
				Temp3 = ((state.w[0] & 0xFFFFFFFFUL) * state.k[2])
				              + ((state.w[1] & 0xFFFFFFFFUL) * state.k[1])
				              + ((state.w[2] & 0xFFFFFFFFUL) * state.k[0])
				              + ((state.w[3] & 0xFFFFFFFFUL) * section_shiftL2_12)
				              + ((ulong) state.w[4] * section_shiftL2_8);
				Temp4 = ((state.w[0] & 0xFFFFFFFFUL) * state.k[3])
				              + ((state.w[1] & 0xFFFFFFFFUL) * state.k[2])
				              + ((state.w[2] & 0xFFFFFFFFUL) * state.k[1])
				              + ((state.w[3] & 0xFFFFFFFFUL) * state.k[0])
				              + ((ulong) state.w[4] * section_shiftL2_12);

				// e*r0 stays within 32 bits because e is at most a few bits and r0 is clamped
				// below 2^28.
				state.w[4] *= state.k[0];

				state.w[0] = (uint) Temp;

				state.w[1] = (uint) (Temp2 += Temp >> 32);

				state.w[2] = (uint) (Temp3 += Temp2 >> 32);

				state.w[3] = (uint) (Temp4 += Temp3 >> 32);

				state.w[4] += (uint) (Temp4 >> 32);

				// Propagate carry bits
				uint Temp5 = (state.w[4] >> 2) + (uint) (state.w[4] & 0xFFFFFFFFFFFFFFFCUL);

				state.w[4] &= 0x3;
				state.w[0] += Temp5;
				// Gives 1 when the addition above wrapped past 2^32, which is the carry into the
				// next word, computed without a branch.
				Temp5 = (state.w[0] ^ (state.w[0] ^ Temp5 | state.w[0] - Temp5 ^ Temp5)) >> 31;
				state.w[1] += Temp5;
				Temp5 = (state.w[1] ^ (state.w[1] ^ Temp5 | state.w[1] - Temp5 ^ Temp5)) >> 31;
				state.w[2] += Temp5;
				Temp5 = (state.w[2] ^ (state.w[2] ^ Temp5 | state.w[2] - Temp5 ^ Temp5)) >> 31;
				state.w[3] += Temp5;
				Temp5 = (state.w[3] ^ (state.w[3] ^ Temp5 | state.w[3] - Temp5 ^ Temp5)) >> 31;

				// 130 bits	
				state.w[4] += Temp5;

				// At the end of the process, w[] is almost, but not fully reduced mod 2^130-5
				numOfBytes -= QUAD_BYTE_SIZE;
			}
		}
	} // class
} // namespace
