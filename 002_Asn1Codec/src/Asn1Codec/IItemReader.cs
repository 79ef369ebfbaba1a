/*
 * Declares a public reader contract: Reset, MoveNextPage returning a bool, two getters for
 * MIRORELItem lists, and a getter for a ColumnInfoCollection.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IItemReader
  {
    void Reset ();

    bool MoveNextPage ();

    TypedList<MelmeTro.MIRORELItem> GetRows ();

    TypedList<MelmeTro.MIRORELItem> GetDataRows ();

    ColumnInfoCollection GetSchema2 ();

  }
}
