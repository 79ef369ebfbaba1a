/*
 * Declares a public stream contract: capability checks, Seek by SeekDirection, whole-array and
 * ranged reads and writes, relative moves, an int SetPosition, Reset, Flush and a long remaining
 * length.
 */
using MelmeTro;
using System.Data.Common;
namespace Asn1Codec
{
  public interface StreamBase
  {
    bool IsSeekable();

    bool CanRead();

    bool CanWrite();

    bool CanFlush();

    bool CanTimeout();


    void Seek(long offset, SeekDirection origin);

    int Read(byte[] buffer);

    int ReadRange(byte[] buffer, int offset, int count);

    void Write(byte[] buffer);

    void WriteRange(byte[] buffer, int offset, int count);

    void MoveForward(long count);

    void MoveBackward(long count);

    /// <summary>
    /// Takes an int while Seek and the moves take longs, so positions past int.MaxValue can be
    /// reached only through those.
    /// </summary>
    void SetPosition(int position);

    void Reset();

    void Flush();

    long GetRemainingLength();
  }
}
