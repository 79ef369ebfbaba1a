/*
 * Stores named attributes that can hold several values each, kept in one of two stores: a
 * hash-style MirorelItem or a position-indexed IndexedItem. AttributeItem forwards each call to
 * the store that isHashBased selects. Reads can fall back to a list of parent items, walked in
 * list order by FindValues and CollectNames under an isResolving guard. StringHelpers2 turns names
 * into keys, indexes and wildcard requests. ComputedItem and its subclasses drop stored data and
 * compute values on demand from request, header, cookie and host information, sending most reads
 * through GetAttr and most writes through SetAttr.
 */
using System;

namespace SqlFunctions {
    /// <summary>
    /// Holds an item's name, exactly one backing store, an optional parent list for inherited
    /// lookups and an optional table of alias mappings. Operations that only make sense for one
    /// store kind throw a NamedException on the other kind.
    /// </summary>
    internal class AttributeItem {
        /// <summary>
        /// Parameterless items are named "anonymous" and are case-insensitive.
        /// </summary>
        public AttributeItem() : this("anonymous", false) {
        }
        public AttributeItem(string name) : this(name, false) {
        }
        /// <summary>
        /// Selects which of hashItem or vectorItem is live; the other one stays null. The
        /// initialiser runs before every constructor body, so it is already true when the (name,
        /// caseSensitive) constructor tests it.
        /// </summary>
        private bool isHashBased = true;
        private MirorelItem hashItem = null;
        private IndexedItem vectorItem = null;
        /// <summary>
        /// Re-entrancy guard for FindValues and CollectNames. If an item is reached again while it
        /// is still resolving, for example through a parent chain that loops back to it, the inner
        /// call finds nothing and returns instead of recursing forever.
        /// </summary>
        private bool isResolving = false;
        /// <summary>
        /// Parent items searched, in list order, when a lookup asks for inherited values; created
        /// lazily by several members.
        /// </summary>
        private ObjectList parents = null;
        public string Name = null;
        /// <summary>
        /// Alias table whose keys are normalised through ToLowerAlphaNumeric by AddMapping; it is
        /// null until the first mapping or GetAttributeMap call.
        /// </summary>
        private ExtraInfoMap attributeMap = null;
        /// <summary>
        /// Because isHashBased is still true when this body runs, this constructor builds a
        /// MirorelItem with the given case sensitivity.
        /// </summary>
        public AttributeItem(string name, bool caseSensitive) {
            Name = name;
            if (isHashBased) {
                this.hashItem = new MirorelItem(caseSensitive);
            } else {
                vectorItem = new IndexedItem(caseSensitive);
            }
        }
        /// <summary>
        /// Wraps an existing store without copying it, so later changes through either reference
        /// affect both.
        /// </summary>
        public AttributeItem(string name, MirorelItem item) {
            Name = name;
            isHashBased = true;
            this.hashItem = item;
        }
        public AttributeItem(string name, IndexedItem item) {
            Name = name;
            isHashBased = false;
            vectorItem = item;
        }
        /// <summary>
        /// Builds the copy around a duplicated store of the same kind. Parent items are not cloned:
        /// the copy gets a new list that refers to the same parent objects. Mappings are re-added
        /// through AddMapping, which normalises each key again. The value list is then set from the
        /// source's GetAllValues.
        /// </summary>
        public static AttributeItem DeepClone(AttributeItem source, bool withParents) {
            AttributeItem copy = null;
            if (source.IsHashBased()) {
                copy = new AttributeItem(source.Name, MirorelItem.Duplicate(source.hashItem));
            } else {
                copy = new AttributeItem(source.Name, IndexedItem.Clone(source.vectorItem));
            }
            if (withParents && source.parents != null) {
                copy.parents = new ObjectList();
                // Copies parent references one by one so that later AddParent or ClearParents on
                // the copy leave the source's list untouched.
                for (int index = 0; index < source.parents.GetCount(); index++) {
                    AttributeItem parent = (AttributeItem)source.parents.GetAt(index);
                    copy.parents.Add((object)parent);
                }
            }
            if (source.attributeMap != null) {
                ListEnumerator keys = StringHelpers2.GetSchema(source.attributeMap);
                while (keys.HasMore()) {
                    string key = (string)keys.NextItem();
                    copy.AddMapping(key, (string)source.attributeMap.l(key));
                }
            }
            copy.SetValues(source.GetAllValues());
            AttributeItem result = copy;
            return result;
        }
        /// <summary>
        /// Unlike DeepClone, this goes through Assign. The alias mappings are not carried over, and
        /// with withParents the copy shares the source's parent list object.
        /// </summary>
        public static AttributeItem CreateCopy(AttributeItem source, bool withParents) {
            AttributeItem copy = new AttributeItem();
            copy.Assign(source, withParents);
            AttributeItem result = copy;
            return result;
        }
        /// <summary>
        /// Overwrites this item's name, store, parents and value list from source. The previous
        /// store is dropped, and the store kind switches to match the source.
        /// </summary>
        public void Assign(AttributeItem source, bool withParents) {
            Name = source.Name;
            if (source.IsHashBased()) {
                // A fresh hash store with the source's case sensitivity receives the source's
                // attribute hash. A NamedException from SetAttributes is swallowed, which leaves
                // hashCopy without those attributes.
                MirorelItem hashCopy = new MirorelItem(source.IsFlagSet());
                try {
                    hashCopy.SetAttributes(source.GetAttributeHash());
                } catch (NamedException) {
                }
                isHashBased = true;
                this.hashItem = hashCopy;
            } else {
                // The vector copy is built from the source's index map, value list and prefixes as
                // returned by the source store; whether those are copied depends on IndexedItem.
                IndexedItem vectorCopy = new IndexedItem(source.IsFlagSet(), source.vectorItem.GetIndexMap(), source.vectorItem.GetValueList(), source.vectorItem.GetPrefixes());
                Name = source.Name;
                isHashBased = false;
                vectorItem = vectorCopy;
            }
            if (withParents) {
                // Assigns the same list object, so adding or clearing parents on either item
                // afterwards affects both.
                parents = source.parents;
            }
            SetValues(source.GetAllValues());
        }
        /// <summary>
        /// Returns a new item holding only the attributes whose names match filter, searched in
        /// parents too when inherited is set. The new item has this item's name and case
        /// sensitivity and is built by the (name, caseSensitive) constructor, so it uses a hash
        /// store.
        /// </summary>
        public virtual AttributeItem CreateFiltered(string filter, bool inherited) {
            bool caseSensitive = false;
            if (isHashBased) {
                caseSensitive = this.hashItem.IsCaseSensitive();
            } else {
                caseSensitive = vectorItem.IsCaseSensitive();
            }
            AttributeItem filtered = new AttributeItem(Name, caseSensitive);
            ObjectList names = ResolveAttrValues(filter, inherited);
            for (int index = 0; index < names.GetCount(); index++) {
                string attrName = (string)names.GetAt(index);
                if (isHashBased) {
                    // The found list is wrapped in a new ObjectList, so the filtered item does not
                    // share this item's value list.
                    filtered.ReplaceAttrValues(attrName, new ObjectList((System.Collections.ICollection)this.FindValues(attrName, inherited)));
                } else {
                    // The vector path copies a single value through GetAttr. GetAttr throws when a
                    // hash-parsed name has more than one value, but for a vector item the name is
                    // taken as it stands.
                    filtered.SetAttr(attrName, this.GetAttr(attrName, inherited));
                }
            }
            AttributeItem result = filtered;
            return result;
        }
        /// <summary>
        /// Returns the case-sensitivity setting of whichever store is live.
        /// </summary>
        public bool IsFlagSet() {
            bool flag;
            if (isHashBased) {
                flag = this.hashItem.IsCaseSensitive();
            } else {
                flag = vectorItem.IsCaseSensitive();
            }
            return flag;
        }
        public void SetFlag(bool value) {
            if (isHashBased) {
                this.hashItem.SetCaseSensitive(value);
            } else {
                vectorItem.SetCaseSensitive(value);
            }
        }
        /// <summary>
        /// Ignores a parent that is already present, compared by reference, so one parent appears
        /// at most once when added this way.
        /// </summary>
        public virtual void AddParent(AttributeItem parent) {
            if (parents == null) {
                parents = new ObjectList();
            }
            for (int index = 0; index < parents.GetCount(); index++) {
                AttributeItem existing = (AttributeItem)parents.PeekAt(index);
                if (existing == parent) {
                    return;
                }
            }
            parents.Add((object)parent);
        }
        /// <summary>
        /// Creates the list on first use, so callers always receive a non-null list they can add to
        /// directly.
        /// </summary>
        public virtual ObjectList GetParents() {
            ObjectList list;
            if (parents == null) {
                parents = new ObjectList();
            }
            list = parents;
            return list;
        }
        public virtual void SetParents(ObjectList list) {
            parents = list;
        }
        /// <summary>
        /// Empties the existing list in place; any other item sharing it through Assign or
        /// SetParents sees the change too.
        /// </summary>
        public virtual void ClearParents() {
            if (parents != null) {
                parents.Clear();
            }
        }
        public virtual void AppendAttr(string name, string value) {
            if (isHashBased) {
                this.hashItem.AddValue(name, value);
            } else {
                vectorItem.AddValue(name, value);
            }
        }
        /// <summary>
        /// A null filter or the wildcards "*" and "*:*" leave names null and pass that to the
        /// store; any other filter is first resolved to concrete names on this item alone, ignoring
        /// parents.
        /// </summary>
        public virtual void ClearAttr(string filter) {
            ObjectList names = null;
            if (filter != null && !filter.Equals("*") && !filter.Equals("*:*")) {
                names = ResolveAttrValues(filter, false);
            }
            if (isHashBased) {
                this.hashItem.RemoveAttributes(names);
            } else {
                vectorItem.RemoveNames(names);
            }
        }
        /// <summary>
        /// Only hash-based items expose the attribute hash; vector items throw.
        /// </summary>
        public ExtraInfoMap GetAttributeHash() {
            ExtraInfoMap map;
            if (isHashBased) {
                map = this.hashItem.GetAttributes();
            } else {
                throw new NamedException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
            }
            return map;
        }
        /// <summary>
        /// Returns the store's namespace list (hash) or prefix list (vector); both are handled as
        /// the item's general value list.
        /// </summary>
        public ObjectList GetAllValues() {
            ObjectList values;
            if (isHashBased) {
                values = this.hashItem.GetNamespaces();
            } else {
                values = vectorItem.GetPrefixes();
            }
            return values;
        }
        /// <summary>
        /// Appends to the list object GetAllValues returns; it does not call SetValues afterwards.
        /// </summary>
        public void AddValue(string value) {
            ObjectList values = GetAllValues();
            values.Add((object)value);
        }
        public void SetValues(ObjectList values) {
            if (isHashBased) {
                this.hashItem.SetNamespaces(values);
            } else {
                vectorItem.SetPrefixes(values);
            }
        }
        /// <summary>
        /// Merges source's store into this one according to this item's kind. Source parents are
        /// appended without the duplicate check that AddParent makes, so calling this twice lists
        /// the same parents twice.
        /// </summary>
        public virtual void CopyFrom(AttributeItem source, bool withParents) {
            if (isHashBased) {
                this.hashItem.MergeFrom(source.hashItem);
            } else {
                vectorItem.CopyFrom(source.vectorItem);
            }
            if (withParents && source.parents != null) {
                if (parents == null) {
                    parents = new ObjectList();
                }
                for (int index = 0; index < source.parents.GetCount(); index++) {
                    AttributeItem parent = (AttributeItem)source.parents.GetAt(index);
                    parents.Add((object)parent);
                }
            }
        }
        /// <summary>
        /// Only vector items have key positions; hash items throw.
        /// </summary>
        public int GetKeyIndexOf(string name) {
            int keyIndex;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
            }
            keyIndex = vectorItem.IndexOfName(name);
            return keyIndex;
        }
        /// <summary>
        /// Shortcut for GetAttr with inheritance on.
        /// </summary>
        public string GetAttrValue(string name) {
            string value = this.GetAttr(name, true);
            return value;
        }
        /// <summary>
        /// A hash item parses the name with its case setting into key, name, index and wildcard
        /// parts; a vector item uses the raw name as ParentName with no further parsing. An
        /// unparsable name gives null.
        /// </summary>
        public virtual string GetAttr(string name, bool inherited) {
            ParseState parsed = null;
            if (isHashBased) {
                parsed = StringHelpers2.ParseUriWithCase(name, this.hashItem.IsCaseSensitive());
            } else {
                parsed = new ParseState();
                parsed.ParentName = name;
            }
            if (parsed == null) {
                return null;
            }
            return this.GetAttrFromParsed(parsed, inherited);
        }
        /// <summary>
        /// Resolves a parsed name to one string. Wildcard (complete) requests gather matching names
        /// from this item and, if asked, its parents, and return the string form of the map's W
        /// result. Other requests look up the values under "key:name" or just "name".
        /// </summary>
        public virtual string GetAttrFromParsed(ParseState parsed, bool inherited) {
            string value = null;
            if (parsed.IsComplete) {
                ExtraInfoMap names = new ExtraInfoMap();
                CollectNames(parsed, names, inherited);
                value = string.Concat((object)names.W());
            } else {
                ObjectList values = null;
                if (parsed.Key == null) {
                    values = this.FindValues(parsed.ParentName, inherited);
                } else {
                    values = this.FindValues(parsed.Key + ":" + parsed.ParentName, inherited);
                }
                if (values != null) {
                    if (parsed.IsNested) {
                        // Index -1 asks for the number of values. With values ["a","b"], -1 gives
                        // "2", index 2 gives "b", and index 3 gives null because 2 < 3.
                        if (parsed.Index == -1) {
                            value = string.Concat((object)values.GetCount());
                        } else if (values.GetCount() >= parsed.Index) {
                            value = (string)values.GetAt(parsed.Index - 1);
                        }
                    } else {
                        // A plain name with more than one value throws, as the message says, so
                        // callers must pick one by index. One value is returned; zero values give
                        // null.
                        if (values.GetCount() > 1) {
                            throw new NamedException("mirorel:item", "More than one value is available for the attribute '" + parsed.ParentName + "'. Please be explicit by using a name of the form attrname#1.");
                        }
                        if (values.GetCount() == 1) {
                            value = (string)values.GetAt(0);
                        }
                    }
                }
            }
            return value;
        }
        public string GetAttrAt(string name, int index) {
            string value = this.GetIndexedAttr(name, true, index);
            return value;
        }
        /// <summary>
        /// Value indexes start at 1. With values ["x","y","z"] and index 2 the result is "y"; an
        /// index past the count gives null. Zero is rejected before any lookup.
        /// </summary>
        public virtual string GetIndexedAttr(string name, bool inherited, int index) {
            if (index == 0) {
                throw new NamedException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            string value = null;
            ObjectList values = null;
            bool caseSensitive;
            if (isHashBased) {
                caseSensitive = this.hashItem.IsCaseSensitive();
            } else {
                caseSensitive = vectorItem.IsCaseSensitive();
            }
            if (isHashBased) {
                ParseState parsed = StringHelpers2.ParseUriWithCase(name, caseSensitive);
                // Hash names must be a single plain attribute: wildcard or already-indexed names
                // are rejected, because the index comes from the argument.
                if (parsed == null || parsed.IsNested || parsed.IsComplete) {
                    throw new NamedException("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                if (parsed.Key == null) {
                    values = this.FindValues(parsed.ParentName, inherited);
                } else {
                    values = this.FindValues(parsed.Key + ":" + parsed.ParentName, inherited);
                }
            } else {
                values = this.FindValues(name, inherited);
            }
            if (values != null && values.GetCount() >= index) {
                value = (string)values.GetAt(index - 1);
            }
            return value;
        }
        /// <summary>
        /// Reads the slot at a zero-based position in the vector store. Positions outside the value
        /// list give null. A slot holding several values throws, a string slot is returned, an
        /// empty slot gives null, and any other object type throws.
        /// </summary>
        public virtual string GetAttrByIndex(int index) {
            string value;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (index < 0 || index >= vectorItem.GetValueList().GetCount()) {
                value = null;
            } else {
                if (vectorItem.GetValueAt(index) is ObjectList) {
                    throw new NamedException("mirorel:item", string.Concat((object)"More than one value is available for the attribute at index '", (object)index, (object)"'. Please be explicit by using the getAttr(index, arrayIndex) method."));
                }
                if (vectorItem.GetValueAt(index) is string) {
                    value = (string)vectorItem.GetValueAt(index);
                } else if (vectorItem.GetValueAt(index) == null) {
                    value = null;
                } else {
                    throw new NamedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.GetValueAt(index).GetType().Name);
                }
            }
            return value;
        }
        /// <summary>
        /// Reads one value of a slot through IndexedItem.GetStringAt; hash items throw.
        /// </summary>
        public virtual string GetValueAt(int index, int valueIndex) {
            string value;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            value = vectorItem.GetStringAt(index, valueIndex);
            return value;
        }
        /// <summary>
        /// Shortcut for CountAttrValues with inheritance on.
        /// </summary>
        public int GetAttrCount(string name) {
            int count = CountAttrValues(name, true);
            return count;
        }
        /// <summary>
        /// Counts the values stored under a name, following parents when inherited is set. For an
        /// indexed hash name such as the attrname#1 form named in GetAttrFromParsed's message, the
        /// count is 1 when that index is within the values found. Otherwise it is the full number
        /// of values, or 0 when nothing is found.
        /// </summary>
        public virtual int CountAttrValues(string name, bool inherited) {
            int count = 0;
            ObjectList values = null;
            bool caseSensitive = (isHashBased) ? this.hashItem.IsCaseSensitive() : vectorItem.IsCaseSensitive();
            if (isHashBased) {
                ParseState parsed = StringHelpers2.ParseUriWithCase(name, caseSensitive);
                // Wildcard names are rejected, since one count per concrete name is expected.
                if (parsed == null || parsed.IsComplete) {
                    throw new NamedException("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                if (parsed.Key == null) {
                    values = this.FindValues(parsed.ParentName, inherited);
                } else {
                    values = this.FindValues(parsed.Key + ":" + parsed.ParentName, inherited);
                }
                if (values != null) {
                    if (parsed.IsNested && values.GetCount() >= parsed.Index) {
                        count = 1;
                    } else {
                        count = values.GetCount();
                    }
                }
            } else {
                values = this.FindValues(name, inherited);
                if (values != null) {
                    count = values.GetCount();
                }
            }
            int result = count;
            return result;
        }
        /// <summary>
        /// Gives the number of values in a vector slot: the list length for a multi-valued slot, 1
        /// for a string, 0 for an empty slot or a position out of range. Any other object type
        /// throws.
        /// </summary>
        public virtual int GetValueCountAt(int index) {
            int count;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (index < 0 || index >= vectorItem.GetValueList().GetCount()) {
                count = 0;
            } else {
                if (vectorItem.GetValueAt(index) is ObjectList) {
                    count = ((ObjectList)vectorItem.GetValueAt(index)).GetCount();
                } else if (vectorItem.GetValueAt(index) is string) {
                    count = 1;
                } else if (vectorItem.GetValueAt(index) == null) {
                    count = 0;
                } else {
                    throw new NamedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + vectorItem.GetValueAt(index).GetType().Name);
                }
            }
            return count;
        }
        /// <summary>
        /// Looks in this item's own store first. Only when nothing is found there, and inheritance
        /// is asked for, does it try each parent in list order and stop at the first one that
        /// returns a non-null list. If this item is already resolving, the call returns null.
        /// </summary>
        public virtual ObjectList FindValues(string name, bool inherited) {
            ObjectList values = null;
            if (!isResolving) {
                isResolving = true;
                if (isHashBased) {
                    values = this.hashItem.GetValues(name);
                } else {
                    values = vectorItem.GetValuesOf(name);
                }
                if (values == null && inherited && parents != null) {
                    for (int index = 0; index < parents.GetCount(); index++) {
                        AttributeItem parent = (AttributeItem)parents.GetAt(index);
                        values = parent.FindValues(name, inherited);
                        if (values != null) {
                            break;
                        }
                    }
                }
                // Reset only after the parent walk, so a cycle back to this item during the walk
                // is cut off by the guard.
                isResolving = false;
            }
            ObjectList result = values;
            return result;
        }
        /// <summary>
        /// Gives the first inherited or own value, or null when the name is missing or its list is
        /// empty.
        /// </summary>
        public virtual string FindFirstValue(string name, bool inherited) {
            ObjectList values = this.FindValues(name, inherited);
            string value;
            if (values == null || values.GetCount() < 1) {
                value = null;
            } else {
                value = (string)values.GetAt(0);
            }
            return value;
        }
        /// <summary>
        /// Same lazy creation as GetParents; always returns the live list.
        /// </summary>
        public virtual ObjectList EnsureParents() {
            ObjectList list;
            if (parents == null) {
                parents = new ObjectList();
            }
            list = parents;
            return list;
        }
        /// <summary>
        /// Lists the attribute names matching filter, including names found in parents.
        /// </summary>
        public ObjectList GetAttrValues(string filter) {
            ObjectList names = ResolveAttrValues(filter, true);
            return names;
        }
        /// <summary>
        /// Adds to names every attribute name of this item that matches parsed, then repeats
        /// through the parents when inheritance is on. It uses the same isResolving guard as
        /// FindValues, so a parent that loops back to this item adds nothing a second time.
        /// </summary>
        private void CollectNames(ParseState parsed, ExtraInfoMap names, bool inherited) {
            if (!isResolving) {
                isResolving = true;
                if (isHashBased) {
                    this.hashItem.CollectNames(parsed, names, inherited);
                } else {
                    vectorItem.CollectIndexedNames(parsed, names, inherited);
                }
                if (inherited && parents != null) {
                    for (int index = 0; index < parents.GetCount(); index++) {
                        AttributeItem parent = (AttributeItem)parents.GetAt(index);
                        parent.CollectNames(parsed, names, inherited);
                    }
                }
                isResolving = false;
            }
        }
        /// <summary>
        /// Turns a wildcard filter into a list of concrete attribute names. A null filter becomes
        /// "*:*", all keys and names; a filter the parser cannot read gives an empty list. The
        /// names are gathered into a map, and its keys are copied out in the order GetSchema
        /// enumerates them.
        /// </summary>
        public virtual ObjectList ResolveAttrValues(string filter, bool inherited) {
            if (filter == null) {
                filter = "*:*";
            }
            ExtraInfoMap names = new ExtraInfoMap();
            bool caseSensitive;
            if (isHashBased) {
                caseSensitive = this.hashItem.IsCaseSensitive();
            } else {
                caseSensitive = vectorItem.IsCaseSensitive();
            }
            ParseState parsed = StringHelpers2.ParseUriWithCase(filter, caseSensitive);
            if (parsed == null) {
                return new ObjectList();
            }
            CollectNames(parsed, names, inherited);
            ObjectList list = new ObjectList();
            ListEnumerator keys = StringHelpers2.GetSchema(names);
            while (keys.HasMore()) {
                list.Add(keys.NextItem());
            }
            ObjectList result = list;
            return result;
        }
        /// <summary>
        /// Returns false on a NamedException; otherwise returns what the store reports. tryOnly is
        /// passed through to the store.
        /// </summary>
        public virtual bool TrySetAttr(string name, string value) {
            bool done;
            try {
                done = SetAttrInternal(name, value, -1, true);
            } catch (NamedException) {
                return false;
            }
            return done;
        }
        public virtual void SetAttr(string name, string value) {
            SetAttrInternal(name, value, -1, false);
        }
        /// <summary>
        /// The index is forwarded to the vector store as a position; hash stores ignore it.
        /// </summary>
        public virtual void SetAttrAt(string name, string value, int index) {
            SetAttrInternal(name, value, index, false);
        }
        /// <summary>
        /// Hash items need a single plain name and store under the parsed ElementValue; vector
        /// items store under the raw name.
        /// </summary>
        public void SetAttrValues(string name, ObjectList values) {
            if (isHashBased) {
                ParseState parsed = StringHelpers2.ParseUriWithCase(name, this.hashItem.IsCaseSensitive());
                if (parsed == null || parsed.IsNested || parsed.IsComplete) {
                    throw new NamedException("mirorel:item", "Invalid attribute name: '" + name + "'.");
                }
                ReplaceAttrValues(parsed.ElementValue, values);
            } else {
                ReplaceAttrValues(name, values);
            }
        }
        /// <summary>
        /// Index -1 means no explicit position for the vector store. tryOnly is handed to the
        /// store, which decides whether a failure throws or just returns false.
        /// </summary>
        private bool SetAttrInternal(string name, string value, int index, bool tryOnly) {
            bool done;
            if (isHashBased) {
                done = this.hashItem.TrySetAttribute(name, value, tryOnly);
            } else {
                done = vectorItem.TryAddValue(name, value, index, tryOnly);
            }
            return done;
        }
        /// <summary>
        /// Overwrites a single-valued vector slot. Multi-valued slots throw, so that one value does
        /// not silently replace a list.
        /// </summary>
        public virtual void SetValueAt(int index, string value) {
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            if (vectorItem.GetValueAt(index) is ObjectList) {
                throw new NamedException("mirorel:item", string.Concat((object)"More than one value is available for the attribute at index '", (object)index, (object)"'. Please be explicit by using the getAttr(index, arrayIndex, aval) method."));
            }
            vectorItem.SetNameAt(value, index);
        }
        /// <summary>
        /// Writes one value inside a vector slot at the given value position; hash items throw.
        /// </summary>
        public virtual void SetValueAtIndex(int index, string value, int valueIndex) {
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
            }
            vectorItem.AddNameAt(value, index, valueIndex);
        }
        public virtual void ReplaceParents(ObjectList list) {
            parents = list;
        }
        /// <summary>
        /// Replaces any existing values with one value. Vector items pass -1 as the position.
        /// </summary>
        public virtual void ReplaceAttr(string name, string value) {
            if (isHashBased) {
                this.hashItem.SetValue(name, value);
            } else {
                vectorItem.SetValueAtIndex(name, value, -1);
            }
        }
        /// <summary>
        /// Takes effect only on hash items; on vector items the call does nothing.
        /// </summary>
        public virtual void UpdateAttr(string name, string value) {
            if (isHashBased) {
                this.hashItem.SetValue(name, value);
            }
        }
        /// <summary>
        /// The vector store receives the list as a single object, which the index-based readers
        /// above then treat as a multi-valued slot.
        /// </summary>
        public virtual void ReplaceAttrValues(string name, ObjectList values) {
            if (isHashBased) {
                this.hashItem.SetValues(name, values);
            } else {
                vectorItem.StoreValue(name, (object)values);
            }
        }
        /// <summary>
        /// Loads a complete attribute hash into a hash store; vector items throw.
        /// </summary>
        public void SetAttributeHash(ExtraInfoMap map) {
            if (isHashBased) {
                this.hashItem.SetAttributes(map);
            } else {
                throw new NamedException("mirorelVectorItem", "Hashes are not supported in vector based items.");
            }
        }
        public override string ToString() {
            string text;
            if (isHashBased) {
                text = this.hashItem.ToString();
            } else {
                text = vectorItem.ToString();
            }
            return text;
        }
        /// <summary>
        /// Switches storage kind only when the requested kind differs from the current one. The old
        /// store is dropped, so all attributes and values are lost, and a new empty
        /// case-insensitive store is created. For example, a hash item given true becomes an empty
        /// vector item; given false it stays unchanged.
        /// </summary>
        public void ConvertStorage(bool vectorBased) {
            if (isHashBased == vectorBased) {
                isHashBased = !vectorBased;
                if (isHashBased) {
                    this.hashItem = new MirorelItem(false);
                    vectorItem = null;
                } else {
                    this.hashItem = null;
                    vectorItem = new IndexedItem(false);
                }
            }
        }
        /// <summary>
        /// Returns the vector store's name-to-position map; hash items throw.
        /// </summary>
        public ExtraInfoMap GetKeyIndexes() {
            ExtraInfoMap map;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
            }
            map = vectorItem.GetIndexMap();
            return map;
        }
        public void SetKeyIndexes(ExtraInfoMap map) {
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
            }
            vectorItem.SetIndexMap(map);
        }
        public bool IsVectorBased() {
            bool vectorBased = !isHashBased;
            return vectorBased;
        }
        /// <summary>
        /// Returns the vector store's slot list; hash items throw.
        /// </summary>
        public ObjectList GetValues() {
            ObjectList values;
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
            }
            values = vectorItem.GetValueList();
            return values;
        }
        public void ReplaceValues(ObjectList values) {
            if (isHashBased) {
                throw new NamedException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
            }
            vectorItem.SetValues(values);
        }
        public bool IsHashBased() {
            bool hashBased = isHashBased;
            return hashBased;
        }
        /// <summary>
        /// Looks up an alias by its normalised name. A name that does not normalise, or an item
        /// with no mappings yet, gives null.
        /// </summary>
        public virtual string GetMappedAttr(string name) {
            string key = null;
            if ((key = StringHelpers2.ToLowerAlphaNumeric(name)) == null) {
                return null;
            }
            if (attributeMap == null) {
                return null;
            }
            return (string)attributeMap.l(key);
        }
        /// <summary>
        /// Creates the table on first call and returns the live object, so callers can add entries
        /// directly, bypassing AddMapping's normalisation.
        /// </summary>
        public virtual ExtraInfoMap GetAttributeMap() {
            ExtraInfoMap map;
            if (attributeMap == null) {
                attributeMap = new ExtraInfoMap();
            }
            map = attributeMap;
            return map;
        }
        /// <summary>
        /// Skips a null or empty name or value, and a name that does not normalise. Otherwise the
        /// entry is stored under the normalised name, replacing any earlier value for that key.
        /// </summary>
        public virtual void AddMapping(string name, string value) {
            if (!(StringHelpers2.IsNullOrEmpty(name) || StringHelpers2.IsNullOrEmpty(value) || (name = StringHelpers2.ToLowerAlphaNumeric(name)) == null)) {
                if (attributeMap == null) {
                    attributeMap = new ExtraInfoMap();
                }
                attributeMap.a(name, value);
            }
        }
        /// <summary>
        /// Removes the entry only when its stored value equals value exactly, so a stale alias
        /// cannot remove a newer one.
        /// </summary>
        public virtual void RemoveMapping(string name, string value) {
            if (!(attributeMap == null || StringHelpers2.IsNullOrEmpty(name) || StringHelpers2.IsNullOrEmpty(value) || (name = StringHelpers2.ToLowerAlphaNumeric(name)) == null)) {
                string existing = (string)attributeMap.l(name);
                if (existing != null && existing.Equals(value)) {
                    attributeMap.g(name);
                }
            }
        }
    }
    /// <summary>
    /// Base for items whose values are computed, not stored. GetAttr, SetAttr, AppendAttr,
    /// ClearAttr and CopyFrom throw unless a subclass overrides them. The list-based readers are
    /// rebuilt on top of a single GetAttr value, and mapping calls are ignored. The inherited
    /// constructor still creates an unused anonymous hash store.
    /// </summary>
    internal class ComputedItem : AttributeItem {
        public override void CopyFrom(AttributeItem source, bool withParents) {
            throw new NamedException("mirorel:item", "CopyFrom operation is not supported by " + ItemName);
        }
        /// <summary>
        /// Computed attributes have one value, so only index 1 is accepted and is answered by
        /// GetAttr.
        /// </summary>
        public override string GetIndexedAttr(string name, bool inherited, int index) {
            string value;
            if (index == 1) {
                value = this.GetAttr(name, inherited);
            } else {
                throw new NamedException("mirorel:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + ItemName);
            }
            return value;
        }
        /// <summary>
        /// Returns 1 when GetAttr gives a non-null value and 0 otherwise; exceptions from GetAttr
        /// are not caught here.
        /// </summary>
        public override int CountAttrValues(string name, bool inherited) {
            int count = 1;
            int result;
            if (this.GetAttr(name, inherited) == null) {
                count = 0;
            }
            result = count;
            return result;
        }
        public override string GetAttr(string name, bool inherited) {
            throw new NamedException("mirorel:item", "getAttr operation is not supported by " + ItemName);
        }
        /// <summary>
        /// Wraps a non-null GetAttr result in a one-element list. Null, or any exception from
        /// GetAttr, gives null, which makes parent lookups in the base class move on to the next
        /// parent.
        /// </summary>
        public override ObjectList FindValues(string name, bool inherited) {
            ObjectList values = new ObjectList();
            string value = null;
            try {
                value = this.GetAttr(name, inherited);
            } catch (System.Exception) {
            }
            ObjectList result;
            if (value != null) {
                values.Add((object)value);
            } else {
                values = null;
            }
            result = values;
            return result;
        }
        /// <summary>
        /// Only the first value is kept, and errors from SetAttr are ignored, so lists sent to
        /// read-only computed items are dropped quietly.
        /// </summary>
        public override void ReplaceAttrValues(string name, ObjectList values) {
            if (values != null && values.GetCount() > 0) {
                try {
                    SetAttr(name, (string)values.GetAt(0));
                } catch (System.Exception) {
                }
            }
        }
        public override void ReplaceAttr(string name, string value) {
            try {
                SetAttr(name, value);
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Returns a new empty list, so filtering or clearing by wildcard finds no computed names
        /// unless a subclass overrides this.
        /// </summary>
        public override ObjectList ResolveAttrValues(string filter, bool inherited) {
            ObjectList names = new ObjectList();
            ObjectList result = names;
            return result;
        }
        public override void AddMapping(string name, string value) { }
        public override void RemoveMapping(string name, string value) { }
        /// <summary>
        /// Succeeds whenever SetAttr does not throw, so subclasses whose SetAttr does nothing
        /// always report true.
        /// </summary>
        public override bool TrySetAttr(string name, string value) {
            bool done;
            try {
                SetAttr(name, value);
                done = true;
            } catch (System.Exception) {
                return false;
            }
            return done;
        }
        public override void SetAttr(string name, string value) {
            throw new NamedException("mirorel:item", "setAttr operation is not supported by " + ItemName);
        }
        public override void AppendAttr(string name, string value) {
            throw new NamedException("mirorel:item", "AppendAttr operation is not supported by " + ItemName);
        }
        public override string GetMappedAttr(string name) {
            string value = null;
            return value;
        }
        public override void ClearAttr(string filter) {
            throw new NamedException("mirorel:item", "ClearAttr operation is not supported by " + ItemName);
        }
        /// <summary>
        /// Returns a new empty map on every call, so entries added to it are not kept.
        /// </summary>
        public override ExtraInfoMap GetAttributeMap() {
            ExtraInfoMap map = new ExtraInfoMap();
            return map;
        }
        /// <summary>
        /// Label used in this class's error messages; each subclass constructor replaces it.
        /// </summary>
        public string ItemName = "_dyntemp";
    }
    /// <summary>
    /// Computed item for HTTP headers. Reads and writes go through the host object built in the
    /// constructor, and name listing is filtered twice: by the filter passed in and by NameFilter.
    /// </summary>
    internal sealed class HttpHeadersItem : ComputedItem {
        private RequestContext context = null;
        private CacheManager host = null;
        public string NameFilter = "*";
        public HttpHeadersItem(RequestContext context) {
            this.context = context;
            ItemName = "_httpheaders";
            // The host comes from NullContextFactory.CreateEmptyContext, not from the request
            // context passed in.
            host = NullContextFactory.CreateEmptyContext();
        }
        /// <summary>
        /// The filtered copy keeps the same request context, and the filter becomes its NameFilter,
        /// so later listings on it are narrowed to names matching that filter.
        /// </summary>
        public override AttributeItem CreateFiltered(string filter, bool inherited) {
            HttpHeadersItem filtered = new HttpHeadersItem(this.context);
            filtered.NameFilter = filter;
            AttributeItem result = filtered;
            return result;
        }
        public override string GetAttr(string name, bool inherited) {
            string value;
            if (host != null) {
                value = host.E().n(name);
            } else {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// A header name is listed only when it matches both the caller's filter, "*" when null,
        /// and this item's NameFilter.
        /// </summary>
        public override ObjectList ResolveAttrValues(string filter, bool inherited) {
            ObjectList names;
            if (filter == null) {
                filter = "*";
            }
            names = new ObjectList();
            if (host != null) {
                string[] headers = host.E().o();
                for (int index = 0; index < headers.Length; index++) {
                    string header = headers[index];
                    if (WildcardMatcher2.IsMatch(header, filter) && WildcardMatcher2.IsMatch(header, NameFilter)) {
                        names.Add((object)header);
                    }
                }
            }
            ObjectList result = names;
            return result;
        }
        /// <summary>
        /// Content-Type, matched in any case, is also recorded on the request context's response
        /// before every header name, that one included, is passed on to the host.
        /// </summary>
        public override void SetAttr(string name, string value) {
            if (name.ToLower().Equals("content-type")) {
                this.context.response.axq = value;
            }
            if (host != null) {
                host.H().p(name, value);
            }
        }
    }
    /// <summary>
    /// Computed item answering a fixed set of environment and application names. Values come from
    /// MachineInfo, the response of the request context and ServiceManager, and writes are ignored.
    /// </summary>
    internal sealed class AboutItem : ComputedItem {
        private RequestContext context = null;
        public string NameFilter = "*";
        /// <summary>
        /// Names returned by ResolveAttrValues, in the order added.
        /// </summary>
        internal ObjectList AllowedNames = new ObjectList();
        public AboutItem(RequestContext context) {
            ItemName = "_about";
            this.context = context;
            AllowedNames.Add((object)"nodeid");
            AllowedNames.Add((object)"ec2nodeid");
            AllowedNames.Add((object)"ec2instanceid");
            AllowedNames.Add((object)"sno");
            AllowedNames.Add((object)"approot");
            AllowedNames.Add((object)"appbin");
            AllowedNames.Add((object)"env");
        }
        /// <summary>
        /// The copy's NameFilter is set but ResolveAttrValues does not read it, so listing the copy
        /// gives the full name list.
        /// </summary>
        public override AttributeItem CreateFiltered(string filter, bool inherited) {
            AboutItem filtered = new AboutItem(context);
            filtered.NameFilter = filter;
            AttributeItem result = filtered;
            return result;
        }
        /// <summary>
        /// Known names give "" when their source is null, never null. Names not matched by any
        /// branch give null, so CountAttrValues reports 0 for them.
        /// </summary>
        public override string GetAttr(string name, bool inherited) {
            string value;
            if (StringUtil.n(name, "nodeid")) {
                value = MachineInfo.E() == null ? "" : MachineInfo.E();
            } else if (StringUtil.n(name, "sno")) {
                value = context.response.E == null ? "" : context.response.E;
            } else if (StringUtil.n(name, "approot")) {
                value = context.response.X == null ? "" : context.response.X;
            } else if (StringUtil.n(name, "appbin")) {
                value = context.response.J == null ? "" : context.response.J;
            } else if (StringUtil.n(name, "env")) {
                value = ServiceManager.NetworkScheme == null ? "" : ServiceManager.NetworkScheme;
            } else {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Returns the AllowedNames list object itself, whatever filter is passed.
        /// </summary>
        public override ObjectList ResolveAttrValues(string filter, bool inherited) {
            ObjectList names;
            if (filter == null) {
                filter = "*";
            }
            names = AllowedNames;
            return names;
        }
        /// <summary>
        /// Writes are accepted and discarded, so TrySetAttr reports true.
        /// </summary>
        public override void SetAttr(string name, string value) { }
    }
    /// <summary>
    /// Computed item for cookies, read through the host object from NullContextFactory; it lists no
    /// names and ignores writes.
    /// </summary>
    internal sealed class CookieItem : ComputedItem {
        public string NameFilter = "*";
        private CacheManager host = null;
        private RequestContext context = null;
        public CookieItem(RequestContext context) {
            ItemName = "_cookies";
            host = NullContextFactory.CreateEmptyContext();
            this.context = context;
        }
        public override AttributeItem CreateFiltered(string filter, bool inherited) {
            CookieItem filtered = new CookieItem(context);
            filtered.NameFilter = filter;
            AttributeItem result = filtered;
            return result;
        }
        /// <summary>
        /// Splits at the first colon into a lower-cased prefix and a key. Only names without a
        /// prefix are looked up through the host. A prefixed name, or a cookie the host does not
        /// have, yields "" and not null.
        /// </summary>
        public override string GetAttr(string name, bool inherited) {
            string prefix = "";
            string key = name;
            string value = "";
            int colon = name.IndexOf(':');
            if (colon != -1) {
                prefix = StringUtil.h(name, 0, colon).ToLower();
                key = StringUtil.u(name, colon + 1);
            }
            if (prefix.Length <= 0) {
                if (host.E().i(key) != null) {
                    value = host.E().i(key);
                }
            }
            string result = value;
            return result;
        }
        /// <summary>
        /// Always returns an empty list, so wildcard listings show no cookies.
        /// </summary>
        public override ObjectList ResolveAttrValues(string filter, bool inherited) {
            ObjectList names;
            if (filter == null) {
                filter = "*";
            }
            names = new ObjectList();
            ObjectList result = names;
            return result;
        }
        public override void SetAttr(string name, string value) { }
    }
    /// <summary>
    /// Computed item for the incoming request. A name may carry a prefix before its first colon,
    /// such as qstring, form, server, auth or other, that selects which part of the request is
    /// read. Writes are allowed only for "transfer".
    /// </summary>
    internal sealed class RequestItem : ComputedItem {
        private CacheManager host = null;
        public RequestItem() {
            this.host = NullContextFactory.CreateEmptyContext();
            ItemName = "_request";
        }
        public override AttributeItem CreateFiltered(string filter, bool inherited) {
            RequestItem filtered = new RequestItem();
            AttributeItem result = filtered;
            return result;
        }
        /// <summary>
        /// The prefix is normalised through StringHelpers2.Resolve. With no prefix, "body" returns
        /// the request body and any other name goes to a general lookup; an unknown prefix gives
        /// null.
        /// </summary>
        public override string GetAttr(string name, bool inherited) {
            string prefix = "";
            string key = name;
            string value = null;
            int colon = name.IndexOf(':');
            if (colon != -1) {
                prefix = StringHelpers2.Resolve(StringUtil.h(name, 0, colon));
                key = StringUtil.u(name, colon + 1);
            }
            if (this.host != null) {
                HostEntry request = this.host.E();
                if (prefix.Equals("")) {
                    if (StringHelpers2.MatchesPattern(name, "body")) {
                        try {
                            string body = request.V();
                            return body;
                        } catch (System.IO.IOException ex) {
                            throw new NamedException("_request.body", "Could not read request body." + ErrorFormatter.k(ex));
                        }
                    } else {
                        value = request.S(key);
                    }
                } else if (prefix.Equals("qstring") || prefix.Equals("querystring")) {
                    value = request.b(key);
                } else if (prefix.Equals("form")) {
                    ParseState parsed = StringHelpers2.ParseUri(key);
                    if (parsed == null) {
                        return null;
                    }
                    ObjectList values = this.GetFormValues(parsed.ParentName);
                    if (values == null || values.GetCount() <= 0) {
                        return null;
                    }
                    int valueIndex = 0;
                    if (parsed.IsNested) {
                        valueIndex = parsed.Index - 1;
                    }
                    if (valueIndex < 0 || valueIndex >= values.GetCount()) {
                        return null;
                    }
                    return Utilities.ToInvariantString(values.PeekAt(valueIndex));
                } else if (prefix.Equals("server")) {
                    value = request.Q(key);
                } else if (prefix.Equals("auth")) {
                    // Only the isauthenticated key is answered, as the string form of the host's
                    // result; other auth keys give null.
                    if (StringHelpers2.MatchesPattern(key, "isauthenticated")) {
                        value = string.Concat((object)request.w());
                    }
                } else if (prefix.Equals("other")) {
                    if (StringHelpers2.MatchesPattern(key, "applicationpath")) {
                        // A null application path becomes "".
                        value = request.M() ?? "";
                    }
                }
            }
            string result = value;
            return result;
        }
        /// <summary>
        /// Names starting with "form:", in any case, skip GetAttr and return every posted value for
        /// the field. The five-character prefix is cut off before the lookup, so multi-valued form
        /// fields keep all their values. Other names take the one-value path of ComputedItem.
        /// </summary>
        public override ObjectList FindValues(string name, bool inherited) {
            ObjectList values;
            if (this.host != null && this.host.E() != null && name != null && Utilities.ToLowerInvariant2(name).StartsWith("form:")) {
                values = this.GetFormValues(StringUtil.u(name, 5));
            } else {
                values = base.FindValues(name, inherited);
            }
            return values;
        }
        /// <summary>
        /// Builds candidate names by prefixing each query key with "qstring:", each form key with
        /// "form:" and each server key with "server:", then adds "body". Each candidate is kept
        /// only if it matches filter, "*" when null, and the result keeps that order.
        /// </summary>
        public override ObjectList ResolveAttrValues(string filter, bool inherited) {
            ObjectList names;
            if (filter == null) {
                filter = "*";
            }
            names = new ObjectList();
            string candidate = "";
            string[] extraNames = new string[] { "body" };
            if (this.host != null) {
                string[] queryKeys = this.host.E().q();
                for (int index = 0; index < queryKeys.Length; index++) {
                    candidate = "qstring:" + queryKeys[index];
                    if (WildcardMatcher2.IsMatch(candidate, filter)) {
                        names.Add((object)candidate);
                    }
                }
                string[] formKeys = this.host.E().e();
                for (int index = 0; index < formKeys.Length; index++) {
                    candidate = "form:" + formKeys[index];
                    if (WildcardMatcher2.IsMatch(candidate, filter)) {
                        names.Add((object)candidate);
                    }
                }
                string[] serverKeys = this.host.E().d();
                for (int index = 0; index < serverKeys.Length; index++) {
                    candidate = "server:" + serverKeys[index];
                    if (WildcardMatcher2.IsMatch(candidate, filter)) {
                        names.Add((object)candidate);
                    }
                }
                for (int index = 0; index < extraNames.Length; index++) {
                    string extraName = extraNames[index];
                    if (WildcardMatcher2.IsMatch(extraName, filter)) {
                        names.Add((object)extraName);
                    }
                }
            }
            ObjectList result = names;
            return result;
        }
        /// <summary>
        /// Only a key of "transfer", after any prefix, is passed to the host; every other name
        /// throws, so TrySetAttr returns false for it.
        /// </summary>
        public override void SetAttr(string name, string value) {
            string key = name;
            int colon = name.IndexOf(':');
            if (colon != -1) {
                key = StringUtil.u(name, colon + 1);
            }
            if (key.Equals("transfer")) {
                if (this.host != null) {
                    this.host.E().c(value);
                }
            } else {
                throw new NamedException("mirorel:item", "You cannot set this attribute of the http request.");
            }
        }
        /// <summary>
        /// Finds the form field by a case-insensitive comparison with each posted key and returns
        /// its entries as a new list. Keys whose entries are null or empty are skipped and the
        /// search goes on; null is returned when nothing is found or the name is empty.
        /// </summary>
        private ObjectList GetFormValues(string name) {
            if (this.host != null) {
                if (this.host.E() != null) {
                    if (!Utilities.IsNullOrEmpty(name)) {
                        HostEntry request = this.host.E();
                        string[] formKeys = request.e();
                        for (int index = 0; index < formKeys.Length; index++) {
                            if (Utilities.EqualsIgnoreCase2(name, formKeys[index])) {
                                string[] entries = request.L(formKeys[index]);
                                if (entries != null) {
                                    if (entries.Length > 0) {
                                        ObjectList values = new ObjectList();
                                        for (int entry = 0; entry < entries.Length; entry++) {
                                            values.Add((object)entries[entry]);
                                        }
                                        ObjectList result = values;
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
