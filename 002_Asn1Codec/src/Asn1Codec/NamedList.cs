/*
 * Holds a labelled string array with its length, plus static helpers that set a URI host, parse a
 * decimal and return the temp directory.
 */
namespace Asn1Codec {
  internal sealed class NamedList {
    public string Label = "";
    public int Count = 0;
    public string[] Items = new string[0];

    internal NamedList(string label, string[] items) {
      this.Label = label;
      // Count is fixed from items at construction, so it won't follow a later reassignment of the
      // public Items field.
      this.Count = items.Length;
      this.Items = items;
    }

    internal static void SetHost<T, U>(T builder, U host, char key, short salt) where T: System.UriBuilder where U: class {
      // The double cast needs host to be a string at runtime; any other type throws
      // InvalidCastException.
      builder.Host = (string)(object)host;
    }

    internal static decimal ParseDecimal<T, U>(U text, System.Globalization.NumberStyles styles, T provider, char key, short salt) where T: System.IFormatProvider where U: class {
      return decimal.Parse((string)(object)text, styles, (System.IFormatProvider)provider);
    }

    internal static string GetTempFolder(short key, short salt) {
      return System.IO.Path.GetTempPath();
    }

    internal sealed class QueryCondition {
      internal EvdeFen.Sql.SqlExpression Left;
      internal EvdeFen.Sql.SqlExpression Right;

      internal QueryCondition() {
      }
    }
  }
}
