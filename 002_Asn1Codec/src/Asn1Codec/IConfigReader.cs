/*
 * Parses one setting line of the form "key[text] = value" and keeps the key, the value and the
 * optional bracketed text. The constructor does all the parsing and stores the flag-only state,
 * the bracket text and a lazily parsed index in the shared settings object. The accessors only
 * return these results. ParseBool, ParseInt and ParseLong convert the stored value on demand and
 * raise OpmlException 202 when it does not match.
 */
namespace Asn1Codec
{
    using System;

sealed internal partial class IConfigReader
{
    private string key;

    private string value;

    public IConfigReader(string text): this(text, false)
    {
    }

    public IConfigReader(string text, bool unescape)
    {
        // CachedIndex -1 marks the index as not yet parsed. With null or empty text, the key,
        // value and bracket text all stay empty.
        this.settings = new StreamingCipher.ConnectionSettings () { FlagOnly = false,  CachedIndex = -1, Text = string.Empty };
        key = "";
        value = "";
        if ((text != null) && (text.Length != 0))
        {
            int index = text.IndexOf('=');
            
            if (index == (-1))
            {
                // With no '=', the whole trimmed line becomes the key and the value stays empty.
                this.settings.FlagOnly = true;
                this.key = text.Substring(0, text.Length).Trim();
            }
            else
            {
                this.key = text.Substring(0, index).Trim();
                if (index < (text.Length - 1))
                    this.value = text.Substring(index + 1).Trim();
                // The opening quote is always dropped, but the closing quote only when one is
                // present: "\"abc\"" gives end 4 and Substring(1, 3), which is abc. A lone "\""
                // becomes empty.
                if (this.value.StartsWith("\""))
                {
                    int end = (this.value.Length);
                    if (end > 1 && this.value[end - 1] == '\"')
                        end--;
                    this.value = this.value.Substring(1, end - 1);
                    if (unescape)
                    {
                        TextBuilder2 builder = new TextBuilder2();
                        for (int i = 0; i < this.value.Length; i++)
                        {
                            // \r, \n and \t become control characters, and any other escaped
                            // character, such as \\ or \", is kept as itself. A trailing lone
                            // backslash is copied literally.
                            if ((this.value[i] == '\\') && ((i + 1) < this.value.Length))
                            {
                                i++;
                                if (this.value[i] == 'r')
                                    builder.Append('\r');
                                else if (this.value[i] == 'n')
                                    builder.Append('\n');
                                else if (this.value[i] == 't')
                                    builder.Append('\t');
                                else
                                    builder.Append(this.value[i]);
                            }
                            else
                                builder.Append(this.value[i]);
                        }
                        value = builder.ToText();
                    }
                }
            }
            // The bracket part is cut out of the key: "name[3]x" yields text "3" and key "namex".
            // Without a closing ']', everything after '[' becomes the text and the key ends at
            // '['.
            index = this.key.IndexOf('[');
            if (index != (-1))
            {
                int end = this.key.IndexOf(']', index);
                if (end < 0)
                    end = this.key.Length;
                if (end != index)
                    this.settings.Text = this.key.Substring((index + 1), (end - (index + 1))).Trim();
                this.key = this.key.Substring(0, index) + ((end == this.key.Length) ? "" : this.key.Substring(end + 1));
            }
        }
    }

    public Int32 ReadCachedIndex()
    {
        // A parse failure is swallowed, so -1 is returned and the parse is tried again on the next
        // call.
        if (settings.CachedIndex < 0)
        {
            try
            {
                settings.CachedIndex = int.Parse(settings.Text);
            }
            catch (Exception) { }
        }
        return settings.CachedIndex;
    }

    public string GetText()
    {
        return settings.Text;
    }

    public Boolean IsFlagOnly()
    {
        return settings.FlagOnly;
    }

    /// <summary>
    /// This compares against the key with any bracket part already removed.
    /// </summary>
    public Boolean MatchesKey(String name)
    {
        return string.Equals(this.key, name, StringComparison.OrdinalIgnoreCase);
    }

    public string GetKey()
    {
        return key;
    }

    public string GetValue()
    {
        return value;
    }

    public string GetValueAsText()
    {
        return value;
    }

    public Boolean ParseBool()
    {
        string text = MelmeTro.includes.infoModal_rst.GetPathPart(value, 389, 434).Trim();
        // Matches are exact and case-sensitive, so "Yes" or "TRUE" throws.
        if ((StringsEqual(text,"1") == true) || (StringsEqual(text, "yes") == true) || (StringsEqual(text, "true") == true))
            return true;
        if ((StringsEqual(text, "0") == true) || (StringsEqual(text, "no") == true) || (StringsEqual(text, "false") == true))
            return false;
        throw new OpmlException(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
    }

    public int ParseInt()
    {
        string text = MelmeTro.includes.infoModal_rst.GetPathPart(value, 757, 706).Trim();
        try
        {
            // Only a lowercase "0x" prefix is recognised. Any exception from either branch is
            // rethrown as OpmlException 202, carrying the key and the raw value.
            if (text.StartsWith("0x"))
                return (int)BufferHelper.UJ(text.Substring(2));
            return int.Parse(text);
        }
        catch (Exception)
        {
            throw new OpmlException(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
        }
    }

    public long ParseLong()
    {
        string text = MelmeTro.includes.infoModal_rst.GetPathPart(value, 870, 849).Trim();
        try
        {
            // This uses the same prefix rule and error wrapping as ParseInt, but keeps the full
            // long range.
            if (text.StartsWith("0x"))
                return BufferHelper.UF(text.Substring(2));
            return long.Parse(text);
        }
        catch (Exception)
        {
            throw new OpmlException(202, "Error parsing long value \"" + key + "\": [" + value + "]");
        }
    }

    private bool StringsEqual(string left, string right)
    {
        return left.Equals(right);
    }
}
}
