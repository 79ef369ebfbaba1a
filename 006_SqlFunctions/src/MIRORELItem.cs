using System.Collections;

namespace SqlFunctions { 
	/// <summary>
	/// An MIROREL Item represents a set of attributes and values.
	/// </summary>
	internal sealed class MirorelItem {
		/* This item's attributes and values. */
		private ExtraInfoMap dataTable = new ExtraInfoMap();
		
		/// <summary>
		/// The table names used to resolve simple attribute names.
		/// </summary>
		private ObjectList relatedLists = null;

		private bool caseSensitive = false;
		
		/// <summary>
		/// Whatever attributes are added to this object are case-sensitive!
		/// </summary> 
		public MirorelItem(bool caseSensitive) {
			this.caseSensitive = caseSensitive;
		}

		/// <summary>
		/// Makes a deep clone of this object.
		/// </summary> 
		public static MirorelItem Duplicate(MirorelItem input) {
			if (input == null) return null;

			MirorelItem item = new MirorelItem(input.IsCaseSensitive());
			
			// The value lists are copied into new lists, so adding or removing values on the clone
			// leaves the input's lists untouched; the values themselves are shared.
			for (ListEnumerator aItem = StringHelpers2.GetSchema(input.dataTable) ; aItem.HasMore() ; ) {
				string key = (string)aItem.NextItem();
				ObjectList value = new ObjectList((ICollection)input.dataTable.GetValue(key));
				item.SetValues(key, value);
			}
			
			return item;
		}

		/// <summary>
		/// Loads the values of the passed in item into this item.
		/// </summary> 
		public void MergeFrom(MirorelItem copy) {
			if (copy == null) return;

			for (ListEnumerator aItem = StringHelpers2.GetSchema(copy.dataTable) ; aItem.HasMore() ; ) {
				string key = (string)aItem.NextItem();
				ObjectList AValues = new ObjectList((ICollection)copy.dataTable.GetValue(key));

				if (copy.IsCaseSensitive() == IsCaseSensitive()) {
					// Easy merge!
					SetValues(key, AValues);
				}
				else {
					for (int i = 0; i < AValues.GetCount() ; i++) {
						// The two items match names differently, so each value is re-parsed
						// through TrySetAttribute under this item's rules, using 1-based "#n"
						// slots; invalid names are skipped silently rather than thrown.
						TrySetAttribute(key + "#" + (i + 1), (string)AValues.GetAt(i), true);
					}
				}
			}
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
			// Only the switch to case-insensitive is refused once attributes exist, since keys
			// stored under different cases could then collide; switching to case-sensitive is
			// always allowed.
			if (!caseSensitive && (dataTable.GetCount() > 0)) {
				throw new NamedException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
			}

			this.caseSensitive = caseSensitive;
		}
		
		/// <summary>
		/// Returns the internal table
		/// </summary>
		public ExtraInfoMap GetAttributes() {
			return dataTable;
		}
		
		/// <summary>
		/// Puts the passed in table into this object
		/// </summary>
		public void SetAttributes(ExtraInfoMap input) {
			dataTable = input;
		}
		
		/// <summary>
		/// Returns the table name list, creating it if necessary.
		/// </summary>
		public ObjectList GetNamespaces() {
			if (relatedLists == null) {
				relatedLists = new ObjectList();
			}

			return relatedLists;
		}

		/// <summary>
		/// Puts the passed in list into this object as the table name list
		/// </summary> 
		public void SetNamespaces(ObjectList input) {
			relatedLists = input;
		}

		/// <summary>
		/// Adds the names of this item's attributes that match the passed in definition to the passed in table.
		/// </summary> 
		public void CollectNames(ParseState itemDef, ExtraInfoMap myItems, bool caseSensitive) {
			for (ListEnumerator aItem = StringHelpers2.GetSchema(dataTable) ; aItem.HasMore() ; ) {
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

					// A colon that comes after an '@' is not read as a table separator, so the
					// whole name is treated as the column name.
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
					// Only a complete definition matches columns by wildcard; otherwise the column
					// name must be equal.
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
				
				if (tableNameMatch && columnNameMatch) {
					ObjectList list = (ObjectList)dataTable.GetValue(objectName);

					// A nested definition without an index lists every value as its own "name#n"
					// entry, numbered from 1, so three values give "name#1" to "name#3".
					if (itemDef.IsNested && itemDef.Index == -1)
					{
						for (int i = 0; i < list.GetCount(); i++) {
							myItems.a(objectName + "#" + (i + 1), "");
						}
					}
					else
					{
						myItems.a(objectName, "");
					}
				}	// end-if there's a match
			}	// end-for every item in this MIRORELItem	
		}

		/// <summary>
		/// Returns all the values specified in the passed in column.
		/// </summary>
		public ObjectList GetValues(string key) {
			ObjectList result = (ObjectList)dataTable.GetValue(key);
			
			// A simple name not found directly is tried under each table name in order, and the
			// first "table:name" found wins.
			if (result == null && relatedLists != null) {
				if (key.IndexOf(':') == -1) {
					for (int i = 0; i < relatedLists.GetCount(); i++) {
						string colName = (string)relatedLists.GetAt(i);
						result = (ObjectList)dataTable.GetValue(colName + ":" + key);
						if (result != null) {
							break;
						}
					}
				}
			}

			return result;
		}
		
		/// <summary>
		///	Adds the attribute & value to the item that matches the attribute definition.
		/// If the attribute is a related list, the value is placed at the attribute's index or appended to the end.
		/// If the attribute is not a related list, the value replaces any existing data.
		/// When silent is set, invalid input returns false instead of throwing.
		/// </summary>
		public bool TrySetAttribute(string key, string strValue, bool silent) {
			ParseState itemDef = StringHelpers2.ParseUriWithCase(key, caseSensitive);
			
			if (itemDef == null) {
				if (silent)
				{
					return false;
				}
				else
				{
					throw new NamedException("mirorel:item", "Invalid attribute name: '" + key + "'.");
				}
			}
			else if (itemDef.IsComplete) {
				if (silent)
				{
					return false;
				}
				else
				{
					throw new NamedException("mirorel:item", "Attribute '" + key + "' is a meta attribute used to find the number of values available. It cannot be set.");
				}
			}
			else {
				// The key is rebuilt from the parsed parts, so whatever form ParseUriWithCase
				// returns is what gets stored.
				if (itemDef.Key == null) {
					key = itemDef.ParentName;
				}
				else {
					key = itemDef.Key + ":" + itemDef.ParentName;
				}

				if (itemDef.IsNested) {
					ObjectList AValues = (ObjectList)dataTable.GetValue(key);
					
					// Removing a value from an attribute that does not exist is a no-op and
					// reports false.
					if (AValues == null) {
						if (strValue != null) {
							AValues = new ObjectList();
						}
						else {
							return false;
						}
					}
					
					if (strValue != null) {
						if (itemDef.Index == - 1) {
							AValues.Add(strValue);
						}
						else {
							// Slots are 1-based; asking for slot 5 on a list of 2 pads slots 3 and
							// 4 with empty strings before writing slot 5.
							if (itemDef.Index > 16384) {
								if (silent)
								{
									return false;
								}
								else
								{
									throw new NamedException("mirorel:item", "An attribute cannot hold more than 16384 values.");
								}
							}
							
							for (int i = AValues.GetCount(); i < itemDef.Index; i++) {
								AValues.InsertItem("", AValues.GetCount());
							}
							
							AValues.Overwrite(strValue, itemDef.Index - 1);
						}
						
						dataTable.a(key, AValues);
					}
					else {
						// A null value removes the slot at the given 1-based index, and the
						// attribute is dropped once its last value is gone; an index of -1 or one
						// past the end removes nothing.
						if (AValues.GetCount() >= itemDef.Index
							&& itemDef.Index > 0) {
							AValues.RemoveIndex(itemDef.Index - 1);
							
							if (AValues.GetCount() == 0) {
								dataTable.TakeValue(key);
							}
						}
					}
				}
				else {
					SetValue(key, strValue);
				}
				
				return true;
			}
		}
		
		/// <summary>
		/// Puts the passed in value into this item, overwriting any existing data.
		/// </summary>
		public void SetValue(string key, string value) {
			if (value == null) {
				dataTable.TakeValue(key);
			}
			else {
				ObjectList valueTable = new ObjectList();
				valueTable.InsertItem(value, 0);
				dataTable.a(key, valueTable);
			}
		}

		/// <summary>
		/// Puts the passed in values into this item, overwriting any existing data.
		/// </summary>
		public void SetValues(string key, ObjectList values) {
			if (values == null) {
				dataTable.TakeValue(key);
			}
			else {
				dataTable.a(key, values);
			}
		}
		
		/// <summary>
		/// Adds the passed in value to the end of the row, whether an attribute exists or not.
		/// </summary>
		/// <param name="key">The Attribute to add.</param>
		/// <param name="value">The value to add.</param>
		/// <remarks>If Attribute already exists, the the next 'value' is appened to list of values
		/// If attribute does not yet exist, then an new collection of values is created.
		/// </remarks>
		public void AddValue(string key, string value) {
			ParseState itemDef = null;
			ObjectList valueTable = null;
			
			if (value != null) {
				itemDef = StringHelpers2.ParseUriWithCase(key, caseSensitive);
				
				if (itemDef == null) {
					throw new NamedException("mirorel:item", "Invalid attribute name: '" + key + "'.");
				}
				else if (itemDef.IsComplete || itemDef.IsNested) {
					throw new NamedException("mirorel:item", "Attribute '" + key + "' is a meta attribute used to find the number of values available. It cannot be set.");
				}
				else {
					if (itemDef.Key == null) {
						key = itemDef.ParentName;
					} 
					else {
						key = itemDef.Key + ":" + itemDef.ParentName;
					}

					valueTable = (ObjectList)dataTable.GetValue(key);
					
					if (valueTable == null) {
						valueTable = new ObjectList();
					}
					
					valueTable.Add(value);
					dataTable.a(key, valueTable);
				}
			}
		}

		/// <summary>
		/// Appends the passed in value to the values stored under the key as it is given.
		/// </summary>
		public void AppendValue(string key, string value) {
			// Unlike AddValue, the key is not parsed or rebuilt, so no table prefix or case
			// handling is applied.
			if (value != null) {
				ObjectList valueTable = (ObjectList)dataTable.GetValue(key);

				if (valueTable == null) {
					valueTable = new ObjectList();
				}

				valueTable.Add(value);
				dataTable.a(key, valueTable);
			}
		}
		
		/// <summary>
		/// Removes the passed in attributes from this object, or all of them if none are passed.
		/// </summary>
		public void RemoveAttributes(ObjectList input) {
			// A null list clears every attribute by replacing the table, rather than removing
			// nothing.
			if (input == null) {
				dataTable = new ExtraInfoMap();
			}
			else {
				for (int i = 0; i < input.GetCount(); i++) {
					dataTable.TakeValue(input.GetAt(i));
				}
			}
		}

        public override string ToString()
        {
			TextBuilder buffer = new TextBuilder();
			
			for (ListEnumerator aItem = StringHelpers2.GetSchema(dataTable); aItem.HasMore(); ) {
				string aKey = (string)aItem.NextItem();
				buffer.TO(aKey).TO("=");
				
				// GetValues is called with a key taken from the table itself, so it finds that key
				// directly.
				ObjectList AValues = GetValues(aKey);
				
				for (int i = 0; i < AValues.GetCount(); i++) {
					string AValue = (string)AValues.PeekAt(i);
					buffer.TO(AValue);
					if (i != AValues.GetCount() - 1) {
						buffer.TO(", ");
					}
				}

				buffer.TO(" \r\n");
			}
			
			return buffer.ToString();
		}
	}
}
