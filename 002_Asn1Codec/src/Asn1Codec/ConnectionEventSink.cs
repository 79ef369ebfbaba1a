/*
 * Defines an abstract base for connection event callbacks: each is a virtual method with an empty
 * body, so a subclass overrides only the events it handles and every other event does nothing.
 */
using System.Data.Common;
using System.Resources;
using System.Security.Cryptography;
using MelmeTro.AppOps;



using nsoftware.Sys.Internal.Public;

namespace Asn1Codec{
public abstract class ConnectionEventSink : SinkBase
{

public virtual void OnConnectStarted(int code, string description) {}

public virtual void OnCredentialsRequested(string name, int code, string detail) {}

public virtual void OnAuthenticationFailed(int code, string description) {}

public virtual void OnDisconnected(int code) {}

public virtual void OnRasError(int code, string description) {}

public virtual void OnSessionOpened(string name, string description) {}

public virtual void OnLineStatusChanged(int code, string description, string detail) {}

public virtual void OnProgress(string name, string description) {}

public virtual void OnConnectionDetails(int code, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9) {}

/// <summary>
/// An array is passed by reference, so an override can set elements of accept and the caller sees
/// the new values once the call returns.
/// </summary>
public virtual void OnCertificateReceived(string name, bool[] accept) {}

public virtual void OnNetworkChanged(string name, string value1, string value2, string value3, string value4, bool flag) {}

/// <summary>
/// As with accept, an override's writes to elements of data or flags are visible to the caller.
/// </summary>
public virtual void OnDataReceived(byte[] data, string value1, string value2, string value3, bool[] flags) {}

public virtual void OnEntryNameChanged(string name) {}

public virtual void OnStateChanged(int code) {}

public virtual void OnPhoneNumberChanged(string name, int code, string detail) {}

public virtual void OnStatistics(int code, long count, int length, byte[] data) {}

/// <summary>
/// Protected, so only a subclass can create an instance; it only runs the parameterless SinkBase
/// constructor.
/// </summary>
protected ConnectionEventSink() : base(){}
}
}
