/*
 * Keeps a multi-valued attribute map for one item, in which each name maps to an ordered list of
 * string values. Names are parsed by Utilities2.ParseEndpointWith using the item's
 * case-sensitivity flag. They are stored as "prefix:local" or as just the local name, and a parsed
 * position lets a caller set or remove one slot of a list. A separate list of namespace prefixes
 * is created on demand and lets FindValues resolve an unprefixed name against prefixed keys. The
 * other methods clone or merge maps, export matching names into a table, and render the map as
 * text.
 */
using System;
using System.Collections;

using MelmeTro;

namespace Asn1Codec
{
internal sealed class ItemAttributes
{
    /// <summary>
    /// Maps each attribute name to an ObjectStack2 of its string values in insertion order; a key
    /// whose list empties through positional removal is dropped from the table.
    /// </summary>
    private ObjectHashtable attributes = new ObjectHashtable();
    /// <summary>
    /// Defaults to false. It can be set back to false only while the table is empty, which
    /// SetCaseSensitive enforces.
    /// </summary>
    private bool caseSensitive = false;
    /// <summary>
    /// Holds the namespace prefix list in its State. The State stays null until EnsureValueList or
    /// SetValueList fills it, and FindValues skips prefix lookup while it is null.
    /// </summary>
    private SmimeMessage.StateHolder prefixHolder = new SmimeMessage.StateHolder();

    public ItemAttributes(bool caseSensitive)
    {
        prefixHolder.State = null;
        this.caseSensitive = caseSensitive;
    }
    
    /// <summary>
    /// Performs a deep copy of the item.
    /// </summary>
    public static ItemAttributes CloneAttributes(ItemAttributes orig)
    {
        // A null source gives a null clone rather than an empty item.
        if (orig == null)
        {
            return null;
        }

        // Copy everything.
        ItemAttributes copy = new ItemAttributes(orig.IsCaseSensitive());

        ArrayListEnumerator keys = Utilities2.GetBridge(orig.attributes);

        while (keys.HasNext()) {
            string name = (string)keys.Next();
            // Each key gets a new ObjectStack2 built from the original list instead of sharing the
            // original list object.
            ObjectStack2 values = new ObjectStack2((ICollection)(ObjectStack2)orig.attributes.Get(name));
            copy.SetValueCollection(name, values);
        }

        return copy;
    }
    
    /// <summary>
    /// Copies the attributes of another item into this item.
    /// </summary>
    public void CopyAttributesFrom(ItemAttributes item)
    {
        // A null source is ignored.
        if (item == null)
        {
            return;
        }

        ArrayListEnumerator keys = Utilities2.GetBridge(item.attributes);

        while (keys.HasNext())
        {
            string name = (string)keys.Next();
            ObjectStack2 values = new ObjectStack2((ICollection)(ObjectStack2)item.attributes.Get(name));

            // When both items use the same case setting, the whole list is stored under the same
            // key and replaces any list this item already has for that key.
            if (item.IsCaseSensitive() == this.IsCaseSensitive())
            {
                SetValueCollection(name, values);
            }
            else
            {
                // When the case settings differ, each value goes back through SetAttributeValue
                // under a positional name, so the key is re-parsed with this item's case setting.
                // Strict mode makes any name this item cannot accept throw. Example: key "n" with
                // values a and b leads to calls with "n#1" = a and "n#2" = b.
                int index = 0;
                while (index < values.GetCount())
                {
                    SetAttributeValue((string)(object)MessageFormatter2.Concat<object, object, object>(name, "#", index + 1, 'ȋ', 'Ȃ'), (string)values.GetAt(index), true);
                    ++index;
                }
            }
        }
    }

    /// <summary>
    /// Gets whether or not the attributes for a particular item are case sensitive.
    /// </summary>
    public bool IsCaseSensitive()
    {
        return caseSensitive;
    }
    
    /// <summary>
    /// Sets whether or not the attributes for a particular item are case sensitive.
    /// Once attributes are added to the item, it cannot be changed to case-insensitive.
    /// </summary>
    public void SetCaseSensitive(bool casesensitive)
    {
        // An exception is thrown only when switching to case-insensitive while the table holds
        // entries. Turning case sensitivity on is always accepted.
        if (!casesensitive && attributes.GetCount() > 0)
        {
            throw new MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
        }
        caseSensitive = casesensitive;
    }

    /// <summary>
    /// Returns the live table, so changes made through it act on this item directly.
    /// </summary>
    public ObjectHashtable GetAttributeTable()
    {
        return attributes;
    }

    /// <summary>
    /// Replaces the table with the given one, without checking its keys or values.
    /// </summary>
    public void SetAttributeTable(ObjectHashtable values)
    {
        attributes = values;
    }

    /// <summary>
    /// Creates the prefix list on first use and returns that same list after that. Prefixes added
    /// to it take effect in FindValues.
    /// </summary>
    public ObjectStack2 EnsureValueList()
    {
        if (prefixHolder.State == null)
        {
            prefixHolder.State = new ObjectStack2();
        }
        return prefixHolder.State;
    }

    /// <summary>
    /// Replaces the prefix list. Passing null turns prefix lookup in FindValues off again.
    /// </summary>
    public void SetValueList(ObjectStack2 db)
    {
        prefixHolder.State = db;
    }

    /// <summary>
    /// Puts the names of all attributes matching the given namespace and name patterns into the target table with empty values.
    /// </summary>
    public void ExportMatchingAttributes(ParseState filter, ObjectHashtable target, bool silent)
    {
        ArrayListEnumerator keys = Utilities2.GetBridge(attributes);
        while (keys.HasNext())
        {
            bool matchnamespace = false;
            bool matchname = false;
            string key = (string)keys.Next();
            string prefix = "";
            string localName = "";

            // Get the delimiter index
            int delimAt = ResponseState.FindCharIndex<string>(key, ':', 'ȵ', 'ȉ');
            if (delimAt != -1)
            {
                int atIndex = ResponseState.FindCharIndex<string>(key, '@', 'ǻ', 'Ǉ');
                if ((atIndex >= 0) && (delimAt > atIndex))
                {
                    delimAt = -1;
                }
            }

            // Split the key into namespace and name
            if (delimAt != -1)
            {
                prefix = ByteConverter.Substring(key, 0, delimAt);
                localName = ByteConverter.SubstringFrom(key, delimAt + 1);
            }
            else
            {
                localName = key;
            }

            // See if we match
            if (filter.Target != null)
            {
                if (WildcardMatcher.MatchPattern(prefix, filter.Target))
                {
                    matchnamespace = true;
                }
            }
            else
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "", 333, 304))
                {
                    matchnamespace = true;
                }
                if (ServerFeatureFlags.IsSupportedMode(5) && MelmeTro.unauth_rst.StringsEqual<string, string>(filter.Source, "*", 88, 37))
                {
                    matchnamespace = true;
                }
            }

            // A null Source matches no name, so nothing is exported. When IsReadOnly is set,
            // Source is a wildcard pattern; otherwise the local name must pass StringsEqual
            // against it.
            if (filter.Source != null)
            {
                if (filter.IsReadOnly)
                {
                    if (WildcardMatcher.MatchPattern(localName, filter.Source))
                    {
                        matchname = true;
                    }
                }
                else
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(filter.Source, localName, 360, 277))
                    {
                        matchname = true;
                    }
                }
            }

            if (matchnamespace && matchname)
            {
                ObjectStack2 values = (ObjectStack2)attributes.Get(key);
                // When IsRequired is set with no position, one entry per value is written with a
                // one-based suffix: a key "x" holding two values yields "x#1" and "x#2". Otherwise
                // only the key itself is written. Every entry gets an empty value, so only the
                // names matter to the caller.
                if (filter.IsRequired && filter.Position == -1)
                {
                    int index = 0;
                    while (index < values.GetCount())
                    {
                        target.Put((string)(object)MessageFormatter2.Concat<object, object, object>(key, "#", index + 1, 'ǁ', 'ǈ'), "");
                        ++index;
                    }
                }
                else
                {
                    target.Put(key, "");
                }
            }
        }
    }

    /// <summary>
    /// Gets the list of values of a certain attribute.
    /// A name without a namespace is also looked up under each known namespace prefix.
    /// </summary>
    public ObjectStack2 FindValues(string name)
    {
        // A direct hit on the given name wins. Prefixes are tried only when the direct lookup
        // misses.
        ObjectStack2 values = (ObjectStack2)attributes.Get(name);

        if (values == null && prefixHolder.State != null)
        {   
            // Names that already contain ':' are not expanded. Prefixes are tried in list order
            // and the first existing key wins: with prefixes a and b, the name "n" tries "a:n" and
            // then "b:n". The result is null when nothing matches.
            if (ResponseState.FindCharIndex<string>(name, ':', 'Ʉ', 'ɸ') == -1)
            {
                for (int i = 0; i < prefixHolder.State.GetCount(); ++i)
                {
                    string prefix = (string)prefixHolder.State.GetAt(i);
                    values = (ObjectStack2)attributes.Get((string)(object)MessageFormatter.FormatMessage<string, string, string>(prefix, ":", name, 'ˀ', 748));
                    if (values != null)
                    {
                        break;
                    }
                }
            }
        }

        return values;
    }

    /// <summary>
    /// Adds or sets an attribute in the item.
    /// If value is null, this will remove the attribute if it exists or do nothing if it doesn't.
    /// </summary>
    public bool SetAttributeValue(string name, string value, bool strict)
    {
        // The parse uses this item's case setting, and a null result means the name is invalid.
        // For every rejection below, non-strict calls return false and strict calls throw.
        ParseState parsed = Utilities2.ParseEndpointWith(name, caseSensitive);
        if (parsed == null)
        {
            if (!strict)
            {
                return false;
            }
            else
            {
                throw new MIRORELException("mirorel:item", (string)(object)MessageFormatter.FormatMessage<string, string, string>("Invalid attribute name: '", name, "'.", 'İ', 284));
            }
        }
        else if (parsed.IsReadOnly)
        {
            if (!strict)
            {
                return false;
            }
            else
            {
                throw new MIRORELException("mirorel:item", (string)(object)MessageFormatter.FormatMessage<string, string, string>("Attribute '", name, "' is a meta attribute used to find the number of values available. It cannot be set.", 'æ', 202));
            }
        }
        else
        {
            // The stored key is rebuilt from the parsed parts as "Target:Source", or as just
            // Source when there is no target, so different spellings a caller uses map to one key.
            if (parsed.Target == null)
            {
                name = parsed.Source;
            }
            else
            {
                name = (string)(object)MessageFormatter.FormatMessage<string, string, string>(parsed.Target, ":", parsed.Source, 'Ƀ', 623);
            }

            // Positional names edit a single slot of the list. Plain names replace the whole list
            // through SetSingleValue.
            if (parsed.IsRequired)
            {
                ObjectStack2 values = (ObjectStack2)attributes.Get(name);
                if (values == null)
                {
                    // A null value for a missing key does nothing and returns false. A non-null
                    // value starts a fresh list, which is stored in the table only after it has
                    // been filled.
                    if (value != null)
                    {
                        values = new ObjectStack2();
                    }
                    else
                    {
                        // Removed attribute that doesn't exist, so we're done
                        return false;
                    }
                }

                if (value != null)
                {
                    // Position -1 appends the value to the end of the list.
                    if (parsed.Position == -1)
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 933, 'γ');
                    }
                    else
                    {
                        // Positions above 16384 are rejected, which limits the padding done below.
                        if (parsed.Position > 16384)
                        {
                            if (!strict)
                            {
                                return false;
                            }
                            else
                            {
                                throw new MIRORELException("mirorel:item", "An attribute cannot hold more than 16384 values.");
                            }
                        }

                        // Missing slots before the position are padded with empty strings.
                        // Example: a one-value list given position 3 gets "" at indexes 1 and 2,
                        // and PlaceItem then receives the value with zero-based index 2.
                        for (int i = values.GetCount(); i < parsed.Position; ++i)
                        {
                            values.InsertItem("", values.GetCount());
                        }
                        values.PlaceItem(value, parsed.Position - 1);
                    }
                    
                    attributes.Put(name, values);
                }
                else
                {
                    // Removal happens only for a position between 1 and the list length. Any other
                    // position, including -1, leaves the list unchanged but the call still returns
                    // true. A list emptied this way has its key removed from the table.
                    if ((values.GetCount() >= parsed.Position) && (parsed.Position > 0))
                    {
                        values.DeleteAt(parsed.Position - 1);

                        if (values.GetCount() == 0)
                        {
                            // Basically, removed the last attribute
                            attributes.RemoveAndReturn(name);
                        }
                    }
                }
            }
            else
            {
                SetSingleValue(name, value);
            }

            return true;
        }
    }

    /// <summary>
    /// Sets an attribute in the item with a single value.
    /// </summary>
    public void SetSingleValue(string name, string value)
    {
        // The name is stored as given, without parsing. A non-null value replaces any existing
        // list with a one-element list, and null removes the key.
        if (value != null)
        {
            ObjectStack2 values = new ObjectStack2();
            values.InsertItem(value, 0);
            attributes.Put(name, values);
        }
        else
        {
            attributes.RemoveAndReturn(name);
        }
    }

    /// <summary>
    /// Sets an attribute in the item to the given values.
    /// </summary>
    public void SetValueCollection(string fileName, ObjectStack2 date)
    {
        // The name is used as given, without parsing, and a null list removes the key.
        if (date != null)
        {
            attributes.Put(fileName, date);
        }
        else
        {
            attributes.RemoveAndReturn(fileName);
        }
    }

    /// <summary>
    /// Adds a value to an attribute of the item. Nothing is added if the value is null.
    /// </summary>
    public void AddValue(string name, string value)
    {
        // Null values are ignored before the name is parsed, so an invalid name paired with a null
        // value does not throw.
        if (value == null)
        {
            return;
        }

        ParseState parsed = Utilities2.ParseEndpointWith(name, caseSensitive);
        if (parsed == null)
        {
            throw new MIRORELException("mirorel:item", (string)(object)MessageFormatter.FormatMessage<string, string, string>("Invalid attribute name: '", name, "'.", 'Ɠ', 447));
        }
        else if (parsed.IsReadOnly || parsed.IsRequired)
        {
            throw new MIRORELException("mirorel:item", (string)(object)MessageFormatter.FormatMessage<string, string, string>("Attribute '", name, "' is a meta attribute used to find the number of values available. It cannot be set.", 'ʩ', 645));
        }
        else
        { 
            if (parsed.Target == null)
            {
                name = parsed.Source;
            }
            else
            {
                name = (string)(object)MessageFormatter.FormatMessage<string, string, string>(parsed.Target, ":", parsed.Source, 'T', 120);
            }
            ObjectStack2 values = (ObjectStack2)attributes.Get(name);
            if (values == null)
            {
                values = new ObjectStack2();
            }

            // The value goes to the end of the existing list, or starts a new list for a new key.
            values.Add(value);
            attributes.Put(name, values);
        }
    }

    /// <summary>
    /// Appends a value to the current attribute called name.
    /// </summary>
    public void AppendValue(string cash, string identity)
    {
        // Unlike AddValue, the name is used as the key without parsing, so no prefix rebuilding or
        // validation happens. A null value is ignored.
        if (identity != null)
        {
            ObjectStack2 values = (ObjectStack2)attributes.Get(cash);
            if (values == null)
            {
                values = new ObjectStack2();
            }
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, identity, 590, 'ɘ');
            attributes.Put(cash, values);
        }
    }

    /// <summary>
    /// Removes the given attributes from the item, or all attributes if none are given.
    /// </summary>
    public void ReplaceAttributes(ObjectStack2 names)
    {
        // Null clears everything by swapping in a new table. Otherwise each listed name is removed
        // as given.
        if (names == null)
        {
            attributes = new ObjectHashtable();
        }
        else
        {
            for (int i = 0; i < names.GetCount(); ++i)
            {
                attributes.RemoveAndReturn(names.GetAt(i));
            }
        }
    }

    /// <summary>
    /// A string representation of the item.
    /// </summary>
    public override string ToString()
    {
        // Each attribute becomes one line "name=v1, v2 \r\n"; for example, a with values 1 and 2
        // gives "a=1, 2 \r\n". Values come through FindValues, which returns the direct entry
        // because each name is an existing key.
        TextBuilder builder = new TextBuilder();
        ArrayListEnumerator keys = Utilities2.GetBridge(attributes);
        while (keys.HasNext())
        {
            string name = (string)keys.Next();
            builder.Append(name).Append("=");
            ObjectStack2 values = FindValues(name);

            for (int i = 0; i < values.GetCount(); ++i)
            {
                builder.Append((string)values.ReadAt(i));
                if (i != values.GetCount() - 1)
                {
                    builder.Append(", ");
                }
            }

            builder.Append(" \r\n");
        }
        return (string)(object)ValueHelper2.ConvertToString<object>(builder, '˙', 762);
    }
}
}
