/*
 * Declares a public single-member contract; the using directive supplies the String type name its
 * parameter uses.
 */
using System;

namespace Asn1Codec
{
  public interface ConnectionOptions3
  {
    void LogDebug (String message);
  }
}
