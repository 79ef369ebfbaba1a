/*
 * Declares an internal contract that reports a coded status, or an indexed name-value entry with
 * int flags.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface IStatusReporter
  {
    void ReportStatus(int code, string message);

    void ReportEntry(int index, string name, string value, int flags);

  }
}
