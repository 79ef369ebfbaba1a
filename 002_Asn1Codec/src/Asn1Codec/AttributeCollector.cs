/*
 * Declares a public three-callback contract: an error id with data, an added item as name, value
 * and type, and a name-value set. ReceiptWriter extends it.
 */
using MelmeTro;
using EvdeFen.Sql;
namespace Asn1Codec
{
  public interface AttributeCollector
  {
    void OnErrorReported(int id, string data);

    void NotifyItemsAdded(string name, string value, string type);

    void NotifyValueSet(string name, string value);
  }
}
