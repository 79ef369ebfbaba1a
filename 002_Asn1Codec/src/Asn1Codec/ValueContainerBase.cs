/*
 * Declares a public holder contract with matching get and set pairs for text, a
 * ParameterBinder.ValueState, a ColumnInfo and a TypedList of names.
 */
using EvdeFen.Sql;
using System.Data.Common;
namespace Asn1Codec
{
  public interface ValueContainerBase
  {
    string GetText ();

    ParameterBinder.ValueState GetState ();

    ColumnInfo GetColumn ();

    TypedList<string> GetNames ();

    void SetText (string text);

    void SetState (ParameterBinder.ValueState state);

    void SetColumn (ColumnInfo column);

    void SetNames (TypedList<string> names);
  }
}
