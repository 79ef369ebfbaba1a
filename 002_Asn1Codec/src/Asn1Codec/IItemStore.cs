/*
 * Declares an internal contract that gets and sets a MIRORELItem keyed by a string name.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface IItemStore
  {
    MIRORELItem GetItem (string name);

    void SetItem (string name, MelmeTro.MIRORELItem item);
  }
}
