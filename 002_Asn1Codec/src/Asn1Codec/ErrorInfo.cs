/*
 * Declares a public contract of two lookups by name; one returns a System.Type and the other an
 * object.
 */
using System;

namespace Asn1Codec
{
  public interface ErrorInfo
  {
    Type ResolveType (string name);

    object GetDefaultValue (string name);
  }
}
