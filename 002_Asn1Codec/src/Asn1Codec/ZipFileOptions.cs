/*
 * Declares a public archive callback contract, extended by IArchiveCallback2 and matched member
 * for member by ArchiveOptions. Bool arrays in three members are shared with the caller, so
 * implementations can write values back.
 */
using System.Reflection.Emit;

namespace Asn1Codec
{
  public interface ZipFileOptions
  {
    void OnDataWritten(byte[] data, string name, long size, int percent);

    void OnNamesRead(string[] names, bool[] flags);

    void OnEntryStarted(string name, int index, int count, string path, bool[] skip);

    void OnFlagsRead(int count, bool[] flags);

    void OnCountRead(int count);

  }
}
