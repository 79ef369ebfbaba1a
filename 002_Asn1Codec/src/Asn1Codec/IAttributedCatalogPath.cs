/*
 * Declares an internal CatalogPath extension that also returns an ItemAttributes2 from
 * GetAttributes.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface IAttributedCatalogPath : CatalogPath
  {
    ItemAttributes2 GetAttributes();
  }
}
