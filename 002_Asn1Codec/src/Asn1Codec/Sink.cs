/*
 * Declares an internal output contract: a leave-open switch, range and single-byte writes, Finish,
 * Flush, an entry comment, a restore attempt by name returning bool, Truncate and a seekability
 * check.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface Sink
  {
    void SetLeaveOpen(bool leaveOpen);

    void Write(byte[] buffer, int offset, int size);

    void WriteByte(int value);

    void Finish();

    void Flush();

    void SetEntryComment(string comment);

    bool TryRestoreEntry(string name);

    void Truncate();

    bool CanSeek();
  }
}
