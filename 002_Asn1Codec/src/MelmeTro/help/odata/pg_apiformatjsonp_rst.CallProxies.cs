using System;

namespace MelmeTro.help.odata {
  internal sealed partial class pg_apiformatjsonp_rst {
    /// <summary>
    /// Forwards the socket, peer, endpoint, handle, priority, result and flags to
    /// NSSystem.UpdateQOS. The two char parameters are not passed on. The handle and result are
    /// passed by reference, so changes made by the callee reach the caller.
    /// </summary>
    internal static void UpdateQualityOfService<T0, T1, T2>(T1 socket, T0 peer, T2 endPoint, ref IntPtr handle, short priority, ref int result, int flags, char first, char second) where T0 : System.Net.Sockets.Socket where T1 : System.Net.Sockets.Socket where T2 : System.Net.EndPoint {
      nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, peer, endPoint, ref handle, priority, ref result, flags);
    }
  }
}
