/*
 * Declares the same five member signatures as the public ZipFileOptions, but internally; the bool
 * arrays in OnNamesRead, OnEntryStarted and OnFlagsRead are shared with the caller.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface ArchiveOptions
  {
    void OnDataWritten(byte[] data, string name, long size, int percent);

    void OnNamesRead(string[] names, bool[] flags);

    void OnEntryStarted(string name, int index, int count, string path, bool[] skip);

    void OnFlagsRead(int count, bool[] flags);

    void OnCountRead(int count);
  }
}
