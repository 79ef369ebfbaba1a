/*
 * Provides a mode-0 RuQ variant and two static helpers, each built as a switch loop over a state
 * number. T releases unmanaged memory with Marshal.FreeHGlobal. x narrows a long to an int. In
 * both helpers the path is chosen by key, seed and a round counter, and the nested aju class holds
 * a single reference.
 */
namespace kwo170n
{
    internal sealed class RuB : RuQ
    {
        public RuB(object ab, object ac) : base(ab, ac, 0)
        {
            
        }
        /// <summary>
        /// Frees handle exactly once when key XOR seed equals 24 and otherwise returns without
        /// freeing. For example, key 30 and seed 6 give 30 ^ 6 = 24, so the first check moves to
        /// the FreeHGlobal state.
        /// </summary>
        internal static void T(nint handle, char seed, int key)
        {
            int round = 0;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 6:
                        state = 7;
                        break;
                    case 1:
                        return;
                    case 3:
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
                        round++;
                        // seed * seed + seed equals seed times (seed + 1), a product of two
                        // consecutive integers, so it is always even; int wraparound keeps the
                        // parity. This step therefore always moves to state 1 and returns.
                        state = (seed * seed + seed) % 2 == 0 ? 1 : 8;
                        break;
                    case 4:
                    case 7:
                        round++;
                        state = (seed * seed + seed) % 2 == 0 ? 1 : 8;
                        break;
                    case 5:
                        // Subtraction binds tighter than ^, so this is ((key ^ seed) - 24) ^
                        // round. Round is still 0 here, so only the XOR of key and seed decides
                        // the branch.
                        state = ((key ^ seed) - 24 ^ round) == 0 ? 3 : 6;
                        break;
                    case 8:
                        state = 5;
                        break;
                    default:
                        round = 0;
                        state = 5;
                        break;
                }
            }
        }
        /// <summary>
        /// When key XOR seed equals 116 on the first check, value goes through Convert.ToInt32,
        /// which throws OverflowException outside the int range. Other branches take their next
        /// state from entries of shared static arrays.
        /// </summary>
        internal static int x(long value, short seed, int key)
        {
            int result = 0;
            char[] tableA = nXQ.DK;
            int[] tableB = SaslPlainMechanism.S;
            byte[] tableC = ETd.gW.DI;
            int round = 0;
            int state = 7;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        result = 10;
                        state = 10;
                        break;
                    case 1:
                    case 6:
                        // Every return through this state also rewrites entry 438 of the shared
                        // Rgd.DG array, so calling x changes static data that other code reads.
                        Rgd.DG[438] = (char)((uint)Rgd.DG[438] - (uint)MelmeTro.AppOps.GetUsers.DH[20] & 233u);
                        return result;
                    case 2:
                    case 8:
                    case 11:
                        state = 7;
                        break;
                    case 3:
                        round = 0;
                        state = 7;
                        break;
                    case 5:
                    case 9:
                        result = System.Convert.ToInt32(value);
                        state = tableC[47] - 155;
                        break;
                    case 7:
                        state = ((key ^ seed) - 116 ^ round) == 0 ? 9 : tableB[186] - 1068;
                        break;
                    case 10:
                        round++;
                        // As in T, seed * seed + seed is always even, so this always moves to
                        // state 1 and returns.
                        state = (seed * seed + seed) % 2 == 0 ? 1 : 8;
                        break;
                    default:
                        state = tableA[113] - 41397;
                        break;
                }
            }
        }
        internal sealed class aju
        {
            internal iu A;
            internal aju()
            {
            }
        }
    }
}
