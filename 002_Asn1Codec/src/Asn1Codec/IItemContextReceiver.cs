/*
 * Declares a public contract with the same two members as IItemContextSink: add a MIRORELContext,
 * and receive a MIRORELItem result list.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface IItemContextReceiver
  {
    void AddNewItem (MIRORELContext context);

    void ReceiveResults (TypedList<MIRORELItem> results);
  }
}
