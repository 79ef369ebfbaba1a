/*
 * Holds an item's attributes as a table from attribute name to a list of string values, together
 * with an optional ordered list of prefixes and a case-sensitivity flag, all kept in the nested
 * MatchState. TrySetAttribute and AddValue parse route-style names with
 * StringUtil.ParseRouteWithCase under the item's case flag, normalize them to "prefix:name" or
 * "name", and support indexed forms with a 1-based position. SetValue, SetValues and AppendValue
 * use the name exactly as given. GetValues falls back from a bare name to each ordered prefix, and
 * CopyAttributesTo filters stored names against a parsed pattern into a name set. Clone and
 * MergeFrom move value lists between items.
 */
using System;
using System.Collections;
using MelmeTro;
using MelmeTro.FeedOps;

namespace Ciphers
{
    internal sealed class ItemAttributes
    {
        private MatchState _Items;
        /// <summary>
        /// Starts with an empty table and no ordered names, and Done ends up equal to caseSens.
        /// Names stays null until GetOrderedNames creates it.
        /// </summary>
        public ItemAttributes(bool caseSens)
        {
            this._Items = new MatchState();
            Hashtable itemTable = new ArgumentTable();
            this._Items.Items = (ArgumentTable) itemTable;
            ObjectList namesList = null;
            this._Items.Names = namesList;
            bool caseSensitive = false;
            this._Items.Done = caseSensitive;
            bool caseSensitive_1 = caseSens;
            this._Items.Done = caseSensitive_1;
        }

        /// <summary>
        /// Returns null for null input. Otherwise it builds an item with the same case flag and
        /// sets each attribute to a new ObjectList constructed from the source's list, so the
        /// clone's table holds its own list objects.
        /// </summary>
        public static ItemAttributes Clone(ItemAttributes record)
        {
            if (record == null)
            {
                return null;
            }
            ItemAttributes newItem = new ItemAttributes(record.IsCaseSensitive());
            ListEnumerator AttrIter = StringUtil.GetContextItem(record._Items.Items);
            while (AttrIter.HasNext())
            {
                String attrType = (String) AttrIter.Next();
                ObjectList val = new ObjectList((ObjectList) record._Items.Items.Get(attrType));
                newItem.SetValues(attrType, val);
            }
            return newItem;
        }

        /// <summary>
        /// Null input is ignored. When both items share a case flag, each incoming list replaces
        /// the same-named list here. Otherwise the values go one by one through TrySetAttribute
        /// under indexed names, so this item's own parsing applies. For example, "title" = [a, b]
        /// becomes "title#1" = a and "title#2" = b, and an invalid name throws.
        /// </summary>
        public void MergeFrom(ItemAttributes record)
        {
            if (record == null)
            {
                return;
            }
            ListEnumerator AttrIter = StringUtil.GetContextItem(record._Items.Items);
            while (AttrIter.HasNext())
            {
                String attrType = (String) AttrIter.Next();
                ObjectList val = new ObjectList((ObjectList) record._Items.Items.Get(attrType));
                if (record.IsCaseSensitive() == IsCaseSensitive())
                {
                    SetValues(attrType, val);
                    continue;
                }
                int i = 0;
                while (i < val.GetCount())
                {
                    TrySetAttribute(FeedSource.ConcatParts<object, object, object>(attrType, "#", i + 1, 'ƾ', 492), (String) val.ItemAt(i), true);
                    i++;
                }
            }
        }

        public bool IsCaseSensitive()
        {
            bool caseSensitive = _Items.Done;
            return caseSensitive;
        }

        /// <summary>
        /// Turning case sensitivity off is refused once any attribute exists. Turning it on is
        /// always allowed.
        /// </summary>
        public void SetCaseSensitive(bool caseSens)
        {
            if (caseSens == false && _Items.Items.GetCount() > 0)
            {
                throw new MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }
            this._Items.Done = caseSens;
        }

        public ArgumentTable GetAttributeTable()
        {
            ArgumentTable attributes = _Items.Items;
            return attributes;
        }

        /// <summary>
        /// Replaces the whole table without checking it against the case flag.
        /// </summary>
        public void SetAttributeTable(ArgumentTable attributes)
        {
            this._Items.Items = attributes;
        }

        /// <summary>
        /// Names is created on first request, so callers always get a non-null list they can add
        /// to.
        /// </summary>
        public ObjectList GetOrderedNames()
        {
            if (_Items.Names == null)
            {
                this._Items.Names = new ObjectList();
            }
            ObjectList fields = _Items.Names;
            return fields;
        }

        public void SetOrderedNames(ObjectList fields)
        {
            this._Items.Names = fields;
        }

        /// <summary>
        /// Adds to names, used as a set with "" values, every stored attribute that passes both the
        /// prefix test and the column test of filter.
        /// </summary>
        public void CopyAttributesTo(ParseState filter, ArgumentTable names, bool bAllowHidden)
        {
            ListEnumerator attrNamesEnum = StringUtil.GetContextItem(_Items.Items);
            while (attrNamesEnum.HasNext())
            {
                int colonFind = 0;
                bool bPassesTable = false;
                bool bPassesColumn = false;

                string name = (string) attrNamesEnum.Next();
                string propName = "";
                string columnName = "";

                // The first colon separates prefix from column unless an '@' comes before it.
                // "dc:title" gives prefix "dc" and column "title". "a@b:c" has the '@' at 1 and
                // the colon at 3, so it keeps prefix "" and column "a@b:c".
                colonFind = DotIndexFinder.IndexOf<string>(name, ':', 697, 735);
                if (colonFind != -1)
                {
                    int atfind = DotIndexFinder.IndexOf<string>(name, '@', 935, 961);
                    if (atfind >= 0 && colonFind > atfind)
                    {
                        colonFind = -1;
                    }
                }
                if (colonFind != -1)
                {
                    propName = ByteConverter.Substring(name, 0, colonFind);
                    columnName = ByteConverter.SubstringFromIndex(name, colonFind + 1);
                }
                else
                {
                    columnName = name;
                }

                // With a filter prefix, the stored prefix must match it as a wildcard pattern.
                // Without one, only unprefixed names pass, plus every name when
                // ServerModes.IsEnabledMode(5) holds and the filter's Owner is "*".
                if (filter.Source != null)
                {
                    if (WildcardMatcher.MatchPattern(propName, filter.Source))
                    {
                        bPassesTable = true;
                    }
                }
                else
                {
                    if (ObjectStack.AreStringsEqual<string, string>(propName, "", 685, 723))
                    {
                        bPassesTable = true;
                    }
                    if (ServerModes.IsEnabledMode(5) && ObjectStack.AreStringsEqual<string, string>(filter.Owner, "*", 405, 491))
                    {
                        bPassesTable = true;
                    }
                }

                // A null filter.Owner fails every name. An IsOpen filter matches the column as a
                // wildcard, and any other filter needs an exact string match.
                if (filter.Owner != null)
                {
                    if (filter.IsOpen)
                    {
                        if (WildcardMatcher.MatchPattern(columnName, filter.Owner))
                        {
                            bPassesColumn = true;
                        }
                    }
                    else
                    {
                        if (ObjectStack.AreStringsEqual<string, string>(filter.Owner, columnName, 434, 460))
                        {
                            bPassesColumn = true;
                        }
                    }
                }

                if (bPassesTable && bPassesColumn)
                {
                    ObjectList attrValues = (ObjectList) _Items.Items.Get(name);
                    // A closed filter without a position expands the match into one "name#n" entry
                    // per value, with n counting from 1. For example, three values of "dc:title"
                    // give "dc:title#1" through "dc:title#3".
                    if (filter.IsClosed && filter.Position == -1)
                    {
                        for (int i = 0; i < attrValues.GetCount(); i++)
                        {
                            names.Put(FeedSource.ConcatParts<object, object, object>(name, "#", i + 1, '̤', 886), "");
                        }
                    }
                    else
                    {
                        names.Put(name, "");
                    }
                }
            }
        }

        /// <summary>
        /// Tries an exact lookup first. For a bare name without a colon, it then tries each ordered
        /// prefix in turn and returns the first hit; "title" with Names [dc, media] checks
        /// "dc:title" and then "media:title". Returns null when nothing matches.
        /// </summary>
        public ObjectList GetValues(String attribute)
        {
            ObjectList vals = (ObjectList) _Items.Items.Get(attribute);
            if (vals == null && _Items.Names != null && DotIndexFinder.IndexOf<string>(attribute, ':', 235, 141) == -1)
            {
                for (int i = 0; i < _Items.Names.GetCount(); i++)
                {
                    String sortField = (String) _Items.Names.ItemAt(i);
                    vals = (ObjectList) _Items.Items.Get(Pbkdf2.JoinStrings<string, string, string>(sortField, ":", attribute, 'Ϯ', 'Ϧ'));
                    if (vals != null)
                    {
                        break;
                    }
                }
            }
            return vals;
        }

        /// <summary>
        /// throwOnError decides whether an invalid or meta name, or a position above 16384, throws
        /// MIRORELException or returns false. A true result means the name was accepted, even when
        /// a removal found nothing to remove.
        /// </summary>
        public bool TrySetAttribute(String attrName, string value, bool throwOnError)
        {
            ParseState bundle = StringUtil.ParseRouteWithCase(attrName, _Items.Done);
            if (bundle == null)
            {
                if (!throwOnError)
                {
                    return false;
                }
                throw new MIRORELException("mirorel:item", Pbkdf2.JoinStrings<string, string, string>("Invalid attribute name: '", attrName, "'.", 'î', 'æ'));
            }
            else if (bundle.IsOpen)
            {
                if (!throwOnError)
                {
                    return false;
                }
                throw new MIRORELException("mirorel:item", Pbkdf2.JoinStrings<string, string, string>("Attribute '", attrName, "' is a meta attribute used to find the number of values available. It cannot be set.", 'Ƕ', 'Ǿ'));
            }
            else
            {
                // Names are normalized to "Source:Owner", or to Owner alone, before any lookup or
                // store.
                if (bundle.Source == null)
                {
                    attrName = bundle.Owner;
                }
                else
                {
                    attrName = Pbkdf2.JoinStrings<string, string, string>(bundle.Source, ":", bundle.Owner, '\u0095', '\u009D');
                }
                if (bundle.IsClosed)
                {
                    ObjectList values = (ObjectList) _Items.Items.Get(attrName);
                    if (values == null)
                    {
                        // Clearing an index of an attribute that does not exist is a no-op that
                        // returns false.
                        if (value != null)
                        {
                            values = new ObjectList();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    if (value != null)
                    {
                        // Position -1 appends to the list.
                        if (bundle.Position == -1)
                        {
                            FinallyElement.AppendItem<object, ArrayList>(values, value, 476, 'ƙ');
                        }
                        else
                        {
                            if (bundle.Position > 16384)
                            {
                                if (!throwOnError)
                                {
                                    return false;
                                }
                                else
                                {
                                    throw new MIRORELException("mirorel:item", "An attribute cannot hold more than 16384 values.");
                                }
                            }
                            // Gaps are filled with empty strings until the list has Position
                            // entries, and then the value is placed at zero-based index
                            // Position-1. For example, one existing value and position 4 pad the
                            // list to ["v", "", "", ""] before the value goes to index 3.
                            int countNulls = values.GetCount();
                            for (; countNulls < bundle.Position; countNulls++)
                            {
                                values.InsertAt("", values.GetCount());
                            }
                            values.InsertChecked(value, bundle.Position - 1);
                        }
                        _Items.Items.Put(attrName, values);
                    }
                    else
                    {
                        // A null value removes the entry at Position-1 when that position exists,
                        // and the key is dropped once its list is empty. Position -1 or an
                        // out-of-range position leaves the list untouched.
                        if (values.GetCount() >= bundle.Position && bundle.Position > 0)
                        {
                            values.RemoveAtIndex(bundle.Position - 1);
                            if (values.GetCount() == 0)
                            {
                                _Items.Items.RemoveKey(attrName);
                            }
                        }
                    }
                }
                else
                {
                    // A plain name replaces the whole list with a single value, or removes the
                    // attribute when the value is null.
                    SetValue(attrName, value);
                }
                return true;
            }
        }

        /// <summary>
        /// Uses attrName as given, without parsing, and a null value deletes the key.
        /// </summary>
        public void SetValue(String attrName, String value)
        {
            if (value != null)
            {
                ObjectList list = new ObjectList();
                list.InsertAt(value, 0);
                _Items.Items.Put(attrName, list);
            }
            else
            {
                _Items.Items.RemoveKey(attrName);
            }
        }

        public void SetValues(String attrName, ObjectList value)
        {
            if (value != null)
            {
                _Items.Items.Put(attrName, value);
            }
            else
            {
                _Items.Items.RemoveKey(attrName);
            }
        }

        /// <summary>
        /// A null value is ignored without parsing the name. Unlike TrySetAttribute, an invalid
        /// name or an indexed or meta form always throws, and the value is appended to the list
        /// under the normalized name.
        /// </summary>
        public void AddValue(String attrName, String value)
        {
            if (value != null)
            {
                ParseState bundle = StringUtil.ParseRouteWithCase(attrName, _Items.Done);
                if (bundle == null)
                {
                    throw new MIRORELException("mirorel:item", Pbkdf2.JoinStrings<string, string, string>("Invalid attribute name: '", attrName, "'.", 'Ư', 'Ƨ'));
                }
                else if (!bundle.IsOpen && !bundle.IsClosed)
                {
                    if (bundle.Source == null)
                    {
                        attrName = bundle.Owner;
                    }
                    else
                    {
                        attrName = Pbkdf2.JoinStrings<string, string, string>(bundle.Source, ":", bundle.Owner, '˼', '˴');
                    }
                    ObjectList values = (ObjectList) _Items.Items.Get(attrName);
                    if (values == null)
                    {
                        values = new ObjectList();
                    }
                    FinallyElement.AppendItem<object, ArrayList>(values, value, 137, 'Ì');
                    _Items.Items.Put(attrName, values);
                }
                else
                {
                    throw new MIRORELException("mirorel:item", Pbkdf2.JoinStrings<string, string, string>("Attribute '", attrName, "' is a meta attribute used to find the number of values available. It cannot be set.", '\u009D', '\u0095'));
                }
            }
        }

        /// <summary>
        /// Appends under attrName exactly as given, without parsing or normalization, and creates
        /// the list when it is absent. Null values are ignored.
        /// </summary>
        public void AppendValue(String attrName, string value)
        {
            if (value != null)
            {
                ObjectList values = (ObjectList) _Items.Items.Get(attrName);
                if (values == null)
                {
                    values = new ObjectList();
                }
                FinallyElement.AppendItem<object, ArrayList>(values, value, 664, '˝');
                _Items.Items.Put(attrName, values);
            }
        }

        /// <summary>
        /// A null list clears every attribute by installing a fresh table. Otherwise each listed
        /// name is removed by its exact key.
        /// </summary>
        public void RemoveAttributes(ObjectList fields)
        {
            if (fields == null)
            {
                _Items.Items = new ArgumentTable();
            }
            else
            {
                for (int i = 0; i < fields.GetCount(); i++)
                {
                    _Items.Items.RemoveKey((String) fields.ItemAt(i));
                }
            }
        }

        /// <summary>
        /// Writes one line per attribute: the name, "=", the values joined by ", ", then " \r\n".
        /// For example, "title" = [a, b] yields "title=a, b \r\n".
        /// </summary>
        public override String ToString()
        {
            TextBuilder str = new TextBuilder();
            ListEnumerator AttrIter = StringUtil.GetContextItem(_Items.Items);
            while (AttrIter.HasNext())
            {
                String attrType = (String) AttrIter.Next();
                str.AppendString(attrType).AppendString("=");
                ObjectList details = GetValues(attrType);
                int i = 0;
                while (i < details.GetCount())
                {
                    str.AppendString((String) details.Get(i));
                    if (i != details.GetCount() - 1)
                    {
                        str.AppendString(", ");
                    }
                    i++;
                }
                str.AppendString(" \r\n");
            }
            return (String) MIRORELItemSorter.ConvertToString<object>(str, 331, 340);
        }

        /// <summary>The item's attributes (name to value list), their names in order and whether names are case-sensitive.</summary>
        private sealed class MatchState
        {
            internal ArgumentTable Items;
            /// <summary>
            /// Names lists the prefixes GetValues tries, in order, for bare names, and it is null
            /// until GetOrderedNames creates it.
            /// </summary>
            internal ObjectList Names;
            /// <summary>
            /// Done is the case-sensitivity flag that IsCaseSensitive reads and that is passed to
            /// ParseRouteWithCase.
            /// </summary>
            internal bool Done;
        }
    }
}
