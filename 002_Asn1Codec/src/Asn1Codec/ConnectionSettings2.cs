/*
 * Declares a public contract of two hooks, each receiving a TransformEventArgs: one named for
 * columns, one for a row.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ConnectionSettings2
  {
    void TransformColumns (TransformEventArgs e);

    void TransformRow (TransformEventArgs e);
  }
}
