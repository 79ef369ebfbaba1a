/*
 * Declares a public ten-callback contract: five report an int code with a description,
 * OnSessionStarted carries connection strings and integers plus an int array, and OnDataReceived
 * passes a byte range with naming and flag values.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
  public interface Asn1Value
  {
    void OnStatusChanged(int code, string description);
    void OnErrorReported(string name, int code, string description);
    void OnWarningRaised(int code, string description);
    void OnInfoReported(int code, string description);
    void OnSessionStarted(string name, string host, string user, string type, int port, int timeout, int flags, string description, int[] values);
    void OnRequestCompleted(string name, int code, int count, string description);
    void OnDataReceived(int id, byte[] data, int offset, int length, string name, string type, int flags);
    void OnReset();
    /// <summary>
    /// The parameter list matches AlertSinkBase.Authorize and SinkBase.OnDataReceived; accept is an
    /// array, so an implementation can set an element the caller reads after the call.
    /// </summary>
    void OnFileReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnMessageReceived(string message);
  }
}
