using System.Data.SqlClient;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class HmacFunction
	{
		public HmacFunction()
		{
		}

		/// <summary>
		/// Keyed hash: hash(key ^ outer pad || hash(key ^ inner pad || message)). The key must
		/// already be exactly BlockSize bytes, as YG produces; a shorter array would fail indexing.
		/// </summary>
		internal static byte[] i(HashAlgorithm algorithm, byte[] key, byte[] message)
		{
			byte[] innerPad = new byte[BlockSize];
			int index = 0;
			while (index < BlockSize)
			{
				innerPad[index] = (byte)(key[index] ^ InnerPadByte);
				index++;
			}
			byte[] outerPad = new byte[BlockSize];
			index = 0;
			while (index < BlockSize)
			{
				outerPad[index] = (byte)(key[index] ^ OuterPadByte);
				index++;
			}
			byte[] innerData = new byte[BlockSize + message.Length];
			RMO.y(innerPad, 0, innerData, 0, BlockSize);
			RMO.y(message, 0, innerData, BlockSize, message.Length);
			byte[] innerHash = ComputeHashProxy.t<HashAlgorithm>(algorithm, innerData, 826, 812);
			byte[] outerData = new byte[BlockSize + innerHash.Length];
			RMO.y(outerPad, 0, outerData, 0, BlockSize);
			RMO.y(innerHash, 0, outerData, BlockSize, innerHash.Length);
			return ComputeHashProxy.t<HashAlgorithm>(algorithm, outerData, 739, 757);
		}

		/// <summary>
		/// Keys longer than the block are hashed first; shorter ones are zero-padded, e.g. a
		/// 20-byte key gives 20 key bytes then 44 zeros.
		/// </summary>
		internal static byte[] YG(HashAlgorithm algorithm, byte[] key)
		{
			if (key.Length > BlockSize)
			{
				key = ComputeHashProxy.t<HashAlgorithm>(algorithm, key, 625, 615);
			}
			byte[] padded = new byte[BlockSize];
			RMO.y(key, 0, padded, 0, MathMinProxy.j(BlockSize, key.Length, 520, 634));
			return padded;
		}

		/// <summary>
		/// Block size in bytes of the hash functions used here.
		/// </summary>
		private const int BlockSize = 64;

		private const int InnerPadByte = 54;

		private const int OuterPadByte = 92;
	}
}
