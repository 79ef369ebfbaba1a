/*
 * Builds a RuQ in mode 1 and then calls u with 448. The static helper h reads one array element
 * through Array.GetValue inside a state loop whose path depends on key, seed and a round counter,
 * and another path leaves the result null.
 */
namespace kwo170n
{
    internal sealed class RuO : RuQ
    {
        public RuO(object ab, object ac) : base(ab, ac, 1)
        {
            // u(448) runs after the base constructor has completed, so it acts on a fully
            // initialised base object.
            u(448);
        }
        /// <summary>
        /// When key XOR seed equals 16 on the first check, the next state comes from tableB. State
        /// 1 reads with GetValue, which throws IndexOutOfRangeException for an index outside the
        /// array and ArgumentException for a multi-dimensional array. States 3 and 9 set the result
        /// to null.
        /// </summary>
        internal static object h<T0>(T0 array, int index, short seed, char key) where T0 : System.Array
        {
            object result = null;
            int parity = 0;
            byte[] tableA = Mj.Du;
            byte[] tableB = execmodel.SourcePath.Q;
            byte[] tableC = nYd.t;
            char[] tableD = nnu.DF;
            byte[] tableE = MelmeTro.AppOps.GetUsers.DH;
            char[] tableF = npL.P;
            int round = 0;
            int state = 4;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 11:
                        return result;
                    case 1:
                        result = array.GetValue(index);
                        state = 7;
                        break;
                    case 2:
                        state = parity % 2 != 0 ? tableC[413] - 84 : tableE[10] - 200;
                        break;
                    case 3:
                    case 9:
                        result = null;
                        state = tableC[65] - 137;
                        break;
                    case 4:
                        state = ((key ^ seed) - 16 ^ round) == 0 ? tableB[105] - 30 : tableA[475] - 138;
                        break;
                    case 5:
                        state = tableF[368] - 23705;
                        break;
                    case 6:
                        round = 0;
                        state = 4;
                        break;
                    case 7:
                        round++;
                        // seed * seed + seed multiplies consecutive integers, so parity is always
                        // even. For a short seed the value fits in an int, since 32768 squared is
                        // 1073741824.
                        parity = seed * seed;
                        parity = seed + parity;
                        state = tableD[394] - 13644;
                        break;
                    case 10:
                        parity = seed * seed;
                        parity = seed + parity;
                        state = tableD[394] - 13644;
                        break;
                    default:
                        state = 6;
                        break;
                }
            }
        }
    }
}
