/*
 * Interns character ranges of a StringBuilder, so equal names come back as one shared string
 * instance. Atomize hashes the range and walks the chained bucket that the hash's low bits select.
 * It returns a stored string whose hash and characters both match; otherwise it copies the range
 * out and stores it through AddEntry. The buckets form a power-of-two array addressed through
 * mask. Once the entry count reaches the bucket count, Grow relinks the existing entries into a
 * doubled array using their saved hashes.
 */
using System;
using System.Text;
namespace Asn1Codec
{
	internal sealed class NameTable
	{
		public NameTable()
		{
			// Mask is the bucket count minus one, so hash & mask picks a bucket; 31 gives 32
			// buckets.
			this.mask = 31;
			this.table.N = new NameTable.TableEntry[this.mask + 1];
			this.seed = OAuthParameter.GetTickStamp(991, 930);
		}

		public string Atomize(StringBuilder a, int b, int f)
		{
			int num = f - b;
			// An empty or reversed range (f <= b) returns "" and adds nothing to the table.
			if (num <= 0)
			{
				return "";
			}
			int num2 = this.seed + num;
			num2 += a[b] ^ num2 << 7;
			for (int i = b + 1; i < f; i++)
			{
				num2 += a[i] ^ num2 << 7;
			}
			// These shifts fold high bits down, so the low bits that the mask uses depend on the
			// whole hash. The int arithmetic wraps, and a negative hash masked with 31 still gives
			// an index from 0 to 31.
			num2 -= num2 >> 17;
			num2 -= num2 >> 11;
			num2 -= num2 >> 5;
			NameTable.TableEntry entry = this.table.N[num2 & this.mask];
			while (entry != null)
			{
				if (entry.HashCode == num2 && NameTable.MatchesSegment(entry.Value, a, b, f))
				{
					return entry.Value;
				}
				entry = entry.Next;
			}
			// Only a range with no match is copied into a new string.
			return this.AddEntry(a.ToString(b, num), num2);
		}

		private string AddEntry(string a, int b)
		{
			int num = b & this.mask;
			NameTable.TableEntry entry = new NameTable.TableEntry(a, b, this.table.N[num]);
			this.table.N[num] = entry;
			int previous = this.count;
			this.count = previous + 1;
			// previous == mask means the table now holds as many entries as buckets. For example,
			// adding the 32nd entry with mask 31 doubles the table to 64 buckets.
			if (previous == this.mask)
			{
				this.Grow();
			}
			return a;
		}

		private void Grow()
		{
			int num = (this.mask << 1) + 1;
			NameTable.TableEntry[] array = new NameTable.TableEntry[num + 1];
			NameTable.TableEntry[] entries = this.table.N;
			foreach (NameTable.TableEntry first in entries)
			{
				NameTable.TableEntry entry = first;
				while (entry != null)
				{
					// Each entry's saved hash is reused, so no string is hashed again during
					// growth.
					int num2 = entry.HashCode & num;
					NameTable.TableEntry next = entry.Next;
					entry.Next = array[num2];
					array[num2] = entry;
					entry = next;
				}
			}
			this.table.N = array;
			this.mask = num;
		}

		public static bool MatchesSegment(string strA, StringBuilder b, int f, int g)
		{
			int num = g - f;
			// The length check rejects most mismatches before any characters are compared.
			if (num != strA.Length)
			{
				return false;
			}
			for (int i = 0; i < num; i++)
			{
				if (strA[i] != b[f + i])
				{
					return false;
				}
			}
			return true;
		}

		private int count;

		private int mask;

		private int seed;

		private ConnectionRunner.TableHolder table = new ConnectionRunner.TableHolder();

		internal sealed class TableEntry
		{
			public TableEntry(string a, int b, NameTable.TableEntry f)
			{
				this.Value = a;
				this.HashCode = b;
				this.Next = f;
			}

			public string Value;

			public int HashCode;

			public NameTable.TableEntry Next;
		}
	}
}
