using System.Net.Sockets;
using System.Net.Security;

using System.Threading;
using System.Windows.Forms;

namespace Asn1Codec
{
  internal sealed class ConnectionSetup : MatchAt
  {
    public ConnectionSetup(string keyName, EcPoint publicPoint, BigNumber2 privateScalar, string curveName)
    {
      // The key name is normalized before storing, so lookups should use the normalized form.
      KeyName = MatchAt.NormalizeName(keyName);
      this.PublicPoint = publicPoint;
      PrivateScalar = privateScalar;
      SetCurveName(curveName);
		}

		/// <summary>
		/// Returns false if the timeout elapses. The caller must already hold target's monitor
		/// lock.
		/// </summary>
		internal static bool WaitForSignal<T0>(T0 target, int timeout, short key, short salt) {
			return System.Threading.Monitor.Wait((object)target, timeout);
		}
	}
}
