/*
 * Builds a smaller static table of 2^TableBits entries, 32 with TableBits 5, from its own seed
 * chain, which EnsureSeeds fills starting with QS rather than QW. CreateTables produces the
 * entries in a single run of AJ steps from the seed instead of a grid, then applies the same U, t
 * and R pass to each entry. EnsureTables builds once under tablesLock, with a recheck inside.
 */
namespace Asn1Codec
{
	internal sealed class SmallKeyTables
	{
		private SmallKeyTables()
		{
		}

		public static void EnsureSeeds()
		{
			bool flag = !SmallKeyTables.initialized;
			if (flag)
			{
				object obj;
				HmacMd5.ReleaseResources<object>(obj = SmallKeyTables.seedsLock, 754, '˔');
				try
				{
					flag = !SmallKeyTables.initialized;
					if (flag)
					{
						SymbolCoder.QS(SmallKeyTables.seedPair);
						SymbolCoder.Al(ref SmallKeyTables.seedWriter, SmallKeyTables.seedPair);
						SymbolCoder.Hk(ref SmallKeyTables.seedCodec, SmallKeyTables.seedWriter);
						SmallKeyTables.initialized = true;
					}
				}
				finally
				{
					TimedLockHelper.ExitLock<object>(obj, 501, 'ǻ');
				}
			}
		}

		public static void EnsureTables()
		{
			bool flag = SmallKeyTables.Tables != null && SmallKeyTables.Tables.Length != 0;
			if (!flag)
			{
				object obj;
				HmacMd5.ReleaseResources<object>(obj = SmallKeyTables.tablesLock, 865, '͇');
				try
				{
					flag = SmallKeyTables.Tables != null && SmallKeyTables.Tables.Length != 0;
					if (!flag)
					{
						SmallKeyTables.TableBits = 5;
						SmallKeyTables.Tables = SmallKeyTables.CreateTables(SmallKeyTables.TableBits);
					}
				}
				finally
				{
					TimedLockHelper.ExitLock<object>(obj, 113, '\u007F');
				}
			}
		}

		/// <summary>
		/// Entry 0 comes from the seed. Entry 1 comes from AJ of the once-QQ-stepped value with
		/// entry 0's point, and each later entry applies AJ with step, the stepped value captured
		/// before entry 1. With bits 0, only entry 0 is made. seedCodec is read here, so
		/// EnsureSeeds should run first.
		/// </summary>
		public static CertificateInfo[] CreateTables(int bits)
		{
			TextCodec2 current = new TextCodec2();
			CertificateHolder step = new CertificateHolder();
			CertificateHolder point = new CertificateHolder();
			RecordSet record = new RecordSet();
			int num;
			CertificateInfo[] tables = new CertificateInfo[1 << bits];
			for (num = 0; num < tables.Length; num++)
			{
				tables[num] = new CertificateInfo();
			}
			RecordSet[] records = new RecordSet[1 << bits];
			RecordSet[] inverses = new RecordSet[1 << bits];
			SymbolCoder.Au(ref current, SmallKeyTables.seedCodec);
			SymbolCoder.HS(ref point, current);
			SymbolCoder.R(ref records[0], point.Record);
			SymbolCoder.Ax(ref tables[0], point.Certificate);
			bool flag = bits > 0;
			if (flag)
			{
				SymbolCoder.QQ(current);
				SymbolCoder.HS(ref step, current);
				SymbolCoder.AJ(ref current, point);
				SymbolCoder.HS(ref point, current);
				SymbolCoder.R(ref records[1], point.Record);
				SymbolCoder.Ax(ref tables[1], point.Certificate);
				// The remaining entries 2 through 2^bits - 1 are filled here.
				for (num = 2; num < 1 << bits; num++)
				{
					SymbolCoder.AJ(ref current, step);
					SymbolCoder.HS(ref point, current);
					SymbolCoder.R(ref records[num], point.Record);
					SymbolCoder.Ax(ref tables[num], point.Certificate);
				}
			}
			// xi fills inverses from all records in one call, before the per-entry pass uses them.
			SymbolCoder.xi(ref inverses, records, 1 << bits);
			for (num = 0; num < 1 << bits; num++)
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
			return tables;
		}

		/// <summary>
		/// Set to 5 by EnsureTables just before the tables are built.
		/// </summary>
		public static int TableBits;

		public static CertificateInfo[] Tables;

		private static RecordPair seedPair = new RecordPair();

		private static LogWriter seedWriter = new LogWriter();

		private static TextCodec2 seedCodec = new TextCodec2();

		private static bool initialized = false;

		private static object seedsLock = new object();

		private static object tablesLock = new object();
	}
}
