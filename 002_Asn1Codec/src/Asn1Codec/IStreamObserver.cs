/*
 * Declares an internal single callback with IArchiveNotifier's shape of a long byte count and an
 * int percent.
 */
namespace Asn1Codec
{
  internal interface IStreamObserver
  {
    void ReportWriteProgress (long bytes, int percent);

  }
}
