/*
 * Declares an internal one-member contract that writes count bytes of buffer starting at offset.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface Asn1Source
  {
    void Write(byte[] buffer, int offset, int count);

  }
}
