namespace SqlFunctions { 
	/// <summary>
	/// An MIROREL Item represents a set of attributes and values, stored by index.
	/// </summary>
	internal sealed class IndexedItem { 

		/// <summary>
		/// This item's attribute names.
		/// Each key maps to an integer, which indexes into values.
		/// </summary>
		private ExtraInfoMap names;

		/// <summary>
		/// The list of values of attributes seen so far.
		/// </summary>
		private ObjectList values;

		/// <summary>
		/// The prefixes tried when a simple name is not found directly.
		/// </summary>
		private ObjectList prefixes;

		/// <summary>
		/// Whether the keys of the names map are case sensitive.
		/// </summary>
		private bool caseSensitive;

		/// <summary>
		/// Makes a deep clone of this object.
		/// </summary> 
		public static IndexedItem Clone(IndexedItem input) {
			if (input == null) return null;

			// Clone the names.
			IndexedItem item = new IndexedItem(input.IsCaseSensitive());

			ExtraInfoMap newnames = item.GetIndexMap();

			// Name indexes are copied as they are, so the clone resolves each name to the same
			// position.
			for (ListEnumerator aItem = StringHelpers2.GetSchema(input.names) ; aItem.HasMore() ; ) {
				string key = (string)aItem.NextItem();
				int value = (int)input.names.GetValue(key);
				newnames.a(key, value);
			}

			// Clone the values.
			ObjectList newvalues = item.GetValueList();
			// The value list is sized first so Overwrite can fill each position in turn.
			newvalues.SetSize(input.values.GetCount());

			for (int i = 0; i < input.values.GetCount(); i++)
			{
				newvalues.Overwrite(input.values.GetAt(i), i);
			}

			return item;
		}

		/// <summary>
		/// Loads the contents of the passed in item into this item.
		/// An empty item takes a copy of everything; otherwise the values are stored by name in index order.
		/// </summary> 
		public void CopyFrom(IndexedItem copy) {
			if (copy == null) return;

			// An empty source leaves this item unchanged.
			if (copy.names == null || copy.names.GetCount() <= 0) return;

			// An empty target takes copies of the source's names, values and prefixes, keeping the
			// source's indexes.
			if (names == null || names.GetCount() <= 0) {
				if (names == null) {
					names = new ExtraInfoMap();
				}
				else {
					names.Clear();
				}

				for (ListEnumerator aItem = StringHelpers2.GetSchema(copy.names) ; aItem.HasMore() ; ) {
					object key = aItem.NextItem();
					names.a(key, copy.names.GetValue(key));
				}

				if (copy.values != null) {
					if (values == null) {
						values = new ObjectList();
					}
					else {
						values.Clear();
					}

					foreach (object value in copy.values) {
						values.Add(value);
					}
				}

				if (copy.prefixes != null) {
					if (prefixes == null) {
						prefixes = new ObjectList();
					}
					else {
						prefixes.Clear();
					}

					foreach (object prefix in copy.prefixes) {
						prefixes.Add(prefix);
					}
				}
			}
			else {
				// The array is sized to whichever is larger, the name count or the value count, so
				// every index that has a value has a slot.
				int count = copy.names.GetCount();
				if (copy.values != null && copy.values.GetCount() > count) {
					count = copy.values.GetCount();
				}

				ObjectList extra = null;
				string[] ordered = new string[count];

				for (ListEnumerator aItem = StringHelpers2.GetSchema(copy.names) ; aItem.HasMore() ; ) {
					string keyName = (string)aItem.NextItem();

					if (keyName == null) continue;

					int keyValue = (int)copy.names.GetValue(keyName);

					// Names whose index lies past the end of the array are stored last with a null
					// value, so they still become known names.
					if (keyValue < count) {
						ordered[keyValue] = keyName;
					}
					else {
						if (extra == null) {
							extra = new ObjectList();
						}
						extra.Add(keyName);
					}
				}

				int valueCount = copy.values == null ? 0 : copy.values.GetCount();

				// Names are stored in source index order, so new names are given indexes in that
				// same order when they are added here.
				for (int i = 0; i < count; i++) {
					string keyName = ordered[i];

					if (keyName == null) continue;

					StoreValue(keyName, i < valueCount ? copy.values.GetAt(i) : null);
				}

				if (extra != null) {
					for (int i = 0; i < extra.GetCount(); i++) {
						StoreValue((string)extra.PeekAt(i), null);
					}
				}
			}
		}	

		/// <summary>
		/// The indexes whose value was stored as null.
		/// </summary>
		internal TypedList<int> freeIndexes = new TypedList<int>();
		internal bool hasFreeIndexes = false;

		/// <summary>
		/// Whatever attributes are added to this object are case-insensitive,
		/// unless another constructor is used.
		/// </summary> 
		public IndexedItem() {
			caseSensitive = false;
			prefixes = new ObjectList();
			names = new ExtraInfoMap();
			values = new ObjectList();
		}

		/// <summary>
		/// The case sensitivity of the item is set according to the passed in value.
		/// </summary> 
		public IndexedItem(bool caseSensitive) {
			this.caseSensitive = caseSensitive;
			prefixes = new ObjectList();
			names = new ExtraInfoMap();
			values = new ObjectList();
		}
		
		/// <summary>
		/// Creates an item using the given case sensitivity and the given structures.
		/// </summary>
		public IndexedItem(bool caseSensitive, ExtraInfoMap names, ObjectList values, ObjectList prefixes) {
			this.caseSensitive = caseSensitive;
			this.prefixes = prefixes;
			this.names = names;
			this.values = values;
		}

		/// <summary>
		/// Returns the case sensitivity of this MIROREL Item.
		/// </summary> 
		public bool IsCaseSensitive() {
			return caseSensitive;
		}

		/// <summary>
		/// Changes the case sensitivity of this item to be the passed in value.
		/// </summary>
		public void SetCaseSensitive(bool caseSensitive) {
			if (!caseSensitive && (names.GetCount() > 0)) {
				throw new NamedException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}

			this.caseSensitive = caseSensitive;
		}
		
		/// <summary>
		/// Returns the map from attribute names to value indexes.
		/// </summary>
		public ExtraInfoMap GetIndexMap() {
			return names;
		}

		public void SetIndexMap(ExtraInfoMap input) {
			names = input;
		}

		public int IndexOfName(string key) {
			if (names.ContainsKey(key)) {
				return (int)names.GetValue(key);
			}
			return -1;
		}

		public ObjectList GetValueList() {
			return values;
		}

		public void SetNameAt(string value, int index) {
			// Indexes are limited to 0 to 4096, the same range SetValueAt accepts.
			if (index < 0 || index > 4096) throw new NamedException("mirorel:item", "Invalid index " + index);

			SetValueAt(value, index);
		}

		/// <summary>
		/// Adds a value at a position in the list stored at an index, turning a single value into a list as needed.
		/// </summary>
		public void AddNameAt(string value, int index, int position)
		{
			if (index < 0 || index > 4096) throw new NamedException("mirorel:item", "Invalid index " + index);

			object current = values.PeekAt(index);

			// A single string at position 0 is simply replaced; any later position turns the value
			// into a list with null padding, so position 3 gives the old value, two nulls and then
			// the new value.
			if (current is string)
			{
				if (position == 0)
				{
					SetValueAt(value, index);
				}
				else
				{
					ObjectList list = new ObjectList();
					list.Add((string)current);
					while (list.GetCount() < position)
						list.Add(null);
					list.Add(value);
					SetValueAt(list, index);
				}
			}
			else if (current is ObjectList)
			{
				ObjectList list = (ObjectList)current;
				while (list.GetCount() < position)
					list.Add(null);
				list.Add(value);
				SetValueAt(list, index);
			}
			else
			{
				throw new NamedException("mirorel:item", "Unknown data type at index: " + index);
			}
		}

		/// <summary>
		/// Puts the passed in value at the index, growing the value list as needed.
		/// Indexes outside 0 to 4096 are ignored.
		/// </summary>
		public void SetValueAt(object value, int index) {
			// Out-of-range indexes are dropped silently, so callers get no error for them.
			if (index < 0 || index > 4096) return;

			if (values.GetCount() < index + 1)
				values.SetSize(index + 1);

			values.Overwrite(value, index);
		}

		public object GetValue(string key) {
			int index = IndexOf(key);

			object res = GetValueAt(index);

			return res;
		}

		public object GetValueAt(int index) {
			if (index < 0) return null;

			if (index + 1 > values.GetCount()) return null;

			return values.PeekAt(index);
		}

		public string GetStringAt(int index, int move) {
			string res = null;

			if ((index < 0) || (index + 1 > values.GetCount())) return null;

			object valObj = values.PeekAt(index);
			
			// A plain string counts only as position 0; any other position on a string gives null.
			if (valObj is string && move == 0)
			{
				res = (string)valObj;
			}
			else if (valObj is ObjectList)
			{
				if (((ObjectList)valObj).GetCount() > move)
				{
					res = (string)((ObjectList)valObj).PeekAt(move);
				}
			}

			return res;
		}

		public ObjectList GetValuesOf(string simpleName) {
			ObjectList AValues = null;
			object o = GetValue(simpleName);
			if (o is string)
			{
				AValues = new ObjectList();
				AValues.Add(o);
			}
			else if (o is ObjectList)
			{
				AValues = (ObjectList)o;
			}

			return AValues;
		}

		public void SetValues(ObjectList values) {
			this.values = values;
		}

		public ObjectList GetPrefixes() {
			return prefixes;
		}

		public void SetPrefixes(ObjectList value) {
			prefixes = value;
		}

		/// <summary>
		/// Adds the names of this item's attributes that match the passed in definition to the passed in table.
		/// </summary>
		public void CollectIndexedNames(ParseState itemDef, ExtraInfoMap myItems, bool caseSensitive) {
			for (ListEnumerator aItem = StringHelpers2.GetSchema(names) ; aItem.HasMore() ; ) {
				int colonPos = 0;
				bool tableNameMatch = false;	// does the item have the correct table name?
				bool columnNameMatch = false;	// does the item have the correct column name?

				string objectName = (string)aItem.NextItem();	 
				string tableName = "";
				string columnName = "";

				colonPos = objectName.IndexOf(':');
				if (colonPos != -1)
				{
					int placeholder = objectName.IndexOf('@');

					if (placeholder >= 0 && colonPos > placeholder)
					{
						colonPos = -1;
					}
				}

				if (colonPos != -1) {
					tableName = StringUtil.h(objectName, 0, colonPos);
					columnName = StringUtil.u(objectName, colonPos + 1);
				}
				else {
					columnName = objectName;
				}
				
				if (itemDef.Key != null)
				{
					if (WildcardMatcher2.IsMatch(tableName, itemDef.Key))
					{
						tableNameMatch = true;
					}
				}
				else { // only equals empty or '*'
					if (tableName.Equals(""))
						tableNameMatch = true;
					else if (ServerFeatures.IsFeatureEnabled(5) && (itemDef.ParentName.Equals("*")))
						tableNameMatch = true;
				}
				if (itemDef.ParentName != null)
				{
					if (itemDef.IsComplete)
					{
						if (WildcardMatcher2.IsMatch(columnName, itemDef.ParentName))
						{
							columnNameMatch = true;
						}
					}
					else 
					{
						if (itemDef.ParentName.Equals(columnName))
							columnNameMatch = true;
					}
				}
				
				if (tableNameMatch && columnNameMatch && !itemDef.IsNested) {
					myItems.a(objectName, "");
				}
			}	// end-for every item in this MIRORELItem	
		}

		/// <summary>
		/// Returns the index of the value stored under the key, or -1.
		/// </summary>
		public int IndexOf(string key) {
			return FindIndex(key, false);
		}
		
		/// <summary>
		/// Returns the index of the value stored under the key, or -1.
		/// Unless the item is case sensitive or exactOnly is set, the resolved form of the key is tried too.
		/// </summary>
		public int FindIndex(string key, bool exactOnly) {
			int result = -1;

			// An empty item, or a null or empty key, always returns -1.
			if (names.GetCount() == 0 || key == null || key.Length == 0) return result; 

			result = IntLookup(key);

			// A case-sensitive item never tries the resolved form, so only an exact or prefixed
			// match counts.
			if (result != -1 || caseSensitive || exactOnly) return result;

			// If the key contains the table name, then try removing it.
			string keyName = StringHelpers2.Resolve(key);

			if (!key.Equals(keyName))
			{
				result = IntLookup(keyName);
			}

			return result;

		}
		
		private int IntLookup(string key) {
			object resultObj = names.GetValue(key);
			
			if (resultObj == null)
			{
				// Prefixes are tried only for simple names, and the first "prefix:name" found
				// wins.
				if (key.IndexOf(':') == -1)
				{
					for (int i = 0; i < prefixes.GetCount(); i++)
					{
						string keyVariant = (string)prefixes.GetAt(i);

						resultObj = names.GetValue(keyVariant + ":" + key);

						if (resultObj != null) break;
					}
				}
			}

			int result;

			if (resultObj == null) 
				result = -1;
			else
				result = (int)resultObj;

			return result;
		}

		/// <summary>
		/// Adds this key value pair at the given position of the attribute's values.
		/// </summary>
		/// <param name="key">The name of the attribute.</param>
		/// <param name="value">The value of the attribute.</param>
		/// <param name="arrayIndex">The position in the attribute's values, or -1 for a single value.</param>
		/// <returns>Always true.</returns>
		public bool TryAddValue(string key, string value, int arrayIndex, bool unused) {
			SetValueAtIndex(key, value, arrayIndex);
			
			return true;
		}

		/// <summary>
		/// Adds the value to the attribute. A second value for the same attribute turns it into a list of values.
		/// </summary>
		public void AddValue(string key, string value) {
			if (!caseSensitive)
				key = StringHelpers2.Resolve(key);

			// A new name takes the next index, which is the current name count, so indexes stay in
			// step with the order names are added.
			int index = FindIndex(key, !caseSensitive);

			if (index == -1)
			{
				index = names.GetCount();
				names.a(key, index);
				SetValueAt(value, index);

				// A null stored for a new name is recorded as a free index, so a later value for
				// that name turns it into a list that keeps the null as its first entry.
				if (value == null)
				{
					freeIndexes.Add(index);
					hasFreeIndexes = true;
				}
			}
			else
			{
				object current = null;

				if (values.GetCount() > index)
					current = values.PeekAt(index);

				if (current == null)
				{
					// A null that was not recorded as free is simply overwritten, so the next
					// value replaces it instead of making a list.
					int free = hasFreeIndexes ? freeIndexes.IndexOf(index) : -1;

					if (free >= 0)
					{
						ObjectList list = new ObjectList();
						list.Add(null);
						list.Add(value);
						SetValueAt(list, index);
						freeIndexes.TakeAt(free);

						if (freeIndexes.GetCount() == 0)
							hasFreeIndexes = false;
					}
					else
					{
						SetValueAt(value, index);

						if (value == null)
						{
							freeIndexes.Add(index);
							hasFreeIndexes = true;
						}
					}
				}
				else if (current is string)
				{
					ObjectList list = new ObjectList();
					list.Add(current);
					list.Add(value);
					SetValueAt(list, index);
				}
				else if (current is ObjectList)
				{
					((ObjectList)current).Add(value);
				}
			}
		}
		
		/// <summary>
		/// Puts the value at the given position of the attribute's values, or replaces the value when the position is -1.
		/// </summary>
		public void SetValueAtIndex(string key, string value, int arrayIndex) {
			if (arrayIndex == -1) {
				StoreValue(key, value);
			}
			else {
				object resultObj = null;
				int index = IndexOf(key);

				// Position 0 on an unknown name stores a plain value, without making a list.
				if (index == -1 && arrayIndex == 0)
					StoreValue(key, value);
				else if (index != -1 && values.GetCount() > index)
					resultObj = values.PeekAt(index);

				if ((resultObj is ObjectList) || arrayIndex > 0) {
					ObjectList list = null;

					// A plain value, or a missing one, is moved to position 0 of a new list and
					// padded with nulls up to arrayIndex; position 2 on "a" gives a, null, then
					// the value.
					if (!(resultObj is ObjectList)) {
						list = new ObjectList();
						list.Add(resultObj);
						while (list.GetCount() < arrayIndex)
							list.Add(null);
						list.Add(value);
						StoreValue(key, list);
					}
					else {
						list = (ObjectList)resultObj;
						// An existing list is padded until the position exists and then
						// overwritten in place.
						while (list.GetCount() <= arrayIndex)
							list.Add(null);

						list.ReplaceAt(arrayIndex, value);
					}
				}
				else
					StoreValue(key, value);
			}
		}
		
		/// <summary>
		/// Puts the given value in the item, adding the key if it is not yet known.
		/// </summary>
		/// <param name="key">The key to add.</param>
		/// <param name="value">The value of the attribute.</param>
		public void StoreValue(string key, object value) {
			int index;

			if (!caseSensitive)
				key = StringHelpers2.Resolve(key);

			index = IndexOf(key);

			if (index == -1)
			{
				// New keys are given the next index, equal to the current name count.
				index = names.GetCount();
				names.a(key, index);
			}

			SetValueAt(value, index);
		}

		/// <summary>
		/// Removes the passed in names and clears their values, or clears all values if none are passed.
		/// </summary>
		public void RemoveNames(ObjectList input) {
			// A null list clears every value but keeps the name map.
			if (input == null) {
				values = new ObjectList();
			}
			else {
				for (int i = 0; i < input.GetCount(); i++) {
					string key = caseSensitive ? (string)input.GetAt(i) : StringHelpers2.Resolve((string)input.GetAt(i));

					int index = FindIndex(key, !caseSensitive);

					if (index != -1) {
						// The name is removed but its slot is kept and set to null, so the indexes
						// of the other names do not move.
						names.TakeValue(key);
						if (values.GetCount() > index)
							values.Overwrite(null, index);
					}
				}
			}
		}

        /// <summary>
        /// Returns a string representation of this item. Useful for debugging purposes.
        /// </summary>
		/// <returns>Helpful formatted string representation of the contents of an item.
		/// </returns>
        public override string ToString()
        {
			TextBuilder buffer = new TextBuilder();

			for (int i = 0; i < values.GetCount(); i++) {
				string AValue = (string)values.GetAt(i);

				buffer.TO("[").TO((object)i).TO("]").TO("=");
				buffer.TO(AValue);
				buffer.TO("\r\n");
			}
			
			return buffer.ToString();
		}
	}
}
