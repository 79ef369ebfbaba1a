/*
 * Parses and formats lists of name=value attributes separated by one character. ParseInto scans
 * the text with a two-state machine, collecting names until '=' and values until an unquoted
 * separator. Extract trims each piece and strips surrounding quotes, and each pair becomes a
 * NameValueAttribute in an ObjectList. JoinWithSeparator writes the list back as name="value"
 * items, and FindValue looks up a value by name, ignoring case.
 */
using MelmeTro.FeedOps;
using System;

namespace Ciphers
{
  internal sealed class NameValueAttribute
  {
    private const int StateName = 0;
    private const int StateValue = 1;
    private string content;
    private HtmlResponseWriter.TagContext label;

    /// <summary>
    /// The name is kept in label.Text and the value in content. SetValue, GetValue and MatchesName
    /// work on label.Text, while SetName, GetName and ToString's quoted part use content.
    /// </summary>
    public NameValueAttribute(string name, string value)
    {
      this.label = new HtmlResponseWriter.TagContext();
      this.label.Text = "";
      this.content = "";
      this.label.Text = name;
      this.content = value;
    }

    public void SetValue(string text) => this.label.Text = text;

    public string GetValue() => this.label.Text;

    public void SetName(string text) => this.content = text;

    public string GetName() => this.content;

    public bool MatchesName(string name) => ByteConverter.EqualsIgnoreCase(name, this.label.Text);

    public override string ToString() => this.label.Text + "=\"" + this.content + "\"";

    /// <summary>
    /// Trimming runs before unquoting, so spaces inside the quotes survive: " \" x \" " gives " x
    /// ". At most one quote is removed from each end, each end checked on its own.
    /// </summary>
    private static string Extract(char[] buff, int start, int end, bool trim, bool unquote)
    {
      if (trim)
      {
        while (start < buff.Length && NameValueAttribute.IsSpace(buff[start]))
          ++start;
        while (end > start && NameValueAttribute.IsSpace(buff[end - 1]))
          --end;
      }
      if (unquote)
      {
        if (start < end && buff[start] == '"')
          ++start;
        if (start < end && buff[end - 1] == '"')
          --end;
      }
      return new string(buff, start, end - start);
    }

    private static bool IsSpace(char ch) => ResponseWriter.IsWhiteSpaceChar(ch, 875, 846);

    public static ObjectList ParseAttributes(string text, char separator)
    {
      ObjectList list = new ObjectList();
      NameValueAttribute.ParseInto(list, text, separator);
      return list;
    }

    /// <summary>
    /// Example with ';': `a=1; b="x;y"; c` gives a=1, then b=x;y because the ';' between quotes is
    /// kept, then c with an empty value. Empty text adds nothing.
    /// </summary>
    public static ObjectList ParseInto(ObjectList list, string text, char separator)
    {
      int state = StateName;
      string name = "";
      string value = "";
      bool inQuotes = false;
      char[] charArray = (char[]) FirstElement.ConvertToChars<string>(text, 171, '\u0097');
      int start = 0;
      int index;
      for (index = 0; index < charArray.Length; ++index)
      {
        char ch = charArray[index];
        switch (state)
        {
          case StateName:
            if (ch == '=')
            {
              name = NameValueAttribute.Extract(charArray, start, index, true, false);
              start = index + 1;
              state = StateValue;
              break;
            }
            // A separator in name state always adds an item, so "a;;b" yields a, an item with an
            // empty name, and b.
            if (ch == separator)
            {
              name = NameValueAttribute.Extract(charArray, start, index, true, false);
              list.AddItem(new NameValueAttribute(name, ""));
              start = index + 1;
            }
            break;
          case StateValue:
            // Quotes are tracked only in value state and simply toggle, with no escape handling.
            if (ch == '"')
            {
              inQuotes = !inQuotes;
              break;
            }
            if (ch == separator && !inQuotes)
            {
              value = NameValueAttribute.Extract(charArray, start, index, true, true);
              list.AddItem(new NameValueAttribute(name, value));
              start = index + 1;
              state = StateName;
            }
            break;
        }
      }
      // A trailing value is added even without a closing separator, so "a=" adds a with an empty
      // value. A trailing name is added only if text follows the last separator, so "a;" adds just
      // a.
      if (state == StateValue)
      {
        value = NameValueAttribute.Extract(charArray, start, index, true, true);
        list.AddItem(new NameValueAttribute(name, value));
      }
      else if (index > start)
      {
        name = NameValueAttribute.Extract(charArray, start, index, true, false);
        list.AddItem(new NameValueAttribute(name, ""));
      }
      return list;
    }

    public static string JoinWithSemicolon(ObjectList list) => NameValueAttribute.JoinWithSeparator(list, ";");

    /// <summary>
    /// The separator goes only between items, so an empty list yields an empty string.
    /// </summary>
    public static string JoinWithSeparator(ObjectList list, string separator)
    {
      TextBuilder builder = new TextBuilder();
      for (int index = 0; index < list.GetCount(); ++index)
      {
        NameValueAttribute item = (NameValueAttribute) list.ItemAt(index);
        builder.AppendString(item.ToString());
        if (index < list.GetCount() - 1)
          builder.AppendString(separator);
      }
      return MIRORELItemSorter.ConvertToString<object>(builder, 483, 508);
    }

    /// <summary>
    /// Returns the value of the first item whose name matches, ignoring case. A missing name gives
    /// "", the same result as an empty value.
    /// </summary>
    public static string FindValue(ObjectList list, string name)
    {
      for (int index = 0; index < list.GetCount(); ++index)
      {
        NameValueAttribute item = (NameValueAttribute) list.ItemAt(index);
        if (item.MatchesName(name))
          return item.GetName();
      }
      return "";
    }

    internal static int ExtractDay(ref DateTime date, int tag, int mask) => date.Day;
  }
}
