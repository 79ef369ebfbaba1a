/*
 * Builds a process-wide lookup table from a generator value, created lazily with double-checked
 * locking, using one lock for setup and another for the table. EnsureInitialized fills
 * curveConstants, then generatorSource, then generator, in that order. EnsureTable then builds a
 * table with a 5-bit window. BuildTable reads generator, which only EnsureInitialized fills, so
 * EnsureInitialized is expected to run first. BuildTable computes the entries and hands their
 * factors together to vc. It then combines each computed entry's t, f and P fields with the
 * matching element of inverses through vI and O.
 */
namespace kwo170n {
	internal sealed class BasePointTable {
		public static RkH[] Table;
		public static int WindowBits;
		BasePointTable() {}
		
		public static void EnsureInitialized() {
			if(!initialized)
				lock(initLock) {
					if(!initialized) {
						EZi.aJ(curveConstants);
						EZi.Kc(ref generatorSource, curveConstants);
						EZi.Eb(ref generator, generatorSource);
						initialized = true;
					}
				}
		}
		
		/// <summary>
		/// Table is rebuilt only while it is null or empty. The second check inside the lock keeps
		/// two racing callers from both building it.
		/// </summary>
		public static void EnsureTable() {
			if(Table == null || Table.Length == 0)
				lock(tableLock) {
					if(Table == null || Table.Length == 0) {
						WindowBits = 5;
						Table = BuildTable(WindowBits);
					}
				}
		}
		
		public static RkH[] BuildTable(int bits) {
			RkL point = new RkL();
			Rkp step = new Rkp();
			Rkp current = new Rkp();
			Rkg value = new Rkg();
			int index;
			RkH[] table = new RkH[1 << bits];
			for(index = 0; index < table.Length; index++)
				table[index] = new RkH();
			Rkg[] factors = new Rkg[1 << bits];
			Rkg[] inverses = new Rkg[1 << bits];
			EZi.Ku(ref point, generator);
			EZi.EK(ref current, point);
			EZi.lZ(ref factors[0], current.K);
			EZi.KQ(ref table[0], current.j);
			if(bits > 0) {
				EZi.af(point);
				EZi.EK(ref step, point);
				EZi.Ks(ref point, current);
				EZi.EK(ref current, point);
				EZi.lZ(ref factors[1], current.K);
				EZi.KQ(ref table[1], current.j);
				// Each pass applies step once more to the running point. For 5 bits this covers
				// indices 2 to 16, so 17 of the 32 entries are computed and the other 15 stay as
				// constructed.
				for(index = 2; index <= 1 << (bits - 1); index++) {
					EZi.Ks(ref point, step);
					EZi.EK(ref current, point);
					EZi.lZ(ref factors[index], current.K);
					EZi.KQ(ref table[index], current.j);
				}
			}
			EZi.vc(ref inverses, factors, 1 << bits);
			// The bound matches the entries filled above. With bits set to 0, the shift count -1
			// is masked to 31, so the bound is int.MinValue and the loop does not run.
			for(index = 0; index <= 1 << (bits - 1); index++) {
				EZi.vI(ref value, table[index].t, inverses[index]);
				EZi.O(ref value);
				EZi.lZ(ref table[index].t, value);
				EZi.vI(ref value, table[index].f, inverses[index]);
				EZi.O(ref value);
				EZi.lZ(ref table[index].f, value);
				EZi.vI(ref value, table[index].P, inverses[index]);
				EZi.O(ref value);
				EZi.lZ(ref table[index].P, value);
			}
			return table;
		}
		static Rkd curveConstants = new Rkd();
		static Rkv generatorSource = new Rkv();
		static RkL generator = new RkL();
		static bool initialized = false;
		static object initLock = new object();
		static object tableLock = new object();
	}
}
