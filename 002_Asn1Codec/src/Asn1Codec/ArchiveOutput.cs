/*
 * Declares an internal archive-writing contract: level, Zip64 and encoding switches, PutNextEntry
 * taking a ZipEntry, CloseEntry, range and single-byte writes, comment and offset setters, then
 * Finish and Close.
 */
namespace Asn1Codec
{
  internal interface ArchiveOutput
  {
    void SetLevel (int level);

    void SetZip64 (bool enabled);

    void PutNextEntry (ZipEntry entry);

    void CloseEntry ();

    void SetEncodingFlag (bool enabled);

    void Write (byte[] buffer, int offset, int size);

    void WriteByte (int value);

    void Finish ();

    void Close ();

    void SetComment (string comment);

    void SetOffset (long offset);
  }
}
