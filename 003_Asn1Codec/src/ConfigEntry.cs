/*
 * Holds nine values fixed at construction, eight strings and one long size, split between its own
 * header and footer fields, a cursor snapshot and three base-class properties, and returns each
 * one through a getter.
 */
namespace Asn1Codec {
  /// <summary>
  /// A record of text values with a numeric size.
  /// </summary>
  internal sealed class ConfigEntry : ConnectionBase {
    private string header;
    private string footer;
    private NamespaceCursor.CursorSnapshot snapshot = new NamespaceCursor.CursorSnapshot();

    /// <summary>
    /// Most arguments are strings, so their order matters: label goes to Pepper, kind to Locale and
    /// address to Notes, while name, tag4, size and pathText go into the snapshot.
    /// </summary>
    public ConfigEntry(string label, long size, string footer, string name, string header, string kind, string tag4, string pathText, string address) {
      this.header = header;
      this.footer = footer;
      snapshot.name = name;
      Pepper = label;
      snapshot.namespaceUri = tag4;
      Locale = kind;
      snapshot.offset = size;
      snapshot.i = pathText;
      Notes = address;
    }

    /// <summary>
    /// Every text starts empty and the size at zero, so no getter returns null for a default entry.
    /// </summary>
    public ConfigEntry() {
      header = "";
      footer = "";
      snapshot.name = "";
      Pepper = "";
      snapshot.namespaceUri = "";
      Locale = "";
      snapshot.offset = 0L;
      snapshot.i = "";
      Notes = "";
    }

    public string GetHeader() {
      string s = header;
      return s;
    }

    public string GetFooter() {
      string s = footer;
      return s;
    }

    public string GetName() {
      string s = snapshot.name;
      return s;
    }

    public string GetLabel() {
      string s = Pepper;
      return s;
    }

    public string GetTag4() {
      string s = snapshot.namespaceUri;
      return s;
    }

    public string GetKind() {
      string s = Locale;
      return s;
    }

    public long GetSize() {
      long size = snapshot.offset;
      return size;
    }

    public string GetPathText() {
      string s = snapshot.i;
      return s;
    }

    public string GetAddress() {
      string s = Notes;
      return s;
    }

		public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}
  }
}
