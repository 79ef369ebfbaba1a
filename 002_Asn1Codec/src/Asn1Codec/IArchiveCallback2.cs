/*
 * Declares a public ZipFileOptions extension that adds one callback with an entry count and an
 * array of names.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IArchiveCallback2 : ZipFileOptions
  {
    void NotifyEntries(int count, string[] names);
  }
}
