/*
 * Declares a public contract that sets or appends a named byte range and reports whether any
 * values exist.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface FunctionArgs
  {
    void SetValue(string name, byte[] buffer, int offset, int size);

    bool HasValues ();

    void AppendValue(string name, byte[] buffer, int offset, int size);

  }
}
