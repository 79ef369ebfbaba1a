/*
 * Declares an internal contract; ResolveAssembly returns another CatalogPath, so calls can chain,
 * and IAttributedCatalogPath extends it.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface CatalogPath
  {
    CatalogPath ResolveAssembly (string name);

    TypeBinding GetTypeInfo (string name, int depth);
  }
}
