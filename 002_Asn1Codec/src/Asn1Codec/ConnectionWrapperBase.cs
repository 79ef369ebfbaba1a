/*
 * Declares a public four-member contract; NotifyBlock has the same parameter list as
 * ConnectionBase2.OnPayloadChanged and ReportSink.OnDataReceived.
 */
using System.Data.Common;
using MelmeTro;
namespace Asn1Codec
{
  public interface ConnectionWrapperBase
  {
    void NotifyMessage(int code, string message);
    void NotifyProgress(int value);
    void NotifyBlock(int direction, long count, int percent, byte[] data);
    void NotifyStatus(int status);
  }
}
