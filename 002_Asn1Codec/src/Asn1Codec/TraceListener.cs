/*
 * Declares an internal trace contract that writes a coded message, a coded event with a level, or
 * a leveled entry.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface TraceListener
  {
    void WriteMessage(int code, string data);

    void WriteEvent(int code, string data, int level);

    void WriteEntry(int level, int code, string data);
  }
}
