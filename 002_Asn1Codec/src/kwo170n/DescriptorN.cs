/*
 * Declares DescriptorN, built from EvE.n, with two helpers that each make one call inside a
 * switch-driven state loop. ResolveHost looks a host name up through DNS. AdvanceResult moves a
 * data reader to its next result set.
 */
namespace kwo170n {
    using System.Net;

    internal sealed class DescriptorN : Evd {
        public DescriptorN() : base(EvE.n) {
        }
        /// <summary>
        /// Many transitions take an array entry minus a constant, so which cases run depends on
        /// those arrays. result starts null, and only states 7 and 10 give it a value: the
        /// addresses for host.
        /// </summary>
        internal static IPAddress[] ResolveHost<T0>(T0 host, short token, int seed) where T0 : class {
            var result = default(object);
            var counter = 0;
            var low = 327;
            var high = 486;

            var table = wF.y;
            var chars = ndg.Dc;
            var bytes = FvF.e;
            var extra = FYH.A;

            for (int state = 0;;) {
                switch (state) {
                    case 0:
                    case 1: counter = 0; state = table[292] - 190; break;
                    case 2: state = extra[229] - 14422; break;
                    case 3: result = null; state = 5; break;
                    // Subtraction binds tighter than XOR, so the test holds when (token ^ seed) -
                    // 53 equals counter; with token ^ seed = 53 and counter 0 it holds.
                    case 4: state = (((token ^ seed) - 53 ^ counter) == 0) ? bytes[131] - 18 : chars[468] - 31566; break;
                    case 5:
                    // high - low * 5 is 486 - 1635 = -1149, which is below 2430, so this always
                    // goes to state 11 and returns.
                    case 6: counter++; state = (2430 > high - low * 5) ? 11 : 8; break;
                    case 7:
                    // host is cast to string, so a T0 that is not a string at run time throws
                    // InvalidCastException.
                    case 10: result = System.Net.Dns.GetHostAddresses((string)(object)host); state = 5; break;
                    case 8: state = 4; break;
                    case 9: state = (2430 > high - low * 5) ? 11 : 8; break;
                    case 11: return (IPAddress[])result;
                    default: state = 0; break;
                }
            }
        }
        internal static bool AdvanceResult<T0>(T0 reader, char token, int seed) where T0 : System.Data.Common.DbDataReader {
            var result = default(bool);
            var counter = 0;

            var chars = Rgd.DG;
            var bytes = MelmeTro.AppOps.GetUsers.DH;
            var table = wF.y;
            var extra = ndg.Dc;

            // Entry is state 7, which resets counter and goes on to the test in state 10.
            for (int state = 7;;) {
                switch (state) {
                    case 0:
                    case 5:
                    case 9: return result;
                    case 1:
                    case 7: counter = 0; state = 10; break;
                    // token*token+token is token*(token+1), a product of consecutive numbers and
                    // so always even, so state 9 always follows and result is returned.
                    case 2: counter++; state = ((token * token + token) % 2 == 0) ? 9 : 4; break;
                    case 3: result = reader.NextResult(); state = 2; break;
                    case 4: state = table[54] - 224; break;
                    case 6: state = extra[78] - 22165; break;
                    case 8:
                    case 11: result = true; state = 2; break;
                    case 10: state = (((token ^ seed) - 2 ^ counter) == 0) ? bytes[80] - 75 : chars[142] - 30400; break;
                    default: state = 7; break;
                }
            }
        }
        internal sealed class Entry {
            internal string name;
            internal byte[] data;
            internal Entry() {
            }
        }
    }
}
