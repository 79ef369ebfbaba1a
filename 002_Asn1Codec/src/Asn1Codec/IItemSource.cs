/*
 * Declares a public contract with a parameterless Execute and a ReadItems that returns a
 * MIRORELItem list.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface IItemSource
  {
    void Execute ();

    TypedList<MelmeTro.MIRORELItem> ReadItems ();
  }
}
