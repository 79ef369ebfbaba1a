/*
 * Holds one name/value parameter of a card property. Quote prepares the value for writing a line,
 * and Unescape turns backslash escapes back into plain text.
 */
using System;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec {
  internal sealed class VCardParameter {
    
    public string Name;
    public string Value;
    
    /// <summary>
    /// Returns null for a blank value. A backslash escapes the next character: "\\" gives a
    /// backslash, "\"" gives a quote, "\n" gives a newline, and any other escaped character is kept
    /// without its backslash. An unescaped double quote is dropped, so a value written as "a,b"
    /// comes back as a,b.
    /// </summary>
    public string Unescape() {
      string result;
      if (VCardValues.IsBlank(this.Value))
      {
        result = null;
      }
      else
      {
        TextBuilder text = new TextBuilder(this.Value.Length);
        bool escaped = false;
        for (int index = 0; index < this.Value.Length; index++)
        {
          char current = this.Value[index];
          switch (current) {
            case '\\':
              if (escaped)
              {
                text.Append(current);
                escaped = false;
              }
              else
              {
                escaped = true;
              }
              break;
            case '\"':
              if (escaped)
              {
                text.Append(current);
                escaped = false;
              }
              break;
            case 'n':
              if (escaped)
              {
                text.Append('\n');
                escaped = false;
              }
              else
              {
                text.Append(current);
              }
              break;
            default:
              if (escaped)
              {
                escaped = false;
              }
              text.Append(current);
              break;
          }
        }
        result = text.ToString();
      }
      return result;
    }

    /// <summary>
    /// Wraps the value in double quotes only when it holds a comma, and escapes any quotes inside
    /// first. a,b"c becomes "a,b\"c". Null becomes "", and values without a comma are returned
    /// unchanged.
    /// </summary>
    public string Quote() {
      string text = VCardValues.ToStringOrEmpty(this.Value);
      if (text.IndexOf(',') > -1)
      {
        text = text.Replace("\"", "\\\"");
        text = "\"" + text + "\"";
      }
      return text;
    }

    public VCardParameter() {
    }

    internal sealed class Holder {
      internal string Label;
      internal EntryList Source;
      internal Crc32Algorithm Target;
      internal Holder() {
      }
    }
  }
}
