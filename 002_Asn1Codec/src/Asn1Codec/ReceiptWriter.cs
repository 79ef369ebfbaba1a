/*
 * Declares a public AttributeCollector extension that adds WriteEntry, which takes a value, a type
 * and three bool switches.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ReceiptWriter : AttributeCollector
  {
    void WriteEntry(string value, string type, bool include, bool quote, bool last);
  }
}
