/*
 * Declares a public two-callback contract; OnFileStarted matches ZipFileOptions.OnEntryStarted,
 * including the writable skip array.
 */
using System.Data.Common;
using MelmeTro;
namespace Asn1Codec
{
  public interface IFileProgressSink
  {
    void OnFileStarted(string name, int index, int count, string path, bool[] skip);

    void OnFileProgress(string name, long bytes, int percent);

  }
}
