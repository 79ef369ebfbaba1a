namespace Asn1Codec
{
  internal sealed partial class CastFunction
  {
    /// <summary>
    /// The length a CAST's target type text gives a varchar: "varchar(20)" gives 20; any other
    /// type, or a varchar with no length, gives -1.
    /// </summary>
    public static int GetTypeSize(string type)
    {
      if (type == null)
        return -1;
      int open = type.IndexOf('(');
      int close = type.IndexOf(')');
      if (open < 0 || close < open)
        return -1;
      string name = type.Substring(0, open).Trim();
      if (!string.Equals(name, "varchar", System.StringComparison.OrdinalIgnoreCase) &&
          !string.Equals(name, "nvarchar", System.StringComparison.OrdinalIgnoreCase))
        return -1;
      int size;
      return int.TryParse(type.Substring(open + 1, close - open - 1).Trim(), out size) ? size : -1;
    }
  }
}
