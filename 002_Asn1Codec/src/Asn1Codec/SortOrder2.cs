namespace Asn1Codec
{
  public class SortOrder2 //sort key of a column with its direction
  {
    private string name;
    private execmodel.Debug.AssertState ascending = new execmodel.Debug.AssertState();

    //formats: "columnName"  OR  "columnName ASC"  OR  "columnName DESC"
    //assumes ascending when no direction or an unknown direction is given
    public SortOrder2(string aKeyspec)
    {
      // An empty keyspec leaves name unset and the direction at its default, so GetName returns
      // null.
      if (StringUtil.aR(aKeyspec))
      {
        return;
      }
      var spec = SqliteAdoDialect.SplitByChars<string>(aKeyspec, new char[] { ' ' }, 'ϋ', 952);

      // A bare column name with no direction sorts ascending.
      if (spec.Length == 1)
      {
        name = spec[0];
        ascending.IsEnabled = true;
        return;
      }

      name = spec[0];
      var asc = spec[1];
      if (ByteConverter.EqualsOrdinalIgnoreCase(asc, "ASC"))
      {
        ascending.IsEnabled = true;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(asc, "DESC"))
      {
        ascending.IsEnabled = false;
      }
      else
      {
        ascending.IsEnabled = true;
      }
    }

    public SortOrder2(string aKeyname, bool aIsAscending)
    {
      this.name = aKeyname;
      this.ascending.IsEnabled = aIsAscending;
    }

    public string GetName()
    {
      return name;
    }

    public bool IsAscending()
    {
      return ascending.IsEnabled;
    }
  }
}
