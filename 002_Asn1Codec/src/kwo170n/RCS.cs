/*
 * Fills arrays with one value, either whole or over an index range, and computes a double from b
 * through a loop-driven state machine. The path is chosen by c, e and a round counter. Several
 * next states come from entries of shared static tables, so the branch F takes depends on those
 * tables as well as on its arguments.
 */
namespace kwo170n {
    using System;

    internal sealed class RCS {
        public static void E<L>(L[] b, L c) {
            var j = 0;
            while (j < b.Length) {
                b[j] = c;
                ++j;
            } // while
        } // Fill

        /// <summary>
        /// Writes h from b[c] up to but not including b[e]; when c &gt;= e nothing is written, and
        /// an index outside b throws IndexOutOfRangeException.
        /// </summary>
        internal static void f<A>(A[] b, int c, int e, A h) {
            while (c < e) {
                b[c] = h;
                ++c;
            } // while
        } // Fill

        public RCS() {
        } // RCS

        internal static double F(double b, char c, int e) {
            // Stays 0.0 if a returning state is reached before any branch assigns it.
            double result = default(double);
            int round = 0;
            int state = 0;
            char[] first = Rgd.DG;
            byte[] second = execmodel.SourcePath.Q;
            int[] third = SaslPlainMechanism.S;
            char[] fourth = nBY.o;
            char[] fifth = nnu.DF;
            char[] sixth = npL.P;

            while (true) {
                switch (state) {
                    case 0:
                        round = 0;
                        state = 6;
                        break;
                    case 1:
                        round++;
                        int numerator = 579;
                        int offset = 46;
                        // 579 / 3 - 46 is 147, so this test is false and each pass through case 1
                        // goes to state 11, which returns.
                        if (193 < numerator / 3 - offset) {
                            state = sixth[147] - 50129;
                        } else {
                            state = 11;
                        }
                        break;
                    case 2:
                        result = 0.8921042743783799;
                        state = fourth[103] - 9952;
                        break;
                    case 4:
                        result = Math.Log10(b);
                        state = 1;
                        break;
                    case 6:
                        int next;
                        // Subtraction binds tighter than XOR, so this is ((e ^ c) - 109) ^ round;
                        // with round 0, a selector of 0 needs e ^ c to equal 109 and leads to the
                        // Math.Floor branch.
                        switch ((e ^ c) - 109 ^ round) {
                            case 0:
                                next = 10;
                                break;
                            case 1:
                                next = third[86] - 55414;
                                break;
                            default:
                                next = second[111] - 228;
                                break;
                        }
                        state = next;
                        break;
                    case 7:
                    case 11:
                        return result;
                    case 8:
                        state = fourth[103] - 9952;
                        break;
                    case 9:
                        state = 6;
                        break;
                    case 10:
                        result = Math.Floor(b);
                        state = fifth[231] - 56108;
                        break;
                    default:
                        // A value minus itself is 0, so any unlisted state restarts the machine at
                        // state 0, which resets round.
                        state = first[132] - first[132];
                        break;
                }
            }
        }
    } // RCS
} // kwo170n
