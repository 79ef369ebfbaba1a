/*
 * Declares an internal contract that adds an import from three strings and resolves a TypeBinding
 * from the same name and depth parameters as CatalogPath.GetTypeInfo.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface ProxySettings
  {
    void AddImport (string uri, string name, string raw);

    TypeBinding ResolveType (string name, int depth);

  }
}
