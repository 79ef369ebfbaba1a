/*
 * Base class whose empty virtual IEventSink2 handlers let a subclass override only the events it
 * needs. It also holds three internal static helpers: one returns a socket's remote endpoint, one
 * sets a property by reflection, and one reads a public key algorithm name.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
  #region EventSinkBase
  public abstract class EventSinkBase : IEventSink2
  {
    public virtual void OnLogMessage(int StatusCode, string Description)
    {
    }

    public virtual void OnStatusChanged(string Description, string TypeName, int ErrorCode)
    {
    }

    public virtual void OnNotify(string EventName, string EventMessage)
    {
    }

    internal static EndPoint GetRemoteEndPoint<T>(T socket, int seed, char key) where T : Socket
    {
      return socket.RemoteEndPoint;
    }

    internal static void SetPropertyValue<T0, T1, T2>(T2 property, T0 target, T1 value, object[] index, short seed, int key) where T2 : System.Reflection.PropertyInfo
    {
      property.SetValue((object)target, (object)value, index);
    }

    internal static string GetPublicKeyAlgorithmName(IntPtr handle, short seed, int key)
    {
      // The as cast yields null if GetPublicKeyAlgorithm returns anything other than a string.
      return nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyAlgorithm(handle) as string;
    }
  }
  #endregion
}
