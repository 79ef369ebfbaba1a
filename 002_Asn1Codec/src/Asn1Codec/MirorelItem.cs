/*
 * Stores named attributes whose values are single strings, nulls or lists, using a key table that
 * maps each name to a numbered slot in a value list. When the item is not case-sensitive, names
 * pass through Utilities2.ToComparableText before storing. A name without a colon that misses in
 * the table is retried under each namespace prefix as "prefix:name". AddItem gathers repeated
 * values into a list per slot, while SetKeyValue and SetValueAt replace them and InsertAt writes
 * at a position inside a slot's list. LoadFromList removes keys but leaves their slots as null, so
 * other slot numbers stay fixed.
 */
using System;
using System.Collections;
using EvdeFen.Functions;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class MirorelItem
	{
		/// <summary>
		/// Largest slot number accepted, inclusive, so at most 4097 slots can be written.
		/// </summary>
		private const int MAX = 4096;
		/// <summary>
		/// Prefixes tried in order by LookupIndex when an unprefixed name is not found as given.
		/// </summary>
		private ObjectStack2 namespacePrefixes;
		private bool _CaseSensitive;
		private Xba.StorageTable _DATA;

		/// <summary>
		/// Builds a new item with the same case setting, then copies each key-to-slot entry, each
		/// slot of the value list at the same position, and the namespace prefixes; a null source
		/// yields null.
		/// </summary>
		static public MirorelItem Clone(MirorelItem p)
		{
			if(p == null) return null;

			MirorelItem res = new MirorelItem(p.IsCaseSensitive());
			ObjectHashtable tableNew = res.GetAttributes();
			ArrayListEnumerator enum_ = Utilities2.GetBridge(p._DATA.aIndex);
			while( enum_.HasNext() )
			{
				string key = (string) enum_.Next();
				int num = (int) p._DATA.aIndex.Get(key);
				
				tableNew.Put(key, num);
			}
	
			ObjectStack2 ialNew = res.GetItems();
			// Resizing first lets PlaceItem write each slot by position, so slot numbers held in
			// the key table stay valid.
			ialNew.Resize(p._DATA.al.GetCount());
			for(int i = 0; i < p._DATA.al.GetCount(); i++)
				ialNew.PlaceItem(p._DATA.al.GetAt(i), i);
			if(p.namespacePrefixes != null)
				for(int i = 0; i < p.namespacePrefixes.GetCount(); i++)
					res.namespacePrefixes.Add(p.namespacePrefixes.GetAt(i));
	
			return res;
		}

		/// <summary>
		/// Does nothing when p has no keys.
		/// </summary>
		public void MergeFrom(MirorelItem p)
		{
			if(p == null) return;
			if(p._DATA.aIndex == null || p._DATA.aIndex.GetCount() == 0)
				return;

			// When this item has no keys yet, its key table, value list and prefixes are cleared
			// and refilled from p's.
			if(this._DATA.aIndex == null || this._DATA.aIndex.GetCount() == 0)
			{
				if(this._DATA.aIndex == null)
					this._DATA.aIndex = new ObjectHashtable();
				else
					ConnectionObserver.ResetTable<Hashtable>(this._DATA.aIndex, 193, 157);
				ArrayListEnumerator enum_ = Utilities2.GetBridge(p._DATA.aIndex);
				while( enum_.HasNext() )
				{
					object key = enum_.Next();
					object num = p._DATA.aIndex.Get(key);
					
					this._DATA.aIndex.Put(key, num);
				}
				if(p._DATA.al != null)
				{
					if(this._DATA.al == null)
						this._DATA.al = new ObjectStack2();
					else
						TableInfoCollection.ClearList<ArrayList>(this._DATA.al, 77, 106);
					IEnumerator items = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(p._DATA.al, '\u023D', 570);
					try
					{
						while (items.MoveNext())
						{
							SIGN.AddToList<ArrayList, object>(this._DATA.al, items.Current, 681, '\u02BF');
						}
					}
					finally
					{
						IDisposable disposable = items as IDisposable;
						if(disposable != null)
							disposable.Dispose();
					}
				}
				if(p.namespacePrefixes != null)
				{
					if(this.namespacePrefixes == null)
						this.namespacePrefixes = new ObjectStack2();
					else
						TableInfoCollection.ClearList<ArrayList>(this.namespacePrefixes, 583, 608);
					IEnumerator items = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(p.namespacePrefixes, '\u02D7', 720);
					try
					{
						while (items.MoveNext())
						{
							SIGN.AddToList<ArrayList, object>(this.namespacePrefixes, items.Current, 865, '\u0377');
						}
					}
					finally
					{
						IDisposable disposable = items as IDisposable;
						if(disposable != null)
							disposable.Dispose();
					}
				}
			}
			else
			{
				// Otherwise the keys are replayed through SetKeyValue in slot order, so p's values
				// replace this item's values for shared names and new names get fresh slots here.
				// The array is sized to the larger of p's key count and value count so every slot
				// p can address fits.
				int numDetails = p._DATA.aIndex.GetCount();
				if(p._DATA.al != null && p._DATA.al.GetCount() > numDetails)
					numDetails = p._DATA.al.GetCount();

				string[] Keys = new string[numDetails];

				ObjectStack2 alTmp = null;
				
				ArrayListEnumerator enumDE = Utilities2.GetBridge(p._DATA.aIndex);
				while( enumDE.HasNext() )
				{
					string keyDE = (string) enumDE.Next();
					if(keyDE==null) continue;
					int index = (int) p._DATA.aIndex.Get(keyDE);
					// Keys whose slot lies past the array go to alTmp and are added later with a
					// null value; for example, with two keys, two values and a key at slot 5, that
					// key ends up with null.
					if(index < numDetails)
						Keys[index] = keyDE;
					else
					{
						if(alTmp == null)
							alTmp = new ObjectStack2();

						SIGN.AddToList<ArrayList, object>(alTmp, keyDE, 438, '\u01A0');
					}
				}

				int firstValueLen = p._DATA.al == null ? 0 : p._DATA.al.GetCount();

				for(int ii = 0; ii < numDetails; ii++)
				{
					string keyDE = Keys[ii];
					if(keyDE==null) continue;

					SetKeyValue(keyDE, ii < firstValueLen ? p._DATA.al.GetAt(ii) : null);
				}

				if(alTmp != null)
				{					
					for(int ii = 0; ii < alTmp.GetCount(); ii++)
					{
						SetKeyValue((string) alTmp.ReadAt(ii), null);
					}
				}
			}
		}

		/// <summary>
		/// Slots whose value was set to null by AddItem; a later AddItem on such a slot keeps that
		/// null as the first list element. hasFreeSlots mirrors whether the stack is non-empty so
		/// AddItem can skip the search.
		/// </summary>
		internal TypedStack<int> freeSlots = new TypedStack<int>();
		internal bool hasFreeSlots = false;
	
		public MirorelItem() 
		{
			_CaseSensitive = false;
			namespacePrefixes = new ObjectStack2();
			_DATA.aIndex = new ObjectHashtable();
			_DATA.al = new ObjectStack2();
		}

		public MirorelItem(bool CaseInsens)
		{
			_CaseSensitive = CaseInsens;
			namespacePrefixes = new ObjectStack2();
		
			_DATA.aIndex = new ObjectHashtable();
			_DATA.al = new ObjectStack2();
		}

		/// <summary>
		/// Keeps the given objects themselves, so the caller and this item share the same key
		/// table, value list and prefix list.
		/// </summary>
		public MirorelItem(bool CaseInsens, ObjectHashtable aI, ObjectStack2 ial, ObjectStack2 prefixes)
		{
			_CaseSensitive = CaseInsens;
			this.namespacePrefixes = prefixes;
			_DATA.aIndex =  aI;
		
			_DATA.al = ial;
		}
	
		public bool IsCaseSensitive()
		{
			return _CaseSensitive;
		}
		/// <summary>
		/// Switching to case-insensitive is refused once keys exist, because keys stored while
		/// case-sensitive were not passed through ToComparableText and lookups could then miss
		/// them; switching to case-sensitive is always allowed.
		/// </summary>
		public void SetCaseSensitive(bool val)
		{
			if (val == false)
				if (_DATA.aIndex.GetCount() > 0)
					throw new MIRORELException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			_CaseSensitive = val;
		}

		public ObjectHashtable GetAttributes()
		{
			return _DATA.aIndex;
		}
		public void SetAttributes(ObjectHashtable p)
		{
			_DATA.aIndex = p;
		}

		/// <summary>
		/// Looks only for the exact key, without the case or namespace-prefix fallbacks of IndexOf;
		/// returns -1 when absent.
		/// </summary>
		public int GetKeyIndex(string key)
		{
			int ival;
			if(MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(_DATA.aIndex, key, 26, 37))
				ival = (int) _DATA.aIndex.Get(key);
			else
				ival = -1;
				
			return ival;
		}

		
		public ObjectStack2 GetItems()
		{
			return _DATA.al;
		}
		
		/// <summary>
		/// Unlike SetValueAt, which silently ignores an index outside 0 to MAX, this throws.
		/// </summary>
		public void SetAt(string name, int index)
		{
			if(index < 0 || index > MAX)
				throw new MIRORELException("mirorel:item", "Invalid index " + index) ;

			SetValueAt((object) name, index);
		}

		/// <summary>
		/// A string slot at indexPerm becomes a list with name at position index: slot "a" with
		/// index 3 gives ["a", null, null, name], and index 0 replaces the string. A list slot is
		/// padded with nulls up to index and then name is appended, so if the list is already
		/// longer than index, name lands at the end. Any other slot content, including null,
		/// throws.
		/// </summary>
		public void InsertListItem(string name, int indexPerm, int index)
		{
			if(indexPerm < 0 || indexPerm > MAX)
				throw new MIRORELException("mirorel:item", "Invalid index " + indexPerm);
			object o = _DATA.al.ReadAt(indexPerm);
			if(o is string)
			{
				if(index == 0)
					SetValueAt((object) name, indexPerm);
				else
				{
					ObjectStack2 tmp = new ObjectStack2();
					SIGN.AddToList<ArrayList, object>(tmp, o, 200, '\u00DE');
					while(tmp.GetCount() < index)
						SIGN.AddToList<ArrayList, object>(tmp, null, 1016, '\u03EE');
					SIGN.AddToList<ArrayList, object>(tmp, name, 299, '\u013D');
					SetValueAt((object) tmp, indexPerm);
				}
			}
			else if(o is ObjectStack2)
			{
				ObjectStack2 tmp = (ObjectStack2) o;
				while(tmp.GetCount() < index)
					SIGN.AddToList<ArrayList, object>(tmp, null, 6, '\u0010');
				SIGN.AddToList<ArrayList, object>(tmp, name, 616, '\u027E');
				SetValueAt((object) tmp, indexPerm);
			}
			else
				throw new MIRORELException("mirorel:item", "Unknown data type at index: " + indexPerm);
		}

		/// <summary>
		/// Grows the value list to indexPerm + 1 entries when needed, so writing slot 5 into a
		/// 2-slot list creates slots 2 to 4 first.
		/// </summary>
		public void SetValueAt(object o, int indexPerm)
		{
			if(indexPerm < 0 || indexPerm > MAX)
				return;

			if(_DATA.al.GetCount() < (indexPerm + 1)) 
				_DATA.al.Resize(indexPerm + 1);
			_DATA.al.PlaceItem(o, indexPerm);
		}

		public object GetValue(string name)
		{
			int ind = IndexOf(name);
			return GetValueAt(ind);
		}
		/// <summary>
		/// A negative or too-large index returns null, which covers the -1 that IndexOf returns for
		/// an unknown name.
		/// </summary>
		public object GetValueAt(int permindex)
		{
			object v;
			if(permindex < 0 || permindex+1 > _DATA.al.GetCount())
				v = null;
			else
				v = _DATA.al.ReadAt(permindex);

			return v;
		}

		/// <summary>
		/// A string slot answers only valueindex 0; a list slot answers any position within its
		/// count; all other cases return null.
		/// </summary>
		public string GetStringElement(int permindex, int valueindex)
		{
			string s = null;
			if(permindex < 0 || permindex+1 > _DATA.al.GetCount())
				return null;

			object o = _DATA.al.ReadAt(permindex);
			if(o is string && valueindex == 0)
				s = (string) o;
			else if(o is ObjectStack2)
			{
				if(((ObjectStack2) o).GetCount() > valueindex)
					s = (string) ((ObjectStack2) o).ReadAt(valueindex);
			}

			return s;
		}

		/// <summary>
		/// A string value is wrapped in a new one-element list, so adding to the result does not
		/// change the item; a list value is returned as the stored list itself. Returns null for a
		/// missing name or a null slot.
		/// </summary>
		public ObjectStack2 GetList(string name)
		{
			ObjectStack2 al = null;
			object o = GetValue(name);
			if(o is string)
			{
				al = new ObjectStack2();
				SIGN.AddToList<ArrayList, object>(al, o, 140, '\u009A');
			}
			else if(o is ObjectStack2)
			{
				al = (ObjectStack2) o;
			}
			return al;
		}

		public void SetItems(ObjectStack2 al)
		{
			_DATA.al = al;
		}

		public ObjectStack2 GetNamespacePrefixes()
		{
			return namespacePrefixes; 
		}

		public void SetNamespacePrefixes(ObjectStack2 al)
		{
			namespacePrefixes = al;
		}


		/// <summary>
		/// Splits each key into a prefix and a local name at its colon, unless an '@' comes before
		/// that colon. "ns:id" gives prefix "ns" and local "id", while "a@b:c" keeps the whole key
		/// as the local name with an empty prefix.
		/// </summary>
		public void CopyMatching(ParseState cr, ObjectHashtable hshList, bool ifQuery)
		{
			ArrayListEnumerator enum_ = Utilities2.GetBridge(_DATA.aIndex);
			while (enum_.HasNext() )
			{
				bool InputOK = false;
				bool ouputOK = false;
				string key = (string) enum_.Next();
				string prefix = "";
				string keyNped = "";

				int colon = ResponseState.FindCharIndex<string>(key, ':', '\u0112', '\u012E');
				if(colon != -1)
				{
					int at = ResponseState.FindCharIndex<string>(key, '@', '\u0359', '\u0365');
					if(at >= 0 && colon > at)
						colon = -1;
				}
				if(colon != -1)
				{
					prefix = ByteConverter.Substring(key, 0, colon);
					keyNped = ByteConverter.SubstringFrom(key, colon + 1);
				}
				else
					keyNped = key;

				// With a Target pattern, the prefix must match it; without one, only an empty
				// prefix passes, or any prefix when mode 5 is supported and Source is "*".
				if(cr.Target != null)
				{
					if(WildcardMatcher.MatchPattern(prefix, cr.Target))
						InputOK = true;
				}
				else
				{
					if(MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "", 544, 605))
						InputOK = true;
					if(ServerFeatureFlags.IsSupportedMode(5) && MelmeTro.unauth_rst.StringsEqual<string, string>(cr.Source, "*", 468, 425))
						InputOK = true;
				}
				
				if(cr.Source != null)
				{
					// A read-only state matches the local name as a wildcard pattern, otherwise it
					// needs exact equality; the key is recorded only when both checks pass and
					// IsRequired is false.
					if(cr.IsReadOnly)
					{
						if(WildcardMatcher.MatchPattern(keyNped, cr.Source))
							ouputOK = true;
					}
					else
					{
						if(MelmeTro.unauth_rst.StringsEqual<string, string>(cr.Source, keyNped, 295, 346))
							ouputOK = true;
					}
				}

				if(InputOK && ouputOK && !cr.IsRequired)
					hshList.Put(key, "");
			}	
		}

		public int IndexOf(string key)
		{
			return FindIndex(key, false);
		}

		/// <summary>
		/// Returns -1 without lookup when there are no keys or the key is null or empty. A miss is
		/// retried with the ToComparableText form only when the item is case-insensitive,
		/// SkipNonStd is false and that form differs; callers pass SkipNonStd true when the key is
		/// already normalized.
		/// </summary>
		public int FindIndex(string key, bool SkipNonStd)
		{
			int ival = -1;
			if (_DATA.aIndex.GetCount() > 0 && key != null && ValueHelper.MeasureStringLength<string>(key, 440, 429) > 0)
			{
				ival = LookupIndex(key);

				if(ival == -1 && !this._CaseSensitive && !SkipNonStd)
				{
					string key1 = Utilities2.ToComparableText(key);
					if(!MelmeTro.unauth_rst.StringsEqual<string, string>(key, key1, 646, 763))
						ival = LookupIndex(key1);
				}
			}
			return ival;
		}

		/// <summary>
		/// With prefixes ["x", "y"], a miss on "id" tries "x:id" and then "y:id", and the first hit
		/// wins; keys that already contain ':' are never retried.
		/// </summary>
		private int LookupIndex(string key)
		{
			object ival = _DATA.aIndex.Get(key);
			if(ival == null && ResponseState.FindCharIndex<string>(key, ':', '\u030F', '\u0333') == -1)
			{
				for(int nind = 0; nind < namespacePrefixes.GetCount(); nind++)
				{
					string outstr = (string) namespacePrefixes.GetAt(nind);
					ival = _DATA.aIndex.Get(StringFormatter.FormatMessage<string, string, string>(outstr, ":", key, '\u008E', 162));
					if(ival != null)
						break;
				}
			}
			if(ival == null)
				return -1;
			return (int) ival;
		}
		
		/// <summary>
		/// Delegates to InsertAt and returns true on every call.
		/// </summary>
		public bool AddValueChecked(string key, string val, int valueIndex, bool bCreate)
		{
			InsertAt(key, val, valueIndex);
			return true;
		}

		/// <summary>
		/// Adds rather than replaces. A new key gets a fresh slot holding val. A repeated key turns
		/// a string slot into a list, so "a" then "b" gives ["a", "b"], and a further "c" is
		/// appended to that list.
		/// </summary>
		public void AddItem(string key, string val)
		{
			if (!this._CaseSensitive)
				key = Utilities2.ToComparableText(key);

			int index = FindIndex(key, !this._CaseSensitive);

			if (index == -1)
			{
				// New slots are numbered past both the current key count and the value list. For
				// example, with keys at slots 0 and 1, the new key gets slot 2. Slots of keys
				// removed by LoadFromList are not reused.
				index = Math.Max(_DATA.aIndex.GetCount(), _DATA.al.GetCount());
				_DATA.aIndex.Put(key, index);

				SetValueAt((object) val, index);
				if(val == null)
				{
					SIGN.AddToList<ArrayList, object>(freeSlots, (object) index, 702, '\u02A8');
					hasFreeSlots = true;
				}
			}
			else
			{
				object o = null;

				if (_DATA.al.GetCount() > index)
					o = _DATA.al.ReadAt(index);

				// An empty slot recorded in freeSlots becomes [null, val] and is dropped from the
				// stack; an empty slot not recorded there simply takes val.
				if (o == null)
				{
					int numElem = hasFreeSlots ? Frame.IndexOfItem<object, ArrayList>(freeSlots, (object) index, '\u00E9', 139) : -1;
					if (numElem >= 0)
					{
						ObjectStack2 tmp = new ObjectStack2();
						SIGN.AddToList<ArrayList, object>(tmp, null, 345, '\u014F');
						SIGN.AddToList<ArrayList, object>(tmp, val, 658, '\u0284');
						SetValueAt((object) tmp, index);
						freeSlots.PopAt(numElem);
						if (freeSlots.GetCount() == 0)
							hasFreeSlots = false;
					}
					else
					{
						SetValueAt((object) val, index);
						if(val == null)
						{
							SIGN.AddToList<ArrayList, object>(freeSlots, (object) index, 682, '\u02BC');
							hasFreeSlots = true;
						}
					}
				}
				else if (o is string)
				{
					ObjectStack2 alV = new ObjectStack2();
					SIGN.AddToList<ArrayList, object>(alV, o, 177, '\u00A7');
					SIGN.AddToList<ArrayList, object>(alV, val, 873, '\u037F');
					SetValueAt((object) alV, index);
				}
				else if (o is ObjectStack2)
				{
					((ObjectStack2)o).Add(val);
				}
			}
		}

		/// <summary>
		/// A valueIndex of -1 replaces the whole value. Otherwise val goes to that position in the
		/// slot's list: a string "a" with valueIndex 2 becomes ["a", null, val], and an unknown key
		/// with valueIndex 2 becomes [null, null, val].
		/// </summary>
		public void InsertAt(string key, string val, int valueIndex)
		{
			if(valueIndex == -1)
			{
				SetKeyValue(key, val);
				return;
			}

			object o = null;
			int index = IndexOf(key);
			if(index == -1 && valueIndex == 0)
				SetKeyValue(key, val);
			else if(index != -1 && _DATA.al.GetCount() > index)
				o = _DATA.al.ReadAt(index);

			if(o is ObjectStack2 || valueIndex > 0)
			{
				if(!(o is ObjectStack2))
				{
					ObjectStack2 tmp = new ObjectStack2();
					SIGN.AddToList<ArrayList, object>(tmp, o, 878, '\u0378');
					while(tmp.GetCount() < valueIndex)
						SIGN.AddToList<ArrayList, object>(tmp, null, 400, '\u0186');
					SIGN.AddToList<ArrayList, object>(tmp, val, 380, '\u016A');
					SetKeyValue(key, tmp);
				}
				else
				{
					ObjectStack2 tmp = (ObjectStack2) o;
					// Pads until the list has more than valueIndex entries, so ["a"] with
					// valueIndex 2 becomes ["a", null, null] before position 2 is written.
					while(tmp.GetCount() <= valueIndex)
						SIGN.AddToList<ArrayList, object>(tmp, null, 346, '\u014C');
					tmp.PlaceAt(valueIndex, val);
				}
			}
			else
				SetKeyValue(key, val);
		}

		/// <summary>
		/// Replaces the slot's value wholesale, creating the key and slot when absent; freeSlots is
		/// not updated here.
		/// </summary>
		public void SetKeyValue(string key, object val)
		{
			if (!this._CaseSensitive)
				key = Utilities2.ToComparableText(key);

			int index = IndexOf(key);
			if (index == -1)
			{
				index = Math.Max(_DATA.aIndex.GetCount(), _DATA.al.GetCount());
				_DATA.aIndex.Put(key, index);
			}
			SetValueAt(val, index);
		}

		/// <summary>
		/// Removes each listed key from the key table and nulls its slot without shrinking the
		/// list, so other keys keep their slot numbers. A null list instead replaces only the value
		/// list, leaving the key table as it is.
		/// </summary>
		public void LoadFromList(ObjectStack2 ri)
		{
			if(ri == null)
			{
				this._DATA.al = new ObjectStack2();
			}
			else
			{
				for(int i = 0; i < ri.GetCount(); i++)
				{
					string s = !_CaseSensitive ? Utilities2.ToComparableText((string) ri.GetAt(i)) : (string) ri.GetAt(i);

					// SkipNonStd is set when the name was already normalized, avoiding a second
					// lookup with the same text.
					int key = FindIndex(s, !_CaseSensitive);
					if(key != -1)
					{
						// A key found only under a namespace prefix is removed by its prefixed name.
						if(_DATA.aIndex.Get(s) == null && s.IndexOf(':') == -1)
						{
							for(int nind = 0; nind < namespacePrefixes.GetCount(); nind++)
							{
								string prefixed = (string) namespacePrefixes.GetAt(nind) + ":" + s;
								if(_DATA.aIndex.Get(prefixed) != null)
								{
									s = prefixed;
									break;
								}
							}
						}
						_DATA.aIndex.RemoveAndReturn(s);
						if(_DATA.al.GetCount() > key)
							_DATA.al.PlaceItem(null, key);
					}
				}
			}
		}

		/// <summary>
		/// Prints one line per slot in the form "[0]=value", ending each line with "\r\n".
		/// </summary>
		public override string ToString()
		{
			TextBuilder sb = new TextBuilder();
			int iii = 0;
			while(iii < _DATA.al.GetCount())
			{
				// Each slot is appended as an object, so a slot that holds a list is printed too.
				object str = _DATA.al.GetAt(iii);
				sb.Append("[").Append((object) iii).Append("]").Append("=");
				sb.Append(str);
				sb.Append("\r\n");
				iii++;
			}
			return ValueHelper2.ConvertToString<object>(sb, '\u00BE', 157);
		}
	}
}
