/*
 * Parses one attribute text into a name, an optional value and an optional bracketed qualifier
 * when constructed, after which the fields are only read. Typed readers convert the stored value
 * and report bad input as an AuthException with code 202.
 */
using System;

/*
 * Represents a Name-Value pair that was parsed from a string
 */
using System;
namespace SqlFunctions {
	internal sealed class AttributeParser {
    private string name = "";
    private string value = "";
    private bool bareKey = false;
    private int index = -1;
    private string qualifier = "";

        public AttributeParser(string text) : this(text, false) {
        }

    public AttributeParser(string text, bool unescape) {
      if (text != null && text.Length != 0) {
        int pos = text.IndexOf("=");
        // Without '=' the whole trimmed text becomes the name, the entry is a bare key and the
        // value stays empty.
        if (pos == -1) {
          bareKey = true;
          name = text.Trim();
        } else {
          name = ByteUtils.B(text, 0, pos).Trim();
          if (pos < text.Length - 1) {
            value = ByteUtils.V(text, pos + 1).Trim();
          }
          // A leading quote marks a quoted value; end is pulled back by one only when a closing
          // quote is also present, so an unterminated quote is tolerated.
          if (value.StartsWith("\"")) {
            int end = value.Length;
            if (end > 1 && value[end - 1] == '"') {
              end--;
            }
            value = ByteUtils.B(value, 1, end);
            if (unescape) {
              SpecWriter sb = new SpecWriter();
              for (int k = 0; k < value.Length; k++) {
                char ch = value[k];
                // A backslash escapes the next character: r, n and t become CR, LF and tab, and
                // anything else, such as a quote or another backslash, is passed on as is; a
                // backslash in the last position is kept.
                if (ch == '\\' && k + 1 < value.Length) {
                  k++;
                  ch = value[k];
                  if (ch == 'r') {
                    sb.wb('\r');
                  } else if (ch == 'n') {
                    sb.wb('\n');
                  } else if (ch == 't') {
                    sb.wb('\t');
                  } else {
                    sb.wb(ch);
                  }
                } else {
                  sb.wb(ch);
                }
              }
              value = sb.P();
            }
          }
        }
        // A '[' in the name starts a qualifier; a missing ']' runs it to the end of the name, and
        // the bracketed part is taken out of the name.
        pos = name.IndexOf("[");
        if (pos != -1) {
          int end = name.IndexOf("]", pos);
          if (end < 0) {
            end = name.Length;
          }
          if (end != pos) {
            qualifier = ByteUtils.B(name, pos + 1, end).Trim();
          }
          name = ByteUtils.B(name, 0, pos) + (end == name.Length ? "" : ByteUtils.V(name, end + 1));
        }
      }
    }

    public bool IsBareKey() {
      bool ret = bareKey;
      return ret;
    }
    public bool NameEquals(string other) {
      bool ret = ByteUtils.S(name, other);
      return ret;
    }
    public string GetName() {
      string ret = name;
      return ret;
    }
    public string GetValue() {
      string ret = value;
      return ret;
    }
    public string GetRawValue() {
      string ret = value;
      return ret;
    }
    public bool AsBool() {
      string val = value.ToLower().Trim();
      bool ret;
      // Matching ignores case and surrounding spaces, so " Yes " gives true; anything outside
      // these six words throws.
      if (val.Equals("1") || val.Equals("yes") || val.Equals("true")) {
        ret = true;
      } else if (val.Equals("0") || val.Equals("no") || val.Equals("false")) {
        ret = false;
      } else {
        throw new AuthException(202,
          "Error parsing boolean value \"" + name + "\": [" + value + "]");
      }
      return ret;
    }
    public int AsInt() {
      string val = value.ToLower().Trim();
      int ret;
      try {
        // A value starting with 0x goes to a separate conversion of the rest; any exception,
        // including int.Parse overflow, is rethrown as AuthException 202 with the name and raw
        // value.
        if (val.StartsWith("0x")) {
          ret = (int) ByteUtils.wn(ByteUtils.V(val, 2));
        } else {
          ret = int.Parse(val);
        }
      } catch (Exception) {
        throw new AuthException(202,
          "Error parsing integer value \"" + name + "\": [" + value + "]");
      }
      return ret;
    }
    public long AsLong() {
      string val = value.ToLower().Trim();
      long ret;
      try {
        if (val.StartsWith("0x")) {
          ret = ByteUtils.wo(ByteUtils.V(val, 2));
        } else {
          ret = long.Parse(val);
        }
      } catch (Exception) {
        throw new AuthException(202,
          "Error parsing long value \"" + name + "\": [" + value + "]");
      }
      return ret;
    }
	}
}
