/*
 * Builds static lookup tables and a node list once per process from a seed chain. InitializeKeys
 * fills seedPair, seedWriter and seedCodec in that order. BuildNodes fills 448 nodes from a copy
 * of seedWriter, and CreateTables steps a copy of seedCodec through an 8 by 4 by 14 grid, storing
 * results in Gray-code order into 64 entries that a final pass rewrites. Each guarded method
 * checks, calls into its own lock object, and checks again inside try, so a result set in between
 * is not rebuilt. CreateTables reads seedCodec, so InitializeKeys should run first.
 */
namespace Asn1Codec
{
	internal sealed class KeyTables
	{
		/// <summary>
		/// initialized is set only after all three seed steps, each of which reads the value filled
		/// by the step before.
		/// </summary>
		public static void InitializeKeys()
		{
			bool flag = !KeyTables.initialized;
			if (flag)
			{
				object obj;
				HmacMd5.ReleaseResources<object>(obj = KeyTables.keysLock, 312, 'Ğ');
				try
				{
					flag = !KeyTables.initialized;
					if (flag)
					{
						SymbolCoder.QW(KeyTables.seedPair);
						SymbolCoder.Al(ref KeyTables.seedWriter, KeyTables.seedPair);
						SymbolCoder.Hk(ref KeyTables.seedCodec, KeyTables.seedWriter);
						KeyTables.initialized = true;
					}
				}
				finally
				{
					TimedLockHelper.ExitLock<object>(obj, 791, '̙');
				}
			}
		}

		public static void EnsureTables()
		{
			bool flag = KeyTables.Tables != null && KeyTables.Tables.Length != 0;
			if (!flag)
			{
				object obj;
				// The call before try and TimedLockHelper.ExitLock in finally bracket the build on
				// tablesLock. The recheck inside skips the work if Tables was filled in the
				// meantime.
				HmacMd5.ReleaseResources<object>(obj = KeyTables.tablesLock, 815, '̉');
				try
				{
					flag = KeyTables.Tables != null && KeyTables.Tables.Length != 0;
					if (!flag)
					{
						// 8 * 4 * 14 = 448 cells, which passes the CreateTables minimum of 446 and
						// gives 8 << 3 = 64 table entries.
						KeyTables.Rows = 8;
						KeyTables.Columns = 4;
						KeyTables.Depth = 14;
						KeyTables.Tables = KeyTables.CreateTables(KeyTables.Rows, KeyTables.Columns, KeyTables.Depth);
					}
				}
				finally
				{
					TimedLockHelper.ExitLock<object>(obj, 458, 'Ǆ');
				}
			}
		}

		public static void EnsureNodes()
		{
			bool flag = KeyTables.Nodes != null && KeyTables.Nodes.Length != 0;
			if (!flag)
			{
				object obj;
				HmacMd5.ReleaseResources<object>(obj = KeyTables.nodesLock, 276, 'Ĳ');
				try
				{
					flag = KeyTables.Nodes != null && KeyTables.Nodes.Length != 0;
					if (!flag)
					{
						KeyTables.Nodes = KeyTables.BuildNodes();
					}
				}
				finally
				{
					TimedLockHelper.ExitLock<object>(obj, 44, '"');
				}
			}
		}

		/// <summary>
		/// Returns the existing Nodes without rebuilding them. Otherwise node 0 is a copy of the
		/// start value, and node k is that value after k QK steps, up to k = 447. The result is not
		/// assigned to Nodes here; EnsureNodes does that.
		/// </summary>
		public static LogWriter[] BuildNodes()
		{
			bool flag = KeyTables.Nodes != null && KeyTables.Nodes.Length != 0;
			LogWriter[] result;
			if (flag)
			{
				result = KeyTables.Nodes;
			}
			else
			{
				LogWriter current = new LogWriter();
				SymbolCoder.Ap(ref current, KeyTables.seedWriter);
				LogWriter[] nodes = new LogWriter[448];
				int num;
				for (num = 0; num < nodes.Length; num++)
				{
					nodes[num] = new LogWriter();
				}
				SymbolCoder.Ap(ref nodes[0], current);
				for (num = 1; num <= nodes.Length - 1; num++)
				{
					SymbolCoder.QK(current);
					SymbolCoder.Ap(ref nodes[num], current);
				}
				result = nodes;
			}
			return result;
		}

		/// <summary>
		/// Returns null when any dimension is below 1 or the grid holds fewer than 446 cells. Array
		/// sizes use rows &lt;&lt; (columns - 1), because - binds tighter than &lt;&lt;, so 8
		/// &lt;&lt; 3 = 64 entries, eight per row. Codec is created on demand.
		/// </summary>
		private static CertificateInfo[] CreateTables(int rows, int columns, int depth)
		{
			bool flag = rows < 1 || columns < 1 || depth < 1 || rows * columns * depth < 446;
			CertificateInfo[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				TextCodec2 current = new TextCodec2();
				TextCodec2 accumulator = new TextCodec2();
				CertificateHolder holder = new CertificateHolder();
				RecordSet record = new RecordSet();
				flag = KeyTables.Codec == null;
				if (flag)
				{
					KeyTables.EnsureCodec();
				}
				SymbolCoder.Au(ref current, KeyTables.seedCodec);
				CertificateHolder[] steps = new CertificateHolder[columns - 1];
				int num;
				for (num = 0; num < steps.Length; num++)
				{
					steps[num] = new CertificateHolder();
				}
				RecordSet[] records = new RecordSet[rows << columns - 1];
				RecordSet[] inverses = new RecordSet[rows << columns - 1];
				CertificateInfo[] tables = new CertificateInfo[rows << columns - 1];
				for (num = 0; num < tables.Length; num++)
				{
					tables[num] = new CertificateInfo();
				}
				for (num = 0; num < records.Length; num++)
				{
					records[num] = new RecordSet();
					inverses[num] = new RecordSet();
				}
				uint[] schedule = new uint[28];
				// One word per 32 grid cells plus one: 448 / 32 + 1 = 15, and a count below 14
				// throws.
				int count = rows * columns * depth / 32 + 1;
				bool flag2 = count < 14;
				if (flag2)
				{
					throw new System.Security.Cryptography.CryptographicException("Should not happen.");
				}
				uint[] mask = new uint[count];
				for (num = 0; num < count; num++)
				{
					mask[num] = 4294967295U;
				}
				// 448 % 32 is 0, so 1 is added to the last word, which wraps it to 0 in an
				// unchecked context.
				mask[count - 1] += (uint)(1 << rows * columns * depth % 32);
				SymbolCoder.b(ref mask, count, 0U, KeyTables.Codec);
				// The low bit of mask[0] after b picks which half of the 28-word schedule takes
				// mask[0..13]. first is 14 when that bit is 1 and 0 otherwise, and second names
				// the other half, which x fills.
				int first = 14 * ((int)mask[0] & 1);
				int second = 14 * (~(int)mask[0] & 1);
				for (num = 0; num <= 13; num++)
				{
					schedule[first + num] = mask[num];
				}
				SymbolCoder.x(ref schedule, second, mask, 14, KeyTables.Codec.Values, KeyTables.Codec.Offset, -1);
				// With a nonzero Codec.Seed, one bit is added to the word at second + Codec.Count
				// - 1 in the half that x filled.
				bool flag3 = KeyTables.Codec.Seed != 0U;
				if (flag3)
				{
					num = second + (int)KeyTables.Codec.Count - 1;
					schedule[num] += (uint)(1 << (int)KeyTables.Codec.Seed);
				}
				// Schedule is published only as a side effect of CreateTables.
				KeyTables.Schedule = schedule;
				// In each row, a column starts accumulator from current: column 0 copies it, and
				// later columns apply AJ with holder. current then takes depth QQ steps, and the
				// first step is saved in steps[i]. The last column of the last row stops before
				// stepping.
				for (num = 0; num <= rows - 1; num++)
				{
					for (int i = 0; i <= columns - 1; i++)
					{
						bool flag4 = i > 0;
						if (flag4)
						{
							SymbolCoder.HS(ref holder, current);
							SymbolCoder.AJ(ref accumulator, holder);
						}
						else
						{
							SymbolCoder.Au(ref accumulator, current);
						}
						flag4 = i == columns - 1 && num == rows - 1;
						if (flag4)
						{
							break;
						}
						SymbolCoder.QQ(current);
						flag4 = i < columns - 1;
						if (flag4)
						{
							SymbolCoder.HS(ref steps[i], current);
						}
						for (int j = 0; j <= depth - 2; j++)
						{
							SymbolCoder.QQ(current);
						}
					}
					// Walks 2^(columns - 1) = 8 Gray codes, storing each at ((num + 1) << 3) - 1
					// XOR gray. Row 0 therefore maps gray 0 to slot 7, gray 1 to 6, gray 3 to 4
					// and gray 2 to 5.
					for (int i = 0; ; i++)
					{
						int gray = i ^ i >> 1;
						int index = (num + 1 << columns - 1) - 1 ^ gray;
						SymbolCoder.HS(ref holder, accumulator);
						SymbolCoder.Ax(ref tables[index], holder.Certificate);
						SymbolCoder.R(ref records[index], holder.Record);
						bool flag5 = i >= (1 << columns - 1) - 1;
						if (flag5)
						{
							break;
						}
						// changed is the single bit that differs from the next Gray code, and bit
						// becomes its position; for example, i = 1 gives gray 1, next code 3,
						// changed 2 and bit 1. If that bit is set in the current code, AJ applies
						// steps[bit]; otherwise AC does.
						int changed = i + 1 ^ i + 1 >> 1 ^ gray;
						int bit = 0;
						while (changed > 1)
						{
							changed >>= 1;
							bit++;
						}
						bool flag6 = (gray & 1 << bit) > 0;
						if (flag6)
						{
							SymbolCoder.AJ(ref accumulator, steps[bit]);
						}
						else
						{
							SymbolCoder.AC(ref accumulator, steps[bit]);
						}
					}
				}
				// After all rows, each entry's Primary, Secondary and Tertiary are rewritten
				// through U and t with the matching element that xi derived from records. A
				// nonzero result from O on the first such element aborts.
				SymbolCoder.xi(ref inverses, records, rows << columns - 1);
				for (num = 0; num <= (rows << columns - 1) - 1; num++)
				{
					SymbolCoder.U(ref record, tables[num].Primary, inverses[num]);
					SymbolCoder.t(ref record);
					SymbolCoder.R(ref tables[num].Primary, record);
					SymbolCoder.U(ref record, tables[num].Secondary, inverses[num]);
					SymbolCoder.t(ref record);
					SymbolCoder.R(ref tables[num].Secondary, record);
					SymbolCoder.U(ref record, tables[num].Tertiary, inverses[num]);
					SymbolCoder.t(ref record);
					SymbolCoder.R(ref tables[num].Tertiary, record);
				}
				bool flag7 = SymbolCoder.O(inverses[0]) != 0;
				if (flag7)
				{
					throw new System.Security.Cryptography.CryptographicException("Should not happen.");
				}
				result = tables;
			}
			return result;
		}

		/// <summary>
		/// Creates Codec from codecSeeds with width 14 and 30 bits when it is still null. Unlike
		/// the other Ensure methods, it takes no lock.
		/// </summary>
		public static void EnsureCodec()
		{
			bool flag = KeyTables.Codec == null;
			if (flag)
			{
				int width = 14;
				uint bits = 30U;
				int count = KeyTables.codecSeeds.Length;
				KeyTables.Codec = new ArrayBlock(width, bits, count, KeyTables.codecSeeds);
			}
		}

		public static int Depth;

		/// <summary>
		/// Null until EnsureTables stores the 64-entry result of CreateTables.
		/// </summary>
		public static CertificateInfo[] Tables = null;

		public static int Rows;

		public static int Columns;

		public static LogWriter[] Nodes;

		public static ArrayBlock Codec = null;

		public static uint[] Schedule;

		private static RecordPair seedPair = new RecordPair();

		private static LogWriter seedWriter = new LogWriter();

		private static TextCodec2 seedCodec = new TextCodec2();

		private static uint[] codecSeeds = new uint[]
		{
			1420278541U,
			3699850605U,
			1916432554U,
			3734191501U,
			1361693039U,
			1001465014U,
			2201345046U
		};

		private static bool initialized = false;

		private static object keysLock = new object();

		private static object tablesLock = new object();

		private static object nodesLock = new object();
	}
}
