/*
 * Declares a public IBaseSink extension with three notifications: a named status with a code and
 * description, and two code-with-text reports.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ProxyBase : IBaseSink
  {
    void NotifyStatus(string name, int code, string description);
    void NotifyProgress(int code, string description);
    void NotifyMessage(int code, string message);
  }
}
