using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Random bytes from a 256-entry permutation (the RC4 key schedule and output), seeded by w;
	/// Q gives the permutation. RandomGenerator2's array generator.
	/// </summary>
	internal sealed class ArrayRandomizer : RandomNumberGenerator
	{
		private readonly int[] permutation = new int[256];
		private int i;
		private int j;

		public ArrayRandomizer()
		{
			for (int n = 0; n < 256; n++)
			{
				permutation[n] = n;
			}
		}

		/// <summary>Mixes the seed into the permutation; an empty seed leaves it as it is.</summary>
		public void w(byte[] seed)
		{
			if (seed == null || seed.Length == 0)
			{
				return;
			}
			int k = 0;
			for (int n = 0; n < 256; n++)
			{
				k = (k + permutation[n] + seed[n % seed.Length]) & 255;
				Swap(n, k);
			}
			i = 0;
			j = 0;
		}

		public int[] Q()
		{
			return (int[])permutation.Clone();
		}

		public override void GetBytes(byte[] data)
		{
			for (int n = 0; n < data.Length; n++)
			{
				i = (i + 1) & 255;
				j = (j + permutation[i]) & 255;
				Swap(i, j);
				data[n] = (byte)permutation[(permutation[i] + permutation[j]) & 255];
			}
		}

		private void Swap(int a, int b)
		{
			int t = permutation[a];
			permutation[a] = permutation[b];
			permutation[b] = t;
		}
	}
}
