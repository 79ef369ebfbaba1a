/*
 * Compresses data into dynamic-Huffman blocks and decrypts a password-protected input stream.
 * HuffmanTree turns symbol frequencies into length-limited canonical codes, RunLengthTree
 * run-length encodes those code lengths, and HuffmanBlockEncoder buffers literal and
 * length/distance tallies until FlushBlock builds all three trees and writes the header, code
 * tables and buffered symbols through an FvO bit writer. EncryptedInputStream parses a key header
 * and derives keys in its constructor, then decrypts the payload one 64 KiB chunk at a time as bM
 * or cY ask for bytes. WriteSymbol needs SetWriter and BuildCodes to have run first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace kwo170n {
	internal class HuffmanTree {
		/// <summary>
		/// Extra slots in GetLengthCounts' overflow table, so tree depths above MaxLength can still
		/// be counted before they are clamped.
		/// </summary>
		private const int OverflowRange = 100;
		public short[] Frequencies = null;
		public short[] Codes = null;
		public byte[] Lengths = null;
		public byte MaxLength = 15;
		private FvO writer = null;
		private static byte[] bitReverseNibbles;
		/// <summary>
		/// Builds the 4-bit reversal table from its first four entries: 1 (0001) maps to 8 (1000),
		/// and 4 (0100) becomes entry 0 plus 2, which is 2 (0010).
		/// </summary>
		static HuffmanTree() {
			bitReverseNibbles = null;
			bitReverseNibbles = new byte[16];
			bitReverseNibbles[0] = 0;
			bitReverseNibbles[1] = 8;
			bitReverseNibbles[2] = 4;
			bitReverseNibbles[3] = 12;
			for (int index = 0; index < 4; index++) {
				bitReverseNibbles[4 + index] = (byte)(bitReverseNibbles[index] + 2 & 15);
				bitReverseNibbles[8 + index] = (byte)(bitReverseNibbles[index] + 1 & 15);
				bitReverseNibbles[12 + index] = (byte)(bitReverseNibbles[index] + 3 & 15);
			}
		}
		/// <summary>
		/// Reverses the low 16 bits by reversing each nibble and swapping nibble positions; 0xC000
		/// gives 3. AssignCodes builds codes left-aligned in 16 bits, so reversing puts the first
		/// code bit lowest for LSB-first output.
		/// </summary>
		public static short BitReverse(int value) {
			short reversed = (short)(bitReverseNibbles[value & 15] << 12 | bitReverseNibbles[value >> 4 & 15] << 8 | bitReverseNibbles[value >> 8 & 15] << 4 | bitReverseNibbles[value >> 12] & 15);
			return reversed;
		}
		public HuffmanTree(int elements, int maxLength) {
			MaxLength = (byte)maxLength;
			Frequencies = new short[elements];
			Codes = new short[elements];
			Lengths = new byte[elements];
			for (int index = 0; index < elements; index++) {
				Frequencies[index] = 0;
				Codes[index] = 0;
				Lengths[index] = 0;
			}
		}
		/// <summary>
		/// Tree depths go through GetLengthCounts, which caps them at MaxLength, and then
		/// AssignCodes. Error 132, which FixOverflow reports as a trivial heap, is handled by
		/// SetSingleCode; any other CodedException propagates.
		/// </summary>
		public void BuildCodes() {
			try {
				FLQ root = BuildTree(Frequencies);
				root.v(Lengths, 0);
				short[] lengthCounts = GetLengthCounts(Lengths);
				AssignCodes(Lengths, lengthCounts);
			} catch (CodedException exception) {
				if (exception.T() == 132) {
					SetSingleCode();
				} else {
					throw;
				}
			}
		}
		public void SetWriter(FvO bitWriter) {
			writer = bitWriter;
		}
		public void WriteSymbol(int symbol) {
			writer.i(Codes[symbol], Lengths[symbol]);
		}
		/// <summary>
		/// Returns the index of the last nonzero length plus one, at least 1; if the last used
		/// symbol is 260, the result is 261.
		/// </summary>
		public int GetEncodedLength() {
			int index = Lengths.Length - 1;
			while (Lengths[index] == 0 && index > 0) {
				index--;
			}
			return index + 1;
		}
		/// <summary>
		/// Pops two items and pushes their FLQ combination until one item remains, which is the
		/// root.
		/// </summary>
		private FLQ BuildTree(short[] frequencies) {
			FLB heap = new FLB(frequencies, frequencies.Length);
			while (heap.x > 1) {
				FLQ first = (FLQ)heap.v();
				FLQ second = (FLQ)heap.v();
				heap.J(new FLQ(first, second));
			}
			return (FLQ)heap.v();
		}
		/// <summary>
		/// Moves codes from shorter lengths to the next longer one until the overflow from
		/// CountOverflow is paid off, then hands out the new lengths by popping symbols from a
		/// fresh heap over Frequencies, longest lengths first. Running out of symbols (132) becomes
		/// error 199.
		/// </summary>
		private void FixOverflow(byte[] lengths, short[] lengthCounts, int overflow) {
			int bits = MaxLength;
			while (true) {
				if (lengthCounts[--bits] != 0) {
					do {
						lengthCounts[bits]--;
						lengthCounts[bits + 1]++;
						overflow -= 1 << MaxLength - bits;
						bits++;
					} while (overflow > 0 && bits < MaxLength);
					if (overflow <= 0) {
						break;
					}
				}
			}
			// A negative remainder means too much was moved; half of it moves codes from MaxLength
			// back to MaxLength - 1.
			if (overflow < 0) {
				lengthCounts[MaxLength] += (short)(overflow / 2);
				lengthCounts[MaxLength - 1] -= (short)(overflow / 2);
			}
			try {
				FLB heap = new FLB(Frequencies, Frequencies.Length);
				for (int length = MaxLength; length >= 1; length--) {
					for (int count = 0; count < lengthCounts[length]; count++) {
						lengths[heap.v().F] = (byte)length;
					}
				}
			} catch (CodedException exception) {
				if (exception.T() == 132) {
					throw new CodedException(199, "Unexpected trivial heap.");
				}
				throw;
			}
		}
		/// <summary>
		/// Walks overflow depths from deepest to MaxLength + 1, halving a carry at each level
		/// because two codes one level down fill one slot above. For example, two symbols at
		/// MaxLength + 2 give total 2, then 3 after the carry of 1 at MaxLength + 1. An odd carry
		/// cannot pair up and throws 199.
		/// </summary>
		private int CountOverflow(byte[] overflowCounts) {
			int total = 0;
			int carry = 0;
			for (int index = MaxLength + OverflowRange - 1; index >= MaxLength + 1; index--) {
				if (carry % 2 != 0) {
					throw new CodedException(199, "Uneven overflow.");
				}
				carry /= 2;
				total += overflowCounts[index] + carry;
				carry += overflowCounts[index];
			}
			return total;
		}
		/// <summary>
		/// Counts symbols per length, with index 0 counting unused symbols. Lengths above MaxLength
		/// are clamped in place and tallied for FixOverflow.
		/// </summary>
		private short[] GetLengthCounts(byte[] lengths) {
			byte[] overflowCounts = new byte[MaxLength + OverflowRange];
			for (int index = 0; index < MaxLength + OverflowRange; index++) {
				overflowCounts[index] = 0;
			}
			bool overflowed = false;
			short[] lengthCounts = new short[MaxLength + 1];
			for (int index = 0; index <= MaxLength; index++) {
				lengthCounts[index] = 0;
			}
			for (int index = 0; index < lengths.Length; index++) {
				if (lengths[index] > MaxLength) {
					overflowCounts[lengths[index]]++;
					lengths[index] = MaxLength;
					overflowed = true;
				}
				lengthCounts[lengths[index]]++;
			}
			if (overflowed) {
				FixOverflow(lengths, lengthCounts, CountOverflow(overflowCounts));
			}
			return lengthCounts;
		}
		/// <summary>
		/// Assigns canonical codes: each length starts where the previous one ended, with every
		/// code taking 1 &lt;&lt; (16 - length) of a 65536 space. Lengths {1,2,2} give 0x0000,
		/// 0x8000 and 0xC000, which reverse to 0, 1 and 3. The total must fill the space exactly or
		/// 199 is thrown.
		/// </summary>
		private void AssignCodes(byte[] lengths, short[] lengthCounts) {
			int code = 0;
			// Unused symbols are counted at index 0 and must not take code space.
			lengthCounts[0] = 0;
			int[] nextCode = new int[MaxLength + 1];
			for (int bits = 1; bits <= MaxLength; bits++) {
				nextCode[bits] = code;
				code += lengthCounts[bits] << 16 - bits;
			}
			if (code != 65536) {
				throw new CodedException(199, "Codes do not add up");
			}
			for (int index = 0; index < lengths.Length; index++) {
				if (lengths[index] != 0) {
					Codes[index] = BitReverse(nextCode[lengths[index]]);
					nextCode[lengths[index]] += 1 << 16 - lengths[index];
				}
			}
		}
		/// <summary>
		/// Single-symbol fallback: the first symbol with a nonzero frequency, or symbol 0 if all
		/// are zero, gets length 1. Codes is left as it is.
		/// </summary>
		private void SetSingleCode() {
			int index = 0;
			while (index < Frequencies.Length && Frequencies[index] == 0) {
				index++;
			}
			if (index != Frequencies.Length) {
				Lengths[index] = 1;
			} else {
				Lengths[0] = 1;
			}
		}
	}
}
namespace kwo170n {
	/// <summary>
	/// Adds run-length encoding of Lengths into symbols 0–18 plus extra bits, which WriteTree
	/// writes with a separate bit-length tree.
	/// </summary>
	internal sealed class RunLengthTree : HuffmanTree {
		internal byte[] RunSymbols = null;
		internal int[] RunExtraValues = null;
		internal int[] RunExtraBits = null;
		internal int RunCount = 0;
		public RunLengthTree(int elements, int maxLength) : base(elements, maxLength) {
			RunCount = 0;
		}
		/// <summary>
		/// Counts how many entries from start equal value, up to limit; start advances only while
		/// the other conditions hold.
		/// </summary>
		private int CountRepeats(int value, int start, int limit) {
			int count = 0;
			while (start < Lengths.Length && count < limit && Lengths[start++] == value) {
				count++;
			}
			return count;
		}
		/// <summary>
		/// Zero runs of 11–138 become symbol 18 with 7 extra bits (count - 11), and runs of 3–10
		/// become 17 with 3 bits. A nonzero length followed by 3–6 copies is emitted once, then 16
		/// with count - 4 in 2 bits, so five 8s give 8 then 16 with value 1. Trailing zeros are
		/// omitted, as GetEncodedLength also leaves them out, but a single 0 is written when
		/// nothing precedes them.
		/// </summary>
		public void BuildRuns() {
			int index = 0;
			RunSymbols = new byte[Lengths.Length];
			RunExtraValues = new int[Lengths.Length];
			RunExtraBits = new int[Lengths.Length];
			while (index < Lengths.Length) {
				int count;
				if (Lengths[index] == 0) {
					count = 1 + CountRepeats(0, index + 1, 137);
					if (index + count == Lengths.Length) {
						if (RunCount == 0) {
							RunSymbols[RunCount++] = 0;
						}
						break;
					}
					if (count >= 11) {
						RunExtraBits[RunCount] = 7;
						RunExtraValues[RunCount] = count - 11;
						RunSymbols[RunCount++] = 18;
						index += count;
					} else {
						if (count >= 3) {
							RunExtraBits[RunCount] = 3;
							RunExtraValues[RunCount] = count - 3;
							RunSymbols[RunCount++] = 17;
							index += count;
						} else {
							RunSymbols[RunCount++] = 0;
							index++;
						}
					}
					continue;
				}
				count = 1 + CountRepeats(Lengths[index], index + 1, 6);
				RunSymbols[RunCount++] = Lengths[index];
				index++;
				if (count >= 4) {
					RunExtraValues[RunCount] = (byte)(count - 4);
					RunExtraBits[RunCount] = 2;
					RunSymbols[RunCount++] = 16;
					index += count - 1;
				}
			}
		}
		/// <summary>
		/// bitLengthTree must already have codes. Symbols above 15 (16–18) are followed by their
		/// extra bits.
		/// </summary>
		public void WriteTree(FvO writer, HuffmanTree bitLengthTree) {
			bitLengthTree.SetWriter(writer);
			for (int index = 0; index < RunCount; index++) {
				bitLengthTree.WriteSymbol(RunSymbols[index]);
				if (RunSymbols[index] > 15) {
					writer.i(RunExtraValues[index], RunExtraBits[index]);
				}
			}
		}
		/// <summary>
		/// Both trees add into the same bitLengthTree, so this must come before
		/// bitLengthTree.BuildCodes.
		/// </summary>
		public void CountRunFrequencies(HuffmanTree bitLengthTree) {
			for (int index = 0; index < RunCount; index++) {
				bitLengthTree.Frequencies[RunSymbols[index]]++;
			}
		}
	}
}
namespace kwo170n {
	internal sealed class HuffmanBlockEncoder {
		/// <summary>
		/// Each tally fills one entry; when the count reaches this size, the tally methods return
		/// true.
		/// </summary>
		public const int BufferSize = 1 << 14;
		internal RunLengthTree literalTree = null;
		internal RunLengthTree distanceTree = null;
		internal HuffmanTree bitLengthTree = null;
		internal byte[] literalBuffer = null;
		internal short[] distanceBuffer = null;
		internal int lastIndex = 0;
		/// <summary>
		/// Transmission order for the 19 bit-length code lengths; FlushBlock sends only the prefix
		/// up to the last nonzero entry.
		/// </summary>
		internal byte[] BitLengthOrder = new byte[19];
		public HuffmanBlockEncoder() {
			BitLengthOrder[0] = 16;
			BitLengthOrder[1] = 17;
			BitLengthOrder[2] = 18;
			BitLengthOrder[3] = 0;
			BitLengthOrder[4] = 8;
			BitLengthOrder[5] = 7;
			BitLengthOrder[6] = 9;
			BitLengthOrder[7] = 6;
			BitLengthOrder[8] = 10;
			BitLengthOrder[9] = 5;
			BitLengthOrder[10] = 11;
			BitLengthOrder[11] = 4;
			BitLengthOrder[12] = 12;
			BitLengthOrder[13] = 3;
			BitLengthOrder[14] = 13;
			BitLengthOrder[15] = 2;
			BitLengthOrder[16] = 14;
			BitLengthOrder[17] = 1;
			BitLengthOrder[18] = 15;
			// 286 literal/length symbols: 0–255 literals, 256 end of block and 257–285 lengths.
			// The bit-length tree has 19 symbols capped at 7 bits.
			literalTree = new RunLengthTree(286, 15);
			distanceTree = new RunLengthTree(30, 15);
			bitLengthTree = new HuffmanTree(19, 7);
			literalBuffer = new byte[BufferSize];
			distanceBuffer = new short[BufferSize];
			lastIndex = 0;
		}
		public void Reset() {
			literalTree = new RunLengthTree(286, 15);
			distanceTree = new RunLengthTree(30, 15);
			bitLengthTree = new HuffmanTree(19, 7);
			for (int index = 0; index < BufferSize; index++) {
				literalBuffer[index] = 0;
				distanceBuffer[index] = 0;
			}
			lastIndex = 0;
		}
		/// <summary>
		/// Takes match length minus 3 (0–255). For 10 (match length 13), one halving gives base 261
		/// and remainder 5, so the code is 266 with (266 - 261) / 4 = 1 extra bit; 255 maps
		/// directly to 285.
		/// </summary>
		private int GetLengthCode(int length) {
			int code = 0;
			if (length == 255) {
				code = 285;
			} else {
				int baseCode = 257;
				while (length >= 8) {
					baseCode += 4;
					length >>= 1;
				}
				code = baseCode + length;
			}
			return code;
		}
		/// <summary>
		/// Distance 5 becomes 4, which is above 3, giving code 2 plus 2, so 4. Distance 100 becomes
		/// 99, which yields 8 and 6, then 10 and 3, so 13.
		/// </summary>
		private int GetDistanceCode(int distance) {
			distance--;
			int code = 0;
			if (distance > 511) {
				code += 16;
				distance >>= 8;
			}
			if (distance > 31) {
				code += 8;
				distance >>= 4;
			}
			if (distance > 7) {
				code += 4;
				distance >>= 2;
			}
			if (distance > 3) {
				code += 2;
				distance >>= 1;
			}
			return code + distance;
		}
		/// <summary>
		/// A zero in distanceBuffer marks the entry as a literal. Returns true once the buffers are
		/// full.
		/// </summary>
		public bool TallyLiteral(int literal) {
			literalBuffer[lastIndex] = (byte)literal;
			distanceBuffer[lastIndex] = 0;
			lastIndex++;
			literalTree.Frequencies[literal]++;
			return lastIndex == BufferSize;
		}
		/// <summary>
		/// Length 3–258 fits a byte as length - 3. Distance must be nonzero; values above 32767
		/// wrap in the short and are restored by &amp; 65535 in FlushBlock.
		/// </summary>
		public bool TallyDistance(int length, int distance) {
			literalBuffer[lastIndex] = (byte)(length - 3);
			distanceBuffer[lastIndex] = (short)distance;
			lastIndex++;
			literalTree.Frequencies[GetLengthCode(length - 3)]++;
			distanceTree.Frequencies[GetDistanceCode(distance)]++;
			return lastIndex == BufferSize;
		}
		public void FlushBlock(FvO writer, bool isLastBlock) {
			// Counting end of block first makes sure symbol 256 gets a code.
			literalTree.Frequencies[256]++;
			literalTree.BuildCodes();
			distanceTree.BuildCodes();
			literalTree.BuildRuns();
			distanceTree.BuildRuns();
			literalTree.CountRunFrequencies(bitLengthTree);
			distanceTree.CountRunFrequencies(bitLengthTree);
			bitLengthTree.BuildCodes();
			// At least 4 entries are sent; the loop stops at the last nonzero length in
			// BitLengthOrder.
			int bitLengthCodes = 4;
			for (int index = 18; index > bitLengthCodes; index--) {
				if (bitLengthTree.Lengths[BitLengthOrder[index]] != 0) {
					bitLengthCodes = index + 1;
				}
			}
			// Block header: last-block flag, type 2 in 2 bits, then the literal, distance and
			// bit-length counts with offsets 257, 1 and 4.
			writer.i(isLastBlock ? 1 : 0, 1);
			writer.i(2, 2);
			writer.i(literalTree.GetEncodedLength() - 257, 5);
			writer.i(distanceTree.GetEncodedLength() - 1, 5);
			writer.i(bitLengthCodes - 4, 4);
			for (int index = 0; index < bitLengthCodes; index++) {
				writer.i(bitLengthTree.Lengths[BitLengthOrder[index]], 3);
			}
			literalTree.WriteTree(writer, bitLengthTree);
			distanceTree.WriteTree(writer, bitLengthTree);
			literalTree.SetWriter(writer);
			distanceTree.SetWriter(writer);
			for (int index = 0; index < lastIndex; index++) {
				if (distanceBuffer[index] == 0) {
					literalTree.WriteSymbol(literalBuffer[index] & 255);
				} else {
					int length = literalBuffer[index] & 255, distance = distanceBuffer[index] & 65535;
					int lengthCode = GetLengthCode(length), distanceCode = GetDistanceCode(distance);
					literalTree.WriteSymbol(lengthCode);
					// Only length codes 261–284 have extra bits, taken from the low bits of the
					// stored length.
					if (261 <= lengthCode && lengthCode <= 284) {
						int extraBits = (lengthCode - 261) / 4;
						writer.i(length & (1 << extraBits) - 1, extraBits);
					}
					distanceTree.WriteSymbol(distanceCode);
					// Distance codes 0–3 have no extra bits; code 4 carries 1, taken from distance
					// - 1.
					if (distanceCode >= 4) {
						int extraBits = (distanceCode - 2) / 2;
						writer.i(distance - 1 & (1 << extraBits) - 1, extraBits);
					}
				}
			}
			literalTree.WriteSymbol(256);
		}
	}
}
namespace kwo170n {
	/// <summary>
	/// The constructor consumes the key header; reads then decrypt ciphertext on demand into
	/// state.x.
	/// </summary>
	internal sealed class EncryptedInputStream : StreamWrapperBase {
		[StructLayout(LayoutKind.Auto)]
		internal struct Entry {
			internal char Character;
			internal int Value;
		}
		/// <summary>
		/// bufferLength is the number of valid bytes in state.x; bytesRead is the ciphertext total,
		/// compared with state.q to detect the last chunk.
		/// </summary>
		private int bufferLength = 0;
		private int bytesRead = 0;
		private XmlEncryptionEvents.l state;
		/// <summary>
		/// length covers the header and the payload. All header numbers are little-endian. Any
		/// failure, including the unsupported non-password case, surfaces as 199.
		/// </summary>
		public EncryptedInputStream(StreamWrapperBase input, byte[] password, long length) {
			state = new XmlEncryptionEvents.l();
			T = null;
			gmy = null;
			state.q = 0L;
			bufferLength = 0;
			t = 0;
			bytesRead = 0;
			state.x = null;
			try {
				state.T = input;
				state.q = length;
				int ivSize = ReadUInt16();
				byte[] iv = new byte[ivSize];
				input.cY(iv, 0, iv.Length);
				int headerSize = ReadUInt32();
				// The 6 covers the 2-byte IV size and 4-byte header size fields, leaving state.q
				// as the payload size.
				state.q = state.q - (6 + ivSize + headerSize);
				int format = ReadUInt16();
				int algorithm = ReadUInt16();
				int bitLength = ReadUInt16();
				int flags = ReadUInt16();
				bool passwordKey = (flags & 1) == 1;
				if (!passwordKey) {
					throw new CodedException(702, "Not implemented.");
				}
				int encryptedRandomDataSize = ReadUInt16();
				byte[] encryptedRandomData = new byte[encryptedRandomDataSize];
				input.cY(encryptedRandomData, 0, encryptedRandomData.Length);
				byte[] reserved = new byte[4];
				input.cY(reserved, 0, reserved.Length);
				int validationSize = ReadUInt16();
				byte[] validationData = new byte[validationSize];
				input.cY(validationData, 0, validationData.Length);
				T = EZd.yU("aes");
				EZd.a(T, CipherMode.CBC);
				REH hash = new REH();
				RSn.x<HashAlgorithm>(hash, 581, 561);
				RYO.l<HashAlgorithm>(hash, password, 0, password.Length, 'ɾ', 632);
				byte[] digest = Ov.h<HashAlgorithm>(hash, 275, 257) as byte[];
				// bitLength >> 3 turns the key size from bits to bytes, for example 256 into 32.
				byte[] masterKey = (byte[])TextByteUtil.S(DeriveKey(digest), 0, bitLength >> 3);
				gmy = ColumnDescription.I<SymmetricAlgorithm>(T, masterKey, iv, 266, 289);
				byte[] randomData = gmy.TransformFinalBlock(encryptedRandomData, 0, encryptedRandomData.Length);
				RSn.x<HashAlgorithm>(hash, 633, 525);
				ETd.W<HashAlgorithm>(hash, iv, 0, iv.Length, iv, 0, 'ŗ', 338);
				// The last 16 bytes of the decrypted random data are left out of this digest.
				RYO.l<HashAlgorithm>(hash, randomData, 0, randomData.Length - 16, 'ʀ', 646);
				digest = Ov.h<HashAlgorithm>(hash, 201, 219) as byte[];
				byte[] fileKey = (byte[])TextByteUtil.S(DeriveKey(digest), 0, bitLength >> 3);
				gmy = T.CreateDecryptor(fileKey, iv);
				gmy.TransformBlock(validationData, 0, validationData.Length, validationData, 0);
			} catch (Exception) {
				throw new CodedException(199, "Error creating keys.");
			}
		}
		/// <summary>
		/// XORs the digest into a 64-byte pad of 54s and into another of 92s and hashes each one.
		/// The results are placed at offset 0 and at first.Length in key, which is twice the digest
		/// length.
		/// </summary>
		private byte[] DeriveKey(byte[] digest) {
			byte[] key = new byte[digest.Length << 1];
			try {
				byte[] pad = new byte[64];
				for (int index = 0; index < pad.Length; index++) {
					pad[index] = 54;
					if (index < digest.Length) {
						pad[index] ^= digest[index];
					}
				}
				REH hash = new REH();
				byte[] first = ComputeHashProxy.t<HashAlgorithm>(hash, pad, 178, 164) as byte[];
				RMO.y(first, 0, key, 0, first.Length);
				pad = new byte[64];
				for (int index = 0; index < pad.Length; index++) {
					pad[index] = 92;
					if (index < digest.Length) {
						pad[index] ^= digest[index];
					}
				}
				byte[] second = ComputeHashProxy.t<HashAlgorithm>(hash, pad, 350, 328) as byte[];
				RMO.y(second, 0, key, first.Length, second.Length);
			} catch (Exception) {
				throw new CodedException(199, "Error creating keys.");
			}
			return key;
		}
		private int ReadUInt16() {
			return ReadNumber(2);
		}
		private int ReadUInt32() {
			return ReadNumber(4);
		}
		private int ReadNumber(int size) {
			byte[] bytes = new byte[size];
			for (int index = 0; index < size; index++) {
				int value = state.T.bM();
				if (value == -1) {
					throw new IOException("Could not read from underlying input stream.");
				}
				bytes[index] = (byte)value;
			}
			return ToNumber(bytes, 0, size);
		}
		/// <summary>
		/// Little-endian: bytes {0x10, 0x00} give 16.
		/// </summary>
		private int ToNumber(byte[] bytes, int offset, int size) {
			int number = 0;
			for (int index = size - 1; index >= 0; index--) {
				number = (number << 8) + (bytes[offset + index] & 255);
			}
			return number;
		}
		/// <summary>
		/// Can return fewer than count bytes, and 0 at end of stream.
		/// </summary>
		public override int cY(byte[] buffer, int offset, int count) {
			int read = 0;
			while (read < count) {
				int value = bM();
				if (value == -1) {
					break;
				}
				buffer[offset + read] = (byte)value;
				read++;
			}
			return read;
		}
		/// <summary>
		/// t is the read position in state.x; -1 means no more input.
		/// </summary>
		public override int bM() {
			if (t >= bufferLength) {
				t = 0;
				if (!FillBuffer()) {
					return -1;
				}
			}
			return state.x[t++] & 255;
		}
		/// <summary>
		/// The chunk that brings bytesRead to state.q is decrypted with TransformFinalBlock;
		/// earlier chunks use TransformBlock.
		/// </summary>
		private bool FillBuffer() {
			byte[] data = new byte[65536];
			int read = state.T.cY(data, 0, data.Length);
			if (read <= 0) {
				return false;
			}
			bytesRead += read;
			if (bytesRead == state.q) {
				try {
					state.x = gmy.TransformFinalBlock(data, 0, read);
				} catch (Exception) {
					throw new CodedException(199, "Error decrypting data.");
				}
				bufferLength = state.x.Length;
			} else {
				// 16 bytes larger than the 65536-byte read, so one extra 16-byte block of output
				// still fits.
				state.x = new byte[65552];
				try {
					bufferLength = gmy.TransformBlock(data, 0, read, state.x, 0);
				} catch (Exception) {
					throw new CodedException(199, "Error decrypting data.");
				}
			}
			return true;
		}
	}
}
