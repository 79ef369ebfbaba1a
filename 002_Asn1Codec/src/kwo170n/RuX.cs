/*
 * Constructs a RuQ in mode 2 and adds three static helpers, each a switch loop gated by key, seed
 * and a round counter. x either unescapes a URI-encoded string or takes its path root, y formats
 * an int in a given base, and k sends a datagram with Socket.SendTo. In each helper, the
 * comparison of key XOR seed against a constant picks the working path, and other outcomes lead to
 * fallbacks such as null in x or 10 in k.
 */
namespace kwo170n
{
    internal sealed class RuX : RuQ
    {
        public RuX(object ab, object ac) : base(ab, ac, 2)
        {
        }
        /// <summary>
        /// check is 0 when key XOR seed is 99 and 1 when it is 100, because round is 0 on the first
        /// pass. Each of those takes its next state from tableA, and any other value sets the
        /// result to null. The cast to string throws InvalidCastException when path is a non-string
        /// object.
        /// </summary>
        internal static string x<T0>(T0 path, short seed, int key) where T0 : class
        {
            string result = null;
            int dividend, offset, check;
            char[] tableA = FYH.A;
            char[] tableB = nnu.DF;
            byte[] tableC = FvF.e;
            int round = 0;
            int state = 1;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        result = null;
                        state = 10;
                        break;
                    case 1:
                        check = (key ^ seed) - 99 ^ round;
                        state = check == 0 ? tableA[153] - 15248 : check == 1 ? tableA[10] - 56742 : 0;
                        break;
                    case 2:
                    case 6:
                        round = 0;
                        state = 1;
                        break;
                    case 3:
                        result = System.Uri.UnescapeDataString((string)(object)path);
                        state = 10;
                        break;
                    case 5:
                    case 10:
                        round++;
                        dividend = 195;
                        offset = 64;
                        // 195 / 3 is 65 and 65 - 64 is 1, so 65 < 1 is false and the next state
                        // always comes from tableB.
                        state = 65 < dividend / 3 - offset ? 1 : tableB[349] - 52416;
                        break;
                    case 7:
                    case 9:
                        return result;
                    case 8:
                        result = System.IO.Path.GetPathRoot((string)(object)path);
                        state = 10;
                        break;
                    case 11:
                        state = tableC[55] - 0;
                        break;
                    default:
                        state = 2;
                        break;
                }
            }
        }
        /// <summary>
        /// Convert.ToString(int, int) accepts only bases 2, 8, 10 and 16 and throws
        /// ArgumentException for any other toBase. The conversion state is chosen when ((seed ^
        /// key) - 41) ^ round is zero, which for round 0 means seed XOR key equals 41.
        /// </summary>
        internal static string y(int value, int toBase, char key, int seed)
        {
            string result = null;
            int first, second;
            char[] tableA = FYH.A;
            char[] tableB = ndg.Dc;
            byte[] tableC = Mj.Du;
            byte[] tableD = MelmeTro.AppOps.GetUsers.DH;
            int round = 0;
            int state = tableA[265] - 19550;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 5:
                        result = System.Convert.ToString(value, toBase);
                        state = tableC[159];
                        break;
                    case 2:
                        result = null;
                        state = tableB[586] - 8181;
                        break;
                    case 3:
                    case 8:
                        state = ((seed ^ key) - 41 ^ round) == 0 ? 0 : tableB[305] - 6397;
                        break;
                    case 4:
                        round++;
                        first = 376;
                        second = 395;
                        // second - first * 2 is 395 - 752 = -357, so 790 > -357 is true and this
                        // state always moves to 9 and returns the current result.
                        state = 790 > second - first * 2 ? 9 : tableD[151] - 215;
                        break;
                    case 6:
                        round = 0;
                        state = tableA[265] - 19550;
                        break;
                    case 7:
                    case 10:
                        state = 8;
                        break;
                    case 9:
                        return result;
                    case 11:
                        state = tableB[586] - 8181;
                        break;
                    default:
                        state = 6;
                        break;
                }
            }
        }
        /// <summary>
        /// With key XOR seed equal to 84, the datagram is sent once and SendTo's byte count is
        /// returned. Any other pair skips the send and returns 10 after one pass through state 5.
        /// </summary>
        internal static int k<T0, T1>(T0 socket, byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, T1 remoteEP, char key, char seed) where T0 : System.Net.Sockets.Socket where T1 : System.Net.EndPoint
        {
            int result = 0;
            int first, second;
            char[] table = npL.P;
            int round = 0;
            int state = 4;
            while (true)
            {
                switch (state)
                {
                    case 1:
                    case 3:
                        round = 0;
                        state = 4;
                        break;
                    case 2:
                        result = socket.SendTo(buffer, offset, size, flags, remoteEP);
                        state = 5;
                        break;
                    case 4:
                        state = ((key ^ seed) - 84 ^ round) == 0 ? 2 : 10;
                        break;
                    case 5:
                    case 7:
                        round++;
                        first = 2852;
                        second = 346;
                        // 2852 / 4 is 713 and 713 - 346 is 367, so 713 < 367 is false and the loop
                        // ends at state 8 without sending again.
                        state = 713 < first / 4 - second ? 4 : 8;
                        break;
                    case 6:
                        state = 4;
                        break;
                    case 8:
                        return result;
                    case 9:
                    case 10:
                        result = 10;
                        state = 5;
                        break;
                    default:
                        state = table[451] - 24641;
                        break;
                }
            }
        }
    }
}
