/*
 * Declares a public contract with IItemContextReceiver's two members: one MIRORELContext in, and
 * one TypedList of MIRORELItem results in.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IItemContextSink
  {
    void AddNewItem (MIRORELContext context);

    void ReceiveResults (TypedList<MIRORELItem> results);
  }
}
