/*
 * Declares a public sixteen-callback contract. It mixes code-with-description reports, name-value
 * pairs, state and line status changes, a detailed connection report, and callbacks whose
 * parameter lists match others in this namespace.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
  public interface SinkBase
  {
    void OnConnectStarted(int code, string description);
    void OnCredentialsRequested(string name, int code, string description);
    void OnAuthenticationFailed(int code, string description);
    void OnDisconnected(int code);
    void OnRasError(int code, string description);
    void OnSessionOpened(string name, string value);
    void OnLineStatusChanged(int code, string name, string value);
    void OnProgress(string name, string value);
    /// <summary>
    /// Takes one int code followed by nine strings.
    /// </summary>
    void OnConnectionDetails(int code, string name, string device, string deviceType, string phoneNumber, string user, string domain, string address, string server, string protocol);
    /// <summary>
    /// accept is an array shared with the caller, so an implementation can set an element the
    /// caller reads after the call.
    /// </summary>
    void OnCertificateReceived(string name, bool[] accept);
    /// <summary>
    /// Same types as ConnectionBase.OnSetCookie: five strings, then a bool.
    /// </summary>
    void OnNetworkChanged(string name, string value, string expires, string domain, string path, bool secure);
    /// <summary>
    /// Same parameter list as AlertSinkBase.Authorize.
    /// </summary>
    void OnDataReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnEntryNameChanged(string name);
    void OnStateChanged(int state);
    void OnPhoneNumberChanged(string name, int code, string description);
    /// <summary>
    /// Same types as ConnectionWrapperBase.NotifyBlock.
    /// </summary>
    void OnStatistics(int direction, long count, int percent, byte[] data);
  }
}
