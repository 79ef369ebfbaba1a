/*
 * Interns strings taken from a StringBuilder range, so equal ranges return the same stored string
 * from a chained hash table. r hashes the range and walks one bucket. On a miss, Add stores a new
 * string, and once the table holds mask-plus-one entries, Resize doubles it.
 */
using System.Text;
namespace kwo170n
{
	internal sealed class Rav
	{
		internal sealed class FF
		{
			public string w;
			public int o;
			public FF e;
			public FF(string b, int c, FF h)
			{
				this.w = b;
				this.o = c;
				this.e = h;
			}
		}
		private FF[] buckets;
		private VectorStack.j counters = new VectorStack.j();
		/// <summary>
		/// counters.v is the bucket mask, so the table starts with 32 buckets. counters.t counts
		/// entries and counters.P seeds the hash.
		/// </summary>
		public Rav()
		{
			this.counters.v = 31;
			this.buckets = new FF[this.counters.v + 1];
			this.counters.P = FFi.T('Ǻ', 468);
		}

		/// <summary>
		/// Returns "" when e is not above c. The hash mixes in each character with the running
		/// value shifted left by 7, then subtracts right-shifted copies to spread the bits. The
		/// mask keeps the index in range even for a negative hash: -5 &amp; 31 is 27.
		/// </summary>
		public string r(StringBuilder b, int c, int e)
		{
			int num = e - c;
			bool flag = num <= 0;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				int num2 = this.counters.P + num;
				num2 += (nFQ.T<StringBuilder>(b, c, 534, 578) ^ num2 << 7);
				for (int i = c + 1; i < e; i++)
				{
					num2 += (nFQ.T<StringBuilder>(b, i, 248, 172) ^ num2 << 7);
				}
				num2 -= num2 >> 17;
				num2 -= num2 >> 11;
				num2 -= num2 >> 5;
				for (FF entry = this.buckets[num2 & this.counters.v]; entry != null; entry = entry.e)
				{
					if (entry.o == num2 && f(entry.w, b, c, e))
					{
						return entry.w;
					}
				}
				result = this.Add(EFZ.v<StringBuilder>(b, c, num, 13, 38), num2);
			}
			return result;
		}

		private string Add(string value, int hash)
		{
			int num = hash & this.counters.v;
			FF entry = new FF(value, hash, this.buckets[num]);
			this.buckets[num] = entry;
			int count = this.counters.t;
			this.counters.t = count + 1;
			if (count == this.counters.v)
			{
				this.Resize();
			}
			return value;
		}

		/// <summary>
		/// Grows the mask from 31 to 63, and so on. Each node is relinked by its stored hash
		/// without recomputing it.
		/// </summary>
		private void Resize()
		{
			int num = (this.counters.v << 1) + 1;
			FF[] array = new FF[num + 1];
			FF[] array2 = this.buckets;
			for (int i = 0; i < array2.Length; i++)
			{
				FF node = array2[i];
				while (node != null)
				{
					int num2 = node.o & num;
					FF next = node.e;
					node.e = array[num2];
					array[num2] = node;
					node = next;
				}
			}
			this.buckets = array;
			this.counters.v = num;
		}
		/// <summary>
		/// Compares b with the range of c from e up to h: first the widths, then each position.
		/// </summary>
		public static bool f(string b, StringBuilder c, int e, int h)
		{
			int num = h - e;
			bool result;
			bool flag2 = aR.h<string>(b, 'Ȅ', 'ɡ') != num;
			if (flag2)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < num; i++)
				{
					bool flag = RBg.m<string>(b, i, 'ȸ', 'ȴ') != nFQ.T<StringBuilder>(c, e + i, 499, 423);
					if (flag)
					{
						return false;
					}
				}
				result = true;
			}
			return result;
		}
	}
}
