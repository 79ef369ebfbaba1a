/*
 * Transforms one 8-byte block in place. The block is read as two little-endian 32-bit words, three
 * key schedules are applied through TeaBlockOps, and the words are written back in the same byte
 * order. Deciphering applies the two operations in the opposite arrangement and uses the keys in
 * reverse order. The block must hold at least 8 bytes, and only the first 8 are touched.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.IO;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class TeaBlockCipher : AesCipher
	{
		internal static void EncipherBlocks (byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
		{
			uint[] words = new uint[2];
			int i;
			int pos;
			for (i = (pos = 0); i < 2; i++) {
				// Bytes 01 02 03 04 become the word 0x04030201. Each mask keeps a shifted byte in
				// its own 8-bit lane, and the last mask, -16777216, covers the top byte.
				words [i] = ((uint)(block [pos++] & 255 | block [pos++] << 8 & 65280 | block [pos++] << 16 & 16711680) | (uint)(block [pos++] << 24 & -16777216));
			}
			TeaBlockOps.r (words, firstKey);
			TeaBlockOps.x (words, secondKey);
			TeaBlockOps.r (words, thirdKey);
			for (i = (pos = 0); i < 2; i++) {
				block [pos++] = (byte)words [i];
				block [pos++] = (byte)(words [i] >> 8);
				block [pos++] = (byte)(words [i] >> 16);
				block [pos++] = (byte)(words [i] >> 24);
			}
		}

		internal static void DecipherBlocks (byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
		{
			uint[] words = new uint[2];
			int i;
			int pos;
			for (i = (pos = 0); i < 2; i++) {
				words [i] = ((uint)(block [pos++] & 255 | block [pos++] << 8 & 65280 | block [pos++] << 16 & 16711680) | (uint)(block [pos++] << 24 & -16777216));
			}
			// Third key first, then second, then first: the mirror of the order used by
			// EncipherBlocks.
			TeaBlockOps.x (words, thirdKey);
			TeaBlockOps.r (words, secondKey);
			TeaBlockOps.x (words, firstKey);
			for (i = (pos = 0); i < 2; i++) {
				block [pos++] = (byte)words [i];
				block [pos++] = (byte)(words [i] >> 8);
				block [pos++] = (byte)(words [i] >> 16);
				block [pos++] = (byte)(words [i] >> 24);
			}
		}


		internal static TimeSpan SubtractTimeSpan (TimeSpan value, TimeSpan amount, int key, char check)
		{
			if (((check ^ key) - 102) != 0) {
				return value;
			}
			return value - amount;
		}
	}
}
