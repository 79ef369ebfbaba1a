/*
 * Declares an internal single callback with a long byte count and an int percent; IStreamObserver
 * has the same shape for writes.
 */
namespace Asn1Codec
{
  internal interface IArchiveNotifier
  {
    void ReportReadProgress (long bytes, int percent);

  }
}
