/*
 * Holds two static helpers that each run a step-switch loop. M calls RemoveRange on an ArrayList
 * and h assigns a connection string, each only on a path gated by the key and check arguments,
 * with further steps read from static tables. Both helpers also write one element of a shared
 * static table as they run.
 */
namespace kwo170n
{
    internal sealed class RZM : RuQ
    {
        public RZM(object ab, object ac) : base(ab, ac, 10) { }

        internal static void M<T0>(T0 list, int index, int count, short key, int check) where T0 : System.Collections.ArrayList
        {
            int round = 0, dividend = 0, offset = 0;
            char[] first = npL.P;
            char[] second = nXQ.DK;
            char[] third = nBY.o;
            int step = 0;
            while (true)
            {
                switch (step)
                {
                    case 3:
                    case 8:
                        return;
                    case 5:
                        step = second[444] - 61408;
                        break;
                    case 6:
                        {
                            int mask = (check ^ key) - 99;
                            // This writes a shared static table on every pass through step 6,
                            // whether or not the removal happens. Since + binds tighter than &,
                            // the element becomes (element + count) & 56.
                            FYH.A[28] = (char)(FYH.A[28] + count & 56);
                            step = (mask ^ round) == 0 ? 7 : 5;
                            break;
                        }
                    case 1:
                    case 2:
                    case 4:
                    case 7:
                        if (step == 7)
                        {
                            list.RemoveRange(index, count);
                        }

                        if (step != 4)
                        {
                            round++;
                            dividend = 2739;
                            offset = 170;
                        }

                        // Every pass through this group ends the method. With dividend 2739 and
                        // offset 170 the test is 913 < 913 - 170 = 743, which is false. On step 4
                        // both values are still 0, so the test is 913 < 0. Either way step becomes
                        // 8, and case 8 returns.
                        step = 913 < dividend / 3 - offset ? third[178] - 36681 : 8;
                        break;
                    default:
                        round = 0;
                        step = first[279] - 422;
                        break;
                }
            }
        }

        /// <summary>
        /// The loop starts at step 9, which hits default: round is reset and step 7 tests ((check ^
        /// key) - 113) ^ 0. So the assignment is reached at once only when check ^ key equals 113;
        /// otherwise the next step comes from table e.
        /// </summary>
        internal static void h<T0, T1>(T1 builder, T0 value, short key, short check) where T0 : class where T1 : System.Data.Common.DbConnectionStringBuilder
        {
            int round = 0;
            byte[] first = FvF.e;
            byte[] second = Mj.Du;
            char[] third = nBY.o;
            int step = 9;
            while (true)
            {
                switch (step)
                {
                    case 0:
                        return;
                    case 2:
                        step = second[159] * 2;
                        break;
                    case 6:
                        step = 7;
                        break;
                    case 7:
                        step = ((check ^ key) - 113 ^ round) == 0 ? 5 : first[18] - 124;
                        break;
                    case 1:
                    case 3:
                    case 4:
                    case 5:
                    case 8:
                        if (step >= 3 && step <= 5)
                        {
                            builder.ConnectionString = (string)(object)value;
                        }

                        round++;
                        Mj.Du[62] = (byte)(Mj.Du[62] & check & 116);
                        // check * check + check equals check times (check + 1), a product of
                        // consecutive integers, so it is always even. A short cannot overflow int
                        // here. So this always takes the table branch and never step 6.
                        step = (check * check + check) % 2 == 0 ? third[56] - 39003 : 6;
                        break;
                    default:
                        round = 0;
                        step = 7;
                        break;
                }
            }
        }
    }
}
