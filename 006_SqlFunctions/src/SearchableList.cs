namespace SqlFunctions
{
    /// <summary>
    /// A list with a lazily built, case-insensitive key index. Any change to the items must clear
    /// the index so lookups see the new positions.
    /// </summary>
    internal abstract class SearchableList<TItem>
    {
        protected internal ExpressionList<TItem> items = null;

        private TypedHashtable<string, int> nameIndex = null;

        public abstract int Compare(TItem p0, TItem p1);
        protected internal abstract string GetKey(TItem p0);
        protected internal SearchableList(TItem[] values)
        {
            items = new ExpressionList<TItem>();
            foreach (TItem item in values)
            {
                items.Add(item);
            }
        }

        public int Count()
        {
            return items.GetCount();
        }

        public void Sort()
        {
            items.Sort(Compare);
            ClearIndex();
        }

        /// <summary>
        /// Keeps only matching items. Items whose key or property value is null are always dropped,
        /// and an unknown searchCondition keeps every other item.
        /// </summary>
        public void Filter(int searchCondition, string keyword, string property)
        {
            // The keyword must not be null. Both sides are lower-cased so the match ignores case.
            keyword = keyword.ToLower();
            ExpressionList<TItem> filtered = new ExpressionList<TItem>();
            ItemEnumerator<TItem> enumerator = items.GetCursor();
            try
            {
                while (enumerator.MoveNext())
                {
                    TItem item = enumerator.Current;
                    string text = ((property == null) ? GetKey(item) : GetValue(item, property));
                    if (text != null)
                    {
                        text = Utilities.ToLowerInvariant(text);
                        bool flag = true;
                        switch (searchCondition)
                        {
                            case 1:
                                flag = StringUtil.n(text, keyword);
                                break;
                            case 4:
                                flag = text.Contains(keyword);
                                break;
                            case 2:
                                flag = text.StartsWith(keyword);
                                break;
                            case 3:
                                flag = text.EndsWith(keyword);
                                break;
                            case 5:
                                flag = Utilities.MatchesLikePattern(keyword, text);
                                break;
                        }
                        if (flag)
                        {
                            filtered.Add(item);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            items = filtered;
            ClearIndex();
        }

        public void AppendAll(SearchableList<TItem> list)
        {
            Append(list, null);
        }

        /// <summary>
        /// With a null keyword, all items of list are appended. Otherwise, a single item found
        /// under keyword is appended, or nothing if the key is absent.
        /// </summary>
        public void Append(SearchableList<TItem> list, string keyword)
        {
            if (keyword != null)
            {
                if (Contains(keyword))
                {
                    items.Add(Get(keyword));
                    nameIndex = null;
                }
            }
            else
            {
                items.AddRange(list.items);
                nameIndex = null;
            }
        }

        public void Add(TItem obj)
        {
            items.Add(obj);
        }

        public void Remove(TItem obj)
        {
            items.Remove(obj);
            ClearIndex();
        }

        public virtual string GetColumnName3(int columnIndex, string property)
        {
            throw new NamedException("ColumnCollection", "Not Implemented.");
        }

        public virtual string GetColumnName2(string columnName, string property)
        {
            throw new NamedException("ColumnCollection", "Not Implemented.");
        }

        public virtual string[] GetColumnNamesAt(int columnIndex, string property)
        {
            throw new NamedException("ColumnCollection", "Not Implemented.");
        }

        public virtual string[] GetColumnNamesFor(string columnName)
        {
            throw new NamedException("ColumnCollection", "Not Implemented.");
        }

        /// <summary>
        /// Any exception while building or reading the index is turned into false.
        /// </summary>
        public bool Contains(string keyName)
        {
            try
            {
                BuildIndex();
                // A null key becomes "", and empty keys are never indexed, so it is never found.
                string text = ((keyName == null) ? "" : keyName.ToUpper());
                return nameIndex.ContainsKey(text);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public void ClearIndex()
        {
            nameIndex = null;
        }

        /// <summary>
        /// Throws through ThrowKeyNotFound when the key is missing. The -1 is reached only if an
        /// override does not throw.
        /// </summary>
        public int IndexOf(string keyName)
        {
            BuildIndex();
            string key = ((keyName == null) ? "" : keyName.ToUpper());
            int result;
            if (nameIndex.ContainsKey(key))
            {
                result = nameIndex.Get(key);
            }
            else
            {
                ThrowKeyNotFound(keyName);
                result = -1;
            }
            return result;
        }

        public bool IsEmpty()
        {
            bool result = items == null || items.GetCount() <= 0;
            return result;
        }

        /// <summary>
        /// Indexes outside 0..Count-1 go to ThrowIndexOutOfRange. The default value is returned
        /// only if an override does not throw.
        /// </summary>
        public TItem GetAt(int index)
        {
            TItem result = default(TItem);
            if (index > -1 && index < items.GetCount())
            {
                result = items.GetAt(index);
            }
            else
            {
                ThrowIndexOutOfRange(index);
                result = default(TItem);
            }
            return result;
        }

        internal ExpressionList<TItem> GetItems()
        {
            ExpressionList<TItem> arrayList = items;
            return arrayList;
        }

        protected internal virtual void ThrowIndexOutOfRange(int i)
        {
            throw new NamedException("Collection", "The index '" + i + "' is out of range.");
        }

        protected internal virtual void ThrowKeyNotFound(string keyName)
        {
            throw new NamedException("Collection", "The key '" + keyName + "' can't be found in the collection");
        }

        protected internal virtual string GetValue(TItem obj, string property)
        {
            string result = null;
            return result;
        }

        protected internal TItem Get(string keyName)
        {
            BuildIndex();
            string key = ((keyName == null) ? "" : keyName.ToUpper());
            if (nameIndex.ContainsKey(key))
            {
                int index = nameIndex.Get(key);
                TItem result = items.GetAt(index);
                return result;
            }
            ThrowKeyNotFound(keyName);
            TItem val = default(TItem);
            TItem result2 = val;
            return result2;
        }

        /// <summary>
        /// Case-insensitive comparison where null sorts before any string and two nulls are equal:
        /// (null, "a") gives -1.
        /// </summary>
        protected internal int CompareNames(string text1, string text2)
        {
            text1 = ((text1 == null) ? null : text1.ToLower());
            text2 = ((text2 == null) ? null : text2.ToLower());
            int result = ((text1 == null) ? ((text2 == null) ? 0 : (-1)) : ((text2 == null) ? 1 : text1.CompareTo(text2)));
            return result;
        }

        /// <summary>
        /// Keys are upper-cased. With duplicate keys the later position wins, because Replace
        /// overwrites the earlier entry. Items with null or empty keys are skipped, but they still
        /// take up a position.
        /// </summary>
        private void BuildIndex()
        {
            if (nameIndex == null)
            {
                nameIndex = new TypedHashtable<string, int>();
                int num = -1;
                ItemEnumerator<TItem> enumerator = items.GetCursor();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        TItem element = enumerator.Current;
                        num++;
                        string text = GetKey(element);
                        if (!Utilities.IsNullOrEmpty(text))
                        {
                            string key = text.ToUpper();
                            nameIndex.Replace(key, num);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
        }
    }
}
