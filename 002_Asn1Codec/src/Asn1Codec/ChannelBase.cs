/*
 * Declares a public IBaseSink extension with twelve Raise members built only from ints, strings
 * and byte arrays; RaiseCompleted takes no arguments.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ChannelBase : IBaseSink
  {
    void RaiseErrorCode(int code);
    void RaiseMessage(int code, string message);
    void RaiseConnectionInfo(string name, int code, string description);
    /// <summary>
    /// RaiseDataReceived and RaiseBinaryMessage each take a bare byte array with no offset or
    /// length.
    /// </summary>
    void RaiseDataReceived(byte[] data);
    void RaiseStatusText(int code, string text);
    void RaiseProgress(int value);
    void RaiseStateChange(int state);
    void RaiseLogEntry(int level, string message);
    void RaiseCompleted();
    void RaiseBinaryMessage(byte[] data);
    void RaiseCodeNotice(int code);
    void RaiseTimeoutEvent(int timeout);
  }
}
