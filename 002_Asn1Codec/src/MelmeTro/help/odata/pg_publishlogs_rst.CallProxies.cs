using System;

namespace MelmeTro.help.odata
{
    internal sealed partial class pg_publishlogs_rst
    {
        internal static System.Collections.Specialized.NameValueCollection GetCookieValues<T0>(object cookie, int key1, int key2) {
            return ((System.Web.HttpCookie)cookie).Values;
        }

        /// <summary>
        /// The last two parameters are never used, and the call is passed straight through with the
        /// handle and result by reference.
        /// </summary>
        internal static void UpdateSocketQos<T0, T1>(T1 target, T0 source, ref IntPtr handle, short flags, ref int result, short key1, char key2) where T0 : System.Net.Sockets.Socket where T1 : System.Net.Sockets.Socket {
          nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(target, source, ref handle, flags, ref result);
        }
    }
}
