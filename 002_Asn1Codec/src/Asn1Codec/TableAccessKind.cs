/*
 * Declares an internal four-value enum, Read 0 through Delete 3, that SqlCatalogEntry.CanAccess
 * takes.
 */
namespace Asn1Codec
{
  internal enum TableAccessKind
  {
    Read,
    Insert,
    Update,
    Delete
  }
}
