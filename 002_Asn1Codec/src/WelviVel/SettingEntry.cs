/*
 * Parses a single setting line of the form name[index]=value into a name, an optional index text
 * and a value, then converts the value to other types when asked. The constructor does all the
 * splitting up front. GetIndex parses the index text only on first use and caches the number in
 * the nested IndexPart. The bool, int and long getters re-parse the stored string on every call
 * and report bad input as a ConfigException with code 202.
 */
namespace WelviVel
{
using System;
using System.Text;

internal sealed partial class SettingEntry
{
    private String _name;
    private String _value;
    /// <summary>
    /// True only when the input held no '=' at all; "a=" gives an empty value with this flag false.
    /// </summary>
    private bool _noValue;
    private IndexPart _index;

    private sealed class IndexPart
    {
        internal int Number;
        internal String Text;
    }

    public SettingEntry(String p) : this(p, false)
    {
    }

    public SettingEntry(String p, bool unescape)
    {
        _index = new IndexPart();
        _name = "";
        _value = "";
        _noValue = false;
        // -1 stands for both "not parsed yet" and "no numeric index", so GetIndex keeps retrying
        // until a parse succeeds.
        _index.Number = -1;
        _index.Text = "";
        if(p != null && p.Length != 0)
        {
            // The split is at the last '=', so "a=b=c" gives name "a=b" and value "c".
            int k = p.LastIndexOf('=');
            if(k == -1)
            {
                _noValue = true;
                _name = p.Trim();
            } else
            {
                _name = (p.Substring(0, k)).Trim();
                if(k < p.Length - 1)
                    _value = (p.Substring(k + 1)).TrimStart();
                if(_value.StartsWith("\""))
                {
                    int l = _value.Length;
                    // A closing quote is dropped only if one exists: "\"abc\"" gives abc, "\"abc"
                    // also gives abc, and a lone quote gives an empty value.
                    if(l > 1 && _value[l - 1] == '"')
                        l--;
                    _value = _value.Substring(1, l - 1);
                    if(unescape)
                    {
                        StringBuilder sb = new StringBuilder();
                        for(int i = 0; i < _value.Length; i++)
                        {
                            // A backslash at the very end has no following character and is kept
                            // as is; \r, \n and \t become control characters, and any other
                            // escaped character is copied literally.
                            if(_value[i] == '\\' && i + 1 < _value.Length)
                            {
                                i++;
                                char ch = _value[i];
                                if(ch == 'r')
                                    sb.Append('\r');
                                else if(ch == 'n')
                                    sb.Append('\n');
                                else if(ch == 't')
                                    sb.Append('\t');
                                else
                                    sb.Append(ch);
                            } else
                            {
                                sb.Append(_value[i]);
                            }
                        }
                        _value = sb.ToString();
                    }
                }
            }
            // The last '[' is used, so "port[2]" gives name "port" and index text "2"; a missing
            // ']' takes the index to the end of the name.
            k = _name.LastIndexOf('[');
            if(k != -1)
            {
                int j = _name.IndexOf("]", k);
                if(j < 0)
                    j = _name.Length;
                if(j != k)
                    _index.Text = (_name.Substring(k + 1, j - k - 1)).Trim();
                _name = String.Concat(_name.Substring(0, k), j == _name.Length ? "" : _name.Substring(j + 1));
            }
        }
    }

    public int GetIndex()
    {
        if(_index.Number < 0)
        {
            try
            {
                // A failed parse is ignored and leaves -1, so a non-numeric index such as "x"
                // returns -1.
                _index.Number = int.Parse(_index.Text);
            } catch(Exception)
            {
            }
        }
        return _index.Number;
    }

    public String GetIndexText() => _index.Text;
    public bool HasNoValue() => _noValue;
    public bool IsName(String s) => _name.Equals(s);
    public String GetName() => _name;
    public String GetValue() => _value;
    public String GetRawValue() => _value;
    public bool isBoolValue()
    {
        String s = _value.Trim().ToLower();
        if(s.Equals("1") || s.Equals("yes") || s.Equals("true"))
            return true;
        if(s.Equals("0") || s.Equals("no") || s.Equals("false"))
            return false;
        else
            throw new ConfigException(202, "Error parsing boolean value \"" + _name + "\": [" + _value + "]");
    }

    public int GetIntValue()
    {
        String s = _value.ToLower().Trim();
        try
        {
            if(s.StartsWith("0x"))
                return (int)Convert.ToInt64(s.Substring(2), 16);
            return int.Parse(s);
        } catch(Exception)
        {
            throw new ConfigException(202, "Error parsing integer value \"" + _name + "\": [" + _value + "]");
        }
    }

    public long GetLongValue()
    {
        String s = _value.ToLower().Trim();
        try
        {
            if(s.StartsWith("0x"))
                return Convert.ToInt64(s.Substring(2), 16);
            return long.Parse(s);
        } catch(Exception)
        {
            throw new ConfigException(202, "Error parsing long value \"" + _name + "\": [" + _value + "]");
        }
    }
}
}
