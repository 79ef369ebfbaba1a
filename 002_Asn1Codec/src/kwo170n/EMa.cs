/*
 * Static helpers around EXj status calls, plus two state loops that act on a web request. X calls
 * GetResponse only when its check and seed match, and otherwise returns null. Y sets
 * ReadWriteTimeout only when check, seed and the pass counter match. In both loops, the pass
 * counter and the table lookups decide the next state.
 */
using System.Net;

namespace kwo170n
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMa
    {
        public static string v()
        {
            return (string)EXj.C();
        }

        public static int O()
        {
            return EXj.T();
        }

        public static bool f(ref Eun value)
        {
            return EXj.C(ref value);
        }

        public static bool a(ref Eun value, ref ECM info)
        {
            return EXj.w(ref value, ref info);
        }

        public static int g()
        {
            return EXj.X();
        }

        public static bool u()
        {
            return EXj.S();
        }

        /// <summary>
        /// Starts in state 6, which falls to the default case: pass is reset and the next state is
        /// read from startTable. The loop ends only when state reaches 8.
        /// </summary>
        internal static void Y<T>(T request, int timeout, int check, char seed) where T : HttpWebRequest
        {
            byte[] startTable = wF.y;
            byte[] stepTable = ETd.gW.DI;
            int pass = 0;
            int state = 6;
            while (state != 8)
            {
                switch (state)
                {
                    case 5:
                        // Example: if seed ^ check is 60, the test reduces to pass == 0 and holds
                        // only before pass is first incremented. Otherwise control goes through
                        // states 2 and 7 without touching the request.
                        state = (((seed ^ check) - 60) ^ pass) == 0 ? 3 : 2;
                        break;
                    case 2:
                        state = 7;
                        break;
                    case 0:
                        state = stepTable[10] - 143;
                        break;
                    case 1:
                    case 3:
                    case 4:
                    case 7:
                        if (state == 3)
                        {
                            // ReadWriteTimeout is in milliseconds. This is the only place the
                            // request is changed.
                            request.ReadWriteTimeout = timeout;
                        }
                        pass++;
                        state = stepTable[10] - 143;
                        break;
                    default:
                        pass = 0;
                        state = startTable[16];
                        break;
                }
            }
        }

        internal static WebResponse X<T>(T request, int check, char seed) where T : WebRequest
        {
            char[] stepTable = nXQ.DK;
            object response = null;
            int pass = 0;
            int state = 0;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        // At the start pass is 0, so GetResponse runs only when check ^ seed
                        // equals 82. Otherwise states 1 and 11 return null.
                        state = (((check ^ seed) - 82) ^ pass) == 0 ? 2 : 1;
                        break;
                    case 1:
                        response = null;
                        state = 11;
                        break;
                    case 2:
                        // Exceptions from GetResponse, such as WebException, are not caught here
                        // and reach the caller.
                        response = request.GetResponse();
                        state = stepTable[267] - 57750;
                        break;
                    case 5:
                    case 7:
                    case 9:
                        state = 0;
                        break;
                    case 6:
                    case 8:
                    case 10:
                        return (WebResponse)response;
                    case 11:
                        pass++;
                        return (WebResponse)response;
                    default:
                        pass = 0;
                        state = 0;
                        break;
                }
            }
        }
    }
}
