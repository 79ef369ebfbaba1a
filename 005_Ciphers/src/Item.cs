/*
 * Stores named values in an index-addressed list. A name table maps each attribute name to a slot
 * number, and the holder's Context list keeps the value at that slot, either a single string or an
 * ObjectList when a name has several values. Lookups go through ResolveIndex, which tries the
 * exact key, then each known prefix joined with a colon, and in case-insensitive mode the
 * StringUtil.ReadText form. SetNamedValue overwrites a slot, SetValue gathers repeated values into
 * a list, and SetPathValue places a value at a given position inside a slot's list. RemoveNames
 * leaves the removed slots as null.
 */
namespace Ciphers
{
	using MelmeTro;
	using System;

	internal sealed class Item
	{
		/// <summary>
		/// Inclusive upper bound on slot indices, so index 4096 is still accepted.
		/// </summary>
		private const int MAX_ARRAY_SIZE = 4096;

		/// <summary>
		/// Maps each attribute name to its slot index in the values list.
		/// </summary>
		private ArgumentTable m_attributesMap;
		/// <summary>
		/// Prefixes tried, in list order, as "prefix:name" when a name without a colon has no
		/// direct entry.
		/// </summary>
		private ObjectList m_prefixes;
		/// <summary>
		/// When false, names are passed through StringUtil.ReadText before they are stored or
		/// looked up.
		/// </summary>
		private bool m_csmode;
		/// <summary>
		/// Slots that SetValue filled with a null value, so that a later value for the same name
		/// turns the slot into a list that starts with that null.
		/// </summary>
		internal TypedList<int> IndexList;
		/// <summary>
		/// Set while IndexList holds entries, so SetValue only searches IndexList when it may hold
		/// something.
		/// </summary>
		internal bool hasDuplicates;
		private Sha384Hash.Holder m_holder;

		/// <summary>
		/// Copies the case mode, each name-to-index entry and the values in slot order; returns
		/// null for a null source.
		/// </summary>
		public static Item Clone(Item mirorelItem)
		{
			if (mirorelItem == null)
				return null;

			Item newitem = new Item(mirorelItem.IsCaseSensitive());
			ArgumentTable newMap = newitem.GetAttributes();
			ListEnumerator keys = StringUtil.GetContextItem(mirorelItem.m_attributesMap);
			while (keys.HasNext())
			{
				string att = (string)keys.Next();
				newMap[att] = (int)mirorelItem.m_attributesMap[att];
			}

			ObjectList elems = newitem.GetValues();
			// Sizes the new values list to the source's count before each slot is written in
			// order.
			elems.RemoveRange(mirorelItem.m_holder.Context.GetCount());

			for (int elemidx = 0; elemidx < mirorelItem.m_holder.Context.GetCount(); ++elemidx)
				elems.InsertChecked(mirorelItem.m_holder.Context.ItemAt(elemidx), elemidx);

			return newitem;
		}

		/// <summary>
		/// Merges the source's names into this item. If this item has no names yet, it takes copies
		/// of the source's map, values and prefixes. Otherwise each source name is re-added through
		/// SetNamedValue with the source value at its old index, so it may land at a different
		/// index here.
		/// </summary>
		public void MergeFrom(Item fromitem)
		{
			if (fromitem == null)
				return;

			// A source with no names contributes nothing, even if it holds values.
			if (fromitem.m_attributesMap == null || fromitem.m_attributesMap.Count <= 0)
				return;

			if (m_attributesMap == null || m_attributesMap.Count <= 0)
			{
				if (m_attributesMap == null)
					m_attributesMap = new ArgumentTable();
				else
					m_attributesMap.Clear();

				ListEnumerator keys = StringUtil.GetContextItem(fromitem.m_attributesMap);
				while (keys.HasNext())
				{
					object att = keys.Next();
					object idx = fromitem.m_attributesMap[att];
					m_attributesMap[att] = idx;
				}

				if (fromitem.m_holder.Context != null)
				{
					if (m_holder.Context == null)
						m_holder.Context = new ObjectList();
					else
						m_holder.Context.Clear();
					foreach (object o in fromitem.m_holder.Context)
						m_holder.Context.Add(o);
				}
				if (fromitem.m_prefixes != null)
				{
					if (m_prefixes == null)
						m_prefixes = new ObjectList();
					else
						m_prefixes.Clear();
					foreach (object o in fromitem.m_prefixes)
						m_prefixes.Add(o);
				}
			}
			else
			{
				// The lookup array is as long as the larger of the name count and the values
				// count. For example, the map {a:0, b:2} with values [x] gives length 2: a gets x,
				// and b, whose index 2 is out of range, goes to xtraAttrs and gets null.
				int num = fromitem.m_attributesMap.Count;
				if (fromitem.m_holder.Context != null && fromitem.m_holder.Context.GetCount() > num)
					num = fromitem.m_holder.Context.GetCount();

				ObjectList xtraAttrs = null;
				string[] attrs = new string[num];
				ListEnumerator keys = StringUtil.GetContextItem(fromitem.m_attributesMap);
				while (keys.HasNext())
				{
					string att = (string)keys.Next();
					if (att == null)
						continue;

					int idx = (int)fromitem.m_attributesMap[att];
					if (idx < num)
						attrs[idx] = att;
					else
					{
						if (xtraAttrs == null)
							xtraAttrs = new ObjectList();
						xtraAttrs.Add(att);
					}
				}

				int num2 = (fromitem.m_holder.Context == null) ? 0 : fromitem.m_holder.Context.GetCount();

				for (int attidx = 0; attidx < num; ++attidx)
				{
					string att = attrs[attidx];
					if (att == null) // nothing to copy
						continue;

					SetNamedValue(att, (attidx < num2) ? fromitem.m_holder.Context.ItemAt(attidx) : null);
				}

				if (xtraAttrs != null)
				{
					for (int i = 0; i < xtraAttrs.GetCount(); ++i)
						SetNamedValue((string)xtraAttrs.Get(i), null);
				}
			}
		}

		public Item() 
			{ m_holder = new Sha384Hash.Holder(); IndexList = new TypedList<int>(); hasDuplicates = false; m_csmode = false; m_prefixes = new ObjectList(); m_attributesMap = new ArgumentTable(); m_holder.Context = new ObjectList(); }

		public Item(bool sensitive) 
			{ m_holder = new Sha384Hash.Holder(); IndexList = new TypedList<int>(); hasDuplicates = false; m_csmode = sensitive; m_prefixes = new ObjectList(); m_attributesMap = new ArgumentTable(); m_holder.Context = new ObjectList(); }

		/// <summary>
		/// Keeps the given map and lists as they are, so later changes through this item show in
		/// the caller's objects.
		/// </summary>
		public Item(bool sensitive, ArgumentTable attributesMap, ObjectList elementValues, ObjectList prefixes) 
			{ m_holder = new Sha384Hash.Holder(); IndexList = new TypedList<int>(); hasDuplicates = false; m_csmode = sensitive; m_prefixes = prefixes; m_attributesMap = attributesMap; m_holder.Context = elementValues; }

		public bool IsCaseSensitive() { return m_csmode; }
		/// <summary>
		/// Switching to case-insensitive is refused once names exist, because names stored in
		/// case-sensitive mode never went through ReadText.
		/// </summary>
		public void SetCaseSensitive(bool sensitive) 
			{ if (!sensitive && m_attributesMap.Count > 0) throw new MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive."); m_csmode = sensitive; }

		public ArgumentTable GetAttributes() { return m_attributesMap; }
		public void SetAttributes(ArgumentTable attMap) { m_attributesMap = attMap; }

		/// <summary>
		/// Exact key lookup only, with no prefix or case fallback.
		/// </summary>
		public int IndexOfKey(string attName) { return (m_attributesMap.ContainsKey(attName)) ? (int)m_attributesMap[attName] : -1; }

		public ObjectList GetValues() { return m_holder.Context; }

		/// <summary>
		/// Stores the string att itself as the value at slot ind.
		/// </summary>
		public void SetValueAt(string att, int ind)
		{
			if (ind < 0 || ind > MAX_ARRAY_SIZE) throw new MIRORELException("mirorel:item", "Invalid index " + ind);

			PutValue(att, ind);
		}

		/// <summary>
		/// Adds att to the value at slot ind. A string slot with count 0 is replaced. Otherwise the
		/// old string becomes element 0, nulls pad the list up to count, and att is appended. For
		/// example, "x" with count 3 gives ["x", null, null, att]. An existing list that is already
		/// longer than count gets att at its end, not at count. A null or other value in the slot
		/// throws.
		/// </summary>
		public void SetNestedValue(string att, int ind, int count)
		{
			if (ind < 0 || ind > MAX_ARRAY_SIZE) throw new MIRORELException("mirorel:item", "Invalid index " + ind);

			object obj = m_holder.Context.Get(ind);

			if (obj is string)
			{
				if (count == 0)
					PutValue(att, ind);
				else
				{
					ObjectList arval = new ObjectList();
					arval.Add((string)obj);
					while (arval.GetCount() < count)
						arval.Add(null);
					arval.Add(att);
					PutValue(arval, ind);
				}
			}
			else if (obj is ObjectList)
			{
				ObjectList arval = (ObjectList)obj;
				while (arval.GetCount() < count)
					arval.Add(null);
				arval.Add(att);
				PutValue(arval, ind);
			}
			else
				throw new MIRORELException("mirorel:item", "Unknown data type at index: " + ind);
		}

		/// <summary>
		/// Out-of-range indices are dropped silently, unlike SetValueAt, which throws.
		/// </summary>
		public void PutValue(object obj, int ind)
		{
			if (ind < 0 || ind > MAX_ARRAY_SIZE) return;
			// add null values between existing element values and ind
			if (m_holder.Context.GetCount() < ind + 1)
				m_holder.Context.RemoveRange(ind + 1);
			m_holder.Context.InsertChecked(obj, ind);
		}

		public object GetByName(string attName) { int ind = FindIndex(attName); return GetByIndex(ind); }
		/// <summary>
		/// Returns null for a negative index or one past the end of the list.
		/// </summary>
		public object GetByIndex(int attName) { return ((attName < 0 || attName + 1 > m_holder.Context.GetCount())) ? null : m_holder.Context.Get(attName); }

		/// <summary>
		/// Returns the slot's string when count is 0, or element count of a list slot; any other
		/// case gives null.
		/// </summary>
		public string GetStringAt(int attName, int count) 
		{ 
			string ret = null;

			if (attName < 0 || attName + 1 > m_holder.Context.GetCount())
				return null;

			object o = m_holder.Context.Get(attName);

			if (o is string && count == 0) 
				ret = (string)o; 
			else if (o is ObjectList && ((ObjectList)o).GetCount() > count)
				ret = (string)((ObjectList)o).Get(count);

			return ret;
		}

		/// <summary>
		/// Wraps a single string in a new list. A stored list is returned as is, so changes to it
		/// alter the item.
		/// </summary>
		public ObjectList GetList(string attName)
		{
			ObjectList ret = null;

			object obj = GetByName(attName);

			if (obj is string)
			{
				ret = new ObjectList();
				ret.Add(obj);
			}
			else if (obj is ObjectList)
				ret = (ObjectList)obj;
			return ret;
		}

		public void SetValues(ObjectList ele) { m_holder.Context = ele; }

		public ObjectList GetPrefixList() { return m_prefixes; }
		public void SetPrefixList(ObjectList ind) { m_prefixes = ind; }

		/// <summary>
		/// Adds to names, with an empty value, each attribute whose prefix matches ns.Source and
		/// whose local part matches ns.Owner, unless ns.IsClosed is set.
		/// </summary>
		public void CollectMatches(ParseState ns, ArgumentTable names, bool nsOnly)
		{
			ListEnumerator keys = StringUtil.GetContextItem(m_attributesMap);
			while (keys.HasNext())
			{
				int pos = -1;
				bool bMatchedNS = false;
				bool bMatchedName = false;

				string att = (string)keys.Next();
				string attPfx = "";
				string attSfx = "";

				// The name splits at its first colon unless an '@' comes before it. For "a@b:c"
				// the '@' is at 1 and the colon at 3, so the whole name is the local part.
				pos = att.IndexOf(':');
				if (pos != -1)
				{
					int temp = att.IndexOf('@');
					if (temp >= 0 && pos > temp)
						pos = -1;
				}
				if (pos != -1)
				{
					attPfx = ByteConverter.Substring(att, 0, pos);
					attSfx = ByteConverter.SubstringFromIndex(att, pos + 1);
				}
				else
					attSfx = att;

				if (ns.Source != null)
				{
					if (WildcardMatcher.MatchPattern(attPfx, ns.Source))
						bMatchedNS = true;
				}
				else
				{
					if (attPfx == "")
						bMatchedNS = true;
					if (Asn1Codec.ServerFeatureFlags.IsSupportedMode(5) && ns.Owner == "*")
						bMatchedNS = true;
				}

				if (ns.Owner != null)
				{
					// Open states compare by wildcard pattern, others by exact equality.
					if (ns.IsOpen)
					{
						if (WildcardMatcher.MatchPattern(attSfx, ns.Owner))
							bMatchedName = true;
					}
					else if (ns.Owner == attSfx)
						bMatchedName = true;
				}

				if (bMatchedNS && bMatchedName && !ns.IsClosed)
					names[att] = "";
			}
		}

		public int FindIndex(string attName) { return ResolveIndex(attName, false); }

		/// <summary>
		/// Returns -1 for an empty map or a null or empty name. The ReadText retry runs only in
		/// case-insensitive mode and when getnew is false.
		/// </summary>
		public int ResolveIndex(string att, bool getnew)
		{
			int ret = -1;

			if (m_attributesMap.Count <= 0 || att == null || att.Length <= 0)
				return ret;

			ret = LookupIndex(att);
			if (ret == -1 && !m_csmode && !getnew)
			{
				string tmp = StringUtil.ReadText(att);
				if (att != tmp)
					ret = LookupIndex(tmp);
			}

			return ret;
		}

		private int LookupIndex(string att)
		{
			// check attributes map
			object obj = m_attributesMap[att];
			if (obj == null)
			{
				if (att.IndexOf(':') == -1)
				{
					// The first prefix that forms an existing key wins. For example, prefixes
					// ["x","y"] and name "n" try "x:n", then "y:n".
					for (int i = 0; i < m_prefixes.GetCount(); ++i) // ns aware
					{
						string ns = (string)m_prefixes.ItemAt(i);
						obj = m_attributesMap[ns + ":" + att];
						if (obj != null)
							break;
					}
				}
			}
			return (obj == null) ? -1 : (int)obj;
		}

		/// <summary>
		/// Hands the value to SetPathValue and always returns true.
		/// </summary>
		public bool AddValue(string att, string val, int count, bool csmode)
		{
			SetPathValue(att, val, count);
			return true;
		}

		/// <summary>
		/// Unlike SetNamedValue, a repeated name here gathers values: a string slot becomes [old,
		/// val], and a list slot gets val appended.
		/// </summary>
		public void SetValue(string att, string val)
		{
			// check if attribute exists, if not create it
			if (!m_csmode)
				att = StringUtil.ReadText(att);

			int ind = ResolveIndex(att, m_csmode == false);

			if (ind == -1)
			{
				// A new name gets the next free index, which is the larger of the map count and
				// the values list length. For example, with three names it gets index 3. Slots
				// kept by removed names are not reused.
				ind = Math.Max(m_attributesMap.Count, m_holder.Context.GetCount());
				m_attributesMap[att] = ind;
				PutValue(val, ind);
				if (val == null)
				{
					IndexList.Add(ind);
					hasDuplicates = true;
				}
			}
			else
			{
				object obj = null;
				int attCacheIdxIdx;

				if (m_holder.Context.GetCount() > ind)
					obj = m_holder.Context.Get(ind);

				if (obj == null)
				{
					if (hasDuplicates)
						attCacheIdxIdx = IndexList.IndexOf(ind);
					else
						attCacheIdxIdx = -1;

					// A slot recorded in IndexList holds a null that counts as a real first value,
					// so it becomes [null, val] and leaves IndexList.
					if (attCacheIdxIdx >= 0)
					{
						ObjectList cache = new ObjectList();
						cache.Add(null);
						cache.Add(val);
						PutValue(cache, ind);
						IndexList.TakeAt(attCacheIdxIdx);
						if (IndexList.GetCount() == 0)
							hasDuplicates = false;
					}
					else
					{
						PutValue(val, ind);
						if (val == null)
						{
							IndexList.Add(ind);
							hasDuplicates = true;
						}
					}
				}
				else if (obj is string)
				{
					ObjectList att_list = new ObjectList();
					att_list.Add(obj);
					att_list.Add(val);
					PutValue(att_list, ind);
				}
				else if (obj is ObjectList)
				{
					((ObjectList)obj).Add(val);
				}
			}
		}

		/// <summary>
		/// A count of -1 simply overwrites. Otherwise val goes to position count in the slot's
		/// list. A non-list slot "a" with count 2 becomes ["a", null, val]. An unknown name with
		/// count 0 is simply added.
		/// </summary>
		public void SetPathValue(string att, string val, int count) 
		{
			if (count == -1)
				SetNamedValue(att, val);
			else
			{
				object val_obj = null;
				int ind = FindIndex(att);
				if (ind == -1 && count == 0) 
					SetNamedValue(att, val);
				else
				{
					if (ind != -1 && m_holder.Context.GetCount() > ind) // exists, add count values to it
						val_obj = m_holder.Context.Get(ind);
					if (val_obj is ObjectList || count > 0)
					{
						ObjectList vals = null;
						if (!(val_obj is ObjectList)) // add existing value to new list
						{
							vals = new ObjectList();
							vals.Add(val_obj);
							while (vals.GetCount() < count)
								vals.Add(null);
							vals.Add(val);
							SetNamedValue(att, vals);
						}
						else
						{
							vals = (ObjectList)val_obj;
							// Pads with nulls until position count exists, then writes val there.
							while (vals.GetCount() <= count)
								vals.Add(null);
							vals.InsertRef(count, val);
						}
					}
					else
						SetNamedValue(att, val);
				}
			}
		}

		/// <summary>
		/// Overwrites the slot. A new name gets the next free index, as in SetValue.
		/// </summary>
		public void SetNamedValue(string att, object val)
		{
			if (!m_csmode)
				att = StringUtil.ReadText(att);

			int attIdx = FindIndex(att);

			if (attIdx == -1)
			{
				attIdx = Math.Max(m_attributesMap.Count, m_holder.Context.GetCount());
				m_attributesMap[att] = attIdx;
			}
			PutValue(val, attIdx);
		}

		/// <summary>
		/// A null argument empties the values list but keeps the name table.
		/// </summary>
		public void RemoveNames(ObjectList elementValues)
		{
			if (elementValues == null) {m_holder.Context = new ObjectList(); return;}

			for (int i = 0; i < elementValues.GetCount(); ++i)
			{
				string val_obj = m_csmode ? (string)elementValues.ItemAt(i) : StringUtil.ReadText((string)elementValues.ItemAt(i)); 
				int i_att_idx = ResolveIndex(val_obj, !m_csmode);
				if (i_att_idx != -1)
				{
					// When the plain name has no entry, the key to remove is the first prefixed
					// form that exists, matching LookupIndex.
					if (m_attributesMap[val_obj] == null && val_obj.IndexOf(':') == -1)
					{
						for (int p = 0; p < m_prefixes.GetCount(); ++p)
						{
							string pfxKey = (string)m_prefixes.ItemAt(p) + ":" + val_obj;
							if (m_attributesMap[pfxKey] != null)
							{
								val_obj = pfxKey;
								break;
							}
						}
					}
					m_attributesMap.Remove(val_obj);
					// The slot is set to null rather than removed, so the other names keep their
					// indices.
					if (m_holder.Context.GetCount() > i_att_idx)
						m_holder.Context.InsertChecked(null, i_att_idx);
				} 
			}
		}

		/// <summary>
		/// Writes one line per slot in the form "[index]=value", ending each with CR LF.
		/// </summary>
		public override string ToString()
		{
			TextBuilder xml = new TextBuilder();
			for (int i = 0; i < m_holder.Context.GetCount(); ++i)
			{
				object valObj = m_holder.Context.ItemAt(i);
				string val = (valObj == null) ? null : valObj.ToString();

				xml.AppendString("[").AppendObject(i).AppendString("]").AppendString("=");
				xml.AppendString(val);
				xml.AppendString("\r\n");
			}

			return xml.ToString();
		}
		/// <summary>
		/// Background threads do not keep the process alive once all foreground threads have ended.
		/// </summary>
		internal static void SetIsBackground(System.Threading.Thread thread, bool value, int key1, int key2)
		{
			thread.IsBackground = value;
		}
	}
}
