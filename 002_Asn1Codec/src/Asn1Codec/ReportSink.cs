/*
 * Declares a public IBaseSink extension of twelve report callbacks. OnCertificateReceived takes
 * five strings and a bool, like ConnectionBase.OnSetCookie. OnDataReceived pairs a long count and
 * an int percent with bytes, like ConnectionWrapperBase.NotifyBlock.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ReportSink : IBaseSink
  {
    void OnProgressChanged(int code, string description);
    void OnHeaderReceived(string name, int code, string description);
    void OnItemChanged(int code, string description);
    void OnPairReceived(string name, string value);
    /// <summary>
    /// flags is an array shared with the caller, so element writes by an implementation are visible
    /// after the call.
    /// </summary>
    void OnFlagsReceived(string name, bool[] flags);
    void OnCertificateReceived(string name, string value, string expires, string domain, string path, bool secure);
    void OnErrorReceived(string name, int code, string description);
    void OnTripleReceived(int level, string message, string type);
    void OnCodeReceived(int code);
    void OnDataReceived(int direction, long count, int percent, byte[] data);
    void OnStatusChanged(int status);
    void OnItemAdded(int code, string description);
  }
}
