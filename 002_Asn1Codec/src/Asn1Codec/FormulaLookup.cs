/*
 * Declares a public contract of two name lookups, one returning an IFormula and one a SqlValue.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface FormulaLookup
  {
    IFormula FindFormula (string name);

    SqlValue FindValue (string name);
  }
}
