/*
 * Declares an abstract base with one abstract byte-array member and a protected constructor, plus
 * two static helpers that each run a switch-driven state loop. R yields either the connection's
 * Database value or null, and F yields either the passed value or the parameter collection's
 * Count. Which one comes back depends on the key test in each loop, a step counter and entries
 * read from shared tables.
 */
namespace kwo170n
{
    abstract class RnL
    {
        public abstract byte[] Yx(byte[] key, int length);
        protected RnL() { }

        /// <summary>
        /// The loop leaves only through case 4, which returns whatever result holds at that point
        /// as a string.
        /// </summary>
        static internal string R<T>(T connection, short factor, int key) where T : System.Data.Common.DbConnection
        {
            object result = default;
            int square = default;
            int counter, state;
            char[] table1 = npL.P;
            byte[] table2 = wF.y;
            char[] table3 = nXQ.DK;
            char[] table4 = Rgd.DG;

            counter = 0;
            state = table2[177] - 85;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 1:
                    case 3:
                        counter++;
                        // The sum is factor * (factor + 1), a product of two consecutive integers,
                        // so it is always even and fits in an int for any short. For example,
                        // factor 5 gives 25 + 5 = 30, so case 11 always moves to state 4.
                        square = factor * factor;
                        square = factor + square;
                        state = 11;
                        break;

                    case 2:
                        result = null;
                        state = table2[90] - 102;
                        break;

                    case 4:
                        return result as string;

                    case 5:
                    case 10:
                        // Subtraction binds tighter than ^, so this matches only when (key ^
                        // factor) - 55 equals counter. For example, key 60 and factor 3 give 63 -
                        // 55 = 8, so counter must be 8.
                        state = ((key ^ factor) - 55 ^ counter) == 0 ? 8 : 2;
                        break;

                    case 7:
                        counter = 0;
                        state = table2[177] - 85;
                        break;

                    case 8:
                        // Database is read only on this path; the other branch goes to case 2,
                        // which sets result to null.
                        result = connection.Database;
                        state = table3[407] - 10550;
                        break;

                    case 9:
                        state = 5;
                        break;

                    case 11:
                        state = square % 2 != 0 ? table4[200] - 19123 : 4;
                        break;

                    default:
                        state = table1[325] - 6769;
                        break;
                }
            }
        }

        static internal int F<T>(T parameters, int value, short key) where T : System.Data.Common.DbParameterCollection
        {
            int result = default, dividend = default;
            int counter, divisor, state;
            byte[] table1 = wF.y;
            byte[] table2 = nYd.t;
            char[] table3 = nXQ.DK;

            counter = 0;
            state = table1[16];
            while (true)
            {
                switch (state)
                {
                    case 0:
                        // Case 0 seeds result with the passed value, so F returns value unless
                        // case 8 has replaced it first.
                        result = value;
                        state = 10;
                        break;

                    case 1:
                    case 10:
                        counter++;
                        dividend = 2583;
                        divisor = 247;
                        // 2583 / 3 = 861 and 861 - 247 = 614, so 861 < 614 is false and the next
                        // state always comes from table3.
                        state = 861 < dividend / 3 - divisor ? 5 : table3[284] - 21183;
                        break;

                    case 2:
                        return result;

                    case 3:
                    case 5:
                        // As in R, this matches only when (key ^ value) - 13 equals counter, and
                        // then case 8 swaps result for parameters.Count.
                        state = ((key ^ value) - 13 ^ counter) == 0 ? 8 : table2[554] - 201;
                        break;

                    case 4:
                        counter = 0;
                        state = table1[16];
                        break;

                    case 6:
                        state = 5;
                        break;

                    case 7:
                        divisor = 247;
                        state = 861 < dividend / 3 - divisor ? 5 : table3[284] - 21183;
                        break;

                    case 8:
                        result = parameters.Count;
                        state = 10;
                        break;

                    default:
                        state = 4;
                        break;
                }
            }
        }
    }
}
