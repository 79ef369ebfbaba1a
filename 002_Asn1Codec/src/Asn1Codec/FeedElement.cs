using System;
using System.Collections;
using MelmeTro;
using static MelmeTro.src.getOAuthAuthorizationURL_mirorel;

namespace Asn1Codec
{
	/// <summary>
	/// RSS Item, this represents one item in the feed.
	/// </summary>
	internal partial class FeedElement
	{
		/// <summary>
		/// Which store is live depends on options.IsEnabled. When it is true, options.State holds
		/// the values and keyValuesVector is not used. When it is false, keyValuesVector holds
		/// them. options.Filter holds the child items and options.IsDirty guards against
		/// re-entering recursive searches.
		/// </summary>
		private MirorelItem keyValuesVector;
		public string Name;
		private ObjectHashtable h_store;
		private OptionsHolder options;

		/// <summary>Default Constructor.</summary>
		public FeedElement() : this("anonymous", false) {} 

		/// <summary>Default Constructor.</summary>
		/// <param name="caseSensitive">Flag passed to the attribute store.</param>
		public FeedElement(bool caseSensitive) : this("anonymous", caseSensitive) {} 

		/// <summary>Default Constructor.</summary>
		/// <param name="itemName">the name of the item.</param> 
		public FeedElement(string itemName) : this(itemName, false) {} 

		/// <summary>Creates an item that stores its values in a hashtable based attribute store.</summary>
		/// <param name="itemName">the name of the item.</param> 
		/// <param name="caseSensitive">Flag passed to the attribute store.</param>
		public FeedElement(string itemName, bool caseSensitive)
		{
			options = new OptionsHolder();
			options.IsEnabled = true;
			options.IsDirty = false;
			options.Filter = null;
			Name = itemName;
			options.State = new ItemAttributes(caseSensitive);
		}

		/// <summary>Creates an item on top of the given hashtable based attribute store.</summary>
		/// <param name="itemName">the name of the item.</param> 
		/// <param name="h">the attribute store to use.</param>
		public FeedElement(string itemName, ItemAttributes h)
		{
			options = new OptionsHolder();
			options.IsDirty = false;
			options.Filter = null;
			Name = itemName;
			options.IsEnabled = true;
			options.State = h;
		}

		/// <summary>Creates an item on top of the given vector based store.</summary>
		/// <param name="itemName">the name of the item.</param> 
		/// <param name="v">the vector store to use.</param>
		public FeedElement(string itemName, MirorelItem v)
		{
			// options.State stays null here, so this item must only take the branches where
			// options.IsEnabled is false.
			options = new OptionsHolder();
			options.State = null;
			options.IsDirty = false;
			options.Filter = null;
			Name = itemName;
			options.IsEnabled = false;
			keyValuesVector = v;
		}

		/// <summary>
		/// Copy of items.
		/// </summary>
		/// <param name="item">The source item</param>
		/// <param name="recursive">Whether to take over the children</param>
		public static FeedElement CloneItem(FeedElement item, bool recursive)
		{
			FeedElement mirorelItem;

			if (item.IsVectorBased())
			{
				mirorelItem = new FeedElement(item.Name, ItemAttributes.CloneAttributes(item.options.State));
			}
			else
			{
				mirorelItem = new FeedElement(item.Name, MirorelItem.Clone(item.keyValuesVector));
			}

			if (recursive && item.options.Filter != null)
			{
				// The child list is new, but it holds the same child instances. The children
				// themselves are not cloned.
				mirorelItem.options.Filter = new ObjectStack2();
				int j;
				for (j = 0; j < item.options.Filter.GetCount(); j++)
				{
					FeedElement ch = (FeedElement) item.options.Filter.GetAt(j);
					mirorelItem.options.Filter.Add(ch);
				}
			}
			// Entries pass through AddAttributeEntry, so empty keys or values are dropped and keys
			// are lowered again.
			if (item.h_store != null)
			{
				ArrayListEnumerator ki = Utilities2.GetBridge(item.h_store);
				string k;
				while (ki.HasNext())
				{
					k = (string) ki.Next();
					mirorelItem.AddAttributeEntry(k, (string) item.h_store.Get(k));
				}
			}
			// The source's value list object is handed over as is. It is not duplicated here.
			mirorelItem.SetValueList(item.GetValueList());
			return mirorelItem;
		}

		public static FeedElement CreateCopy(FeedElement mirorelItem, bool recursive)
		{
			FeedElement clone = new FeedElement();
			clone.CopyFrom(mirorelItem, recursive);
			return clone;
		}

		public virtual void CopyFrom(FeedElement mirorelItem, bool recursive)
		{
			Name = mirorelItem.Name;
			if (mirorelItem.IsVectorBased())
			{
				ItemAttributes kvHash = new ItemAttributes(mirorelItem.HasFlag());
				// If the table cannot be taken over, the exception is swallowed and the copy keeps
				// an empty attribute store.
				try
				{
					kvHash.SetAttributeTable(mirorelItem.GetAttributeHash());
				}
				catch (MIRORELException)
				{
				}
				options.IsEnabled = true;
				options.State = kvHash;
			}
			else
			{
				MirorelItem kvVec = new MirorelItem(mirorelItem.HasFlag(), mirorelItem.keyValuesVector.GetAttributes(), mirorelItem.keyValuesVector.GetItems(), mirorelItem.keyValuesVector.GetNamespacePrefixes()); 
				Name = mirorelItem.Name; 
				options.IsEnabled = false;
				keyValuesVector = kvVec;
			}

			// The child list is shared by reference, not copied. Adding to it or clearing it
			// through either item affects both.
			if (recursive)
				options.Filter = mirorelItem.options.Filter; 

			// The data key table h_store is not copied by this method.
			SetValueList(mirorelItem.GetValueList());
		}

		/// <summary>Creates a new item holding the values of the keys matching the given name.</summary>
		/// <param name="name">name or pattern of the keys to copy.</param>
		/// <param name="fromHierarchy">if true the children are searched too.</param>
		public virtual FeedElement CloneSelected(string name, bool fromHierarchy)
		{
			bool caseSensitive;
			if (options.IsEnabled)
			{
				caseSensitive = options.State.IsCaseSensitive();
			}
			else
			{
				caseSensitive = keyValuesVector.IsCaseSensitive();
			}

			FeedElement copy = new FeedElement(Name, caseSensitive);
			ObjectStack2 keys = SelectItems(name, fromHierarchy);
			int i;
			for (i = 0; i < keys.GetCount(); i++)
			{
				string key = (string) keys.GetAt(i);
				// Hash items copy the full value list of each key. Vector items copy one value
				// through ResolveValue, which throws when a key has several values.
				if (options.IsEnabled)
				{
					copy.AssignAttributeValues(key, new ObjectStack2((ICollection) FindValues(key, fromHierarchy)));
				}
				else
				{
					copy.SetAttribute(key, ResolveValue(key, fromHierarchy));
				}
			}
			return copy;
		}

		public bool HasFlag()
		{
			bool rval;
			if (options.IsEnabled)
			{
				rval = options.State.IsCaseSensitive();
			}
			else
			{
				rval = keyValuesVector.IsCaseSensitive();
			}
			return rval;
		}

		public void SetFlag(bool value)
		{
			if (options.IsEnabled)
			{
				options.State.SetCaseSensitive(value);
			}
			else
			{
				keyValuesVector.SetCaseSensitive(value);
			}
		}

		/// <summary>Add a child item to this item, unless it is already one of its children.</summary>
		/// <param name="child">The child item to be added.</param>
		public virtual void RemoveChild(FeedElement child)
		{
			if (options.Filter == null)
			{
				options.Filter = new ObjectStack2();
			}
			int j;
			for (j = 0; j < options.Filter.GetCount(); j++)
			{
				FeedElement currentc;
				currentc = (FeedElement) options.Filter.ReadAt(j); 
				// Children are compared by reference, so an equal but distinct item is still
				// appended.
				if (currentc == child)
				{
					return;
				}
			}
			options.Filter.Add(child);
		}

		/// <summary>Returns the children of this item, creating an empty list if there are none.</summary>
		public virtual ObjectStack2 GetChildren() 
		{
			if (options.Filter == null)
			{
				options.Filter = new ObjectStack2();
			}
			// The returned list is live. Changes made to it change this item's children.
			return options.Filter;
		}

		/// <summary>Sets the children of this item.</summary>
		/// <param name="childItemsVector">The list of children to set. The list must contain FeedElement objects.</param>
		public virtual void SetChildren(ObjectStack2 childItemsVector) 
		{
			// The list is stored by reference, and null is allowed. GetChildren and EnsureChildren
			// create a fresh empty list afterwards.
			options.Filter = childItemsVector;
		}

		/// <summary>clears all childrens in this item.</summary>
		public virtual void ValidateChildren() 
		{
			if (options.Filter != null)
			{
				// The list is cleared in place, so any item sharing it through CopyFrom or
				// SetChildren loses its children too.
				options.Filter.Clear();
			}
		}

		/// <summary>Adds a value for the given key.</summary>
		/// <param name="n">The key.</param>
		/// <param name="value">The value to put.</param>
		public virtual void SetAttributeValue(string n, string value) 
		{
			if (options.IsEnabled)
			{
				options.State.AddValue(n, value);
			}
			else
			{
				keyValuesVector.AddItem(n, value); 
			}
		}

		/// <summary>Removes the key-value pairs matching the given key name.</summary>
		/// <param name="key">The key of the key-value pair to remove</param>
		public virtual void RemoveAttribute(string key) 
		{
			ObjectStack2 aval = null;
			// For null, "*" or "*:*" no key list is built and null is passed to the store.
			// Otherwise the store receives the keys matching the name on this item only, without
			// searching the children.
			if (!(key == null || key.Equals("*") || key.Equals("*:*")))
			{
				aval = SelectItems(key, false);
			}
			if (options.IsEnabled)
			{
				options.State.ReplaceAttributes(aval);
			}
			else
			{
				keyValuesVector.LoadFromList(aval);
			}
		}

		/// <summary>Gets the hash for attributes.</summary>
		/// <exception cref="MIRORELException">If the item is vector based.</exception>
		public ObjectHashtable GetAttributeHash()
		{
			ObjectHashtable attr;
			if (options.IsEnabled)
			{
				attr = options.State.GetAttributeTable();
			}
			else
			{
				throw new MIRORELException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			}
			return attr;
		}

		/// <summary>Gets keyval pairs vector.</summary>
		public ObjectStack2 GetValueList() 
		{
			ArrayList keyValsVector;
			if (options.IsEnabled)
				keyValsVector = options.State.EnsureValueList();
			else
				keyValsVector = keyValuesVector.GetNamespacePrefixes();
			// The as cast yields null when the store's list is not an ObjectStack2.
			return keyValsVector as ObjectStack2;
		}

		/// <summary>Adds a keyval pair to this item.</summary>
		/// <param name="kvpair">The key-value pair string to be added.</param>
		public void AddValue(string kvpair) 
		{
			ObjectStack2 keyValsVector = GetValueList();
			keyValsVector.Add(kvpair);
		}

		/// <summary>Sets a list of key-value pair strings required for the item.</summary>
		/// <param name="kVpairs">the list of key-value pair strings.</param>
		public void SetValueList(ObjectStack2 kVpairs) 
		{
			if (options.IsEnabled)
				options.State.SetValueList(kVpairs);
			else
				keyValuesVector.SetNamespacePrefixes(kVpairs);
		}

		/// <summary>Merges the values of the given item into this item, and optionally its children.</summary>
		/// <param name="item">The source item.</param>
		/// <param name="withChildren">Whether to add the children of the source item.</param>
		public virtual void MergeChildren(FeedElement item, bool withChildren)
		{
			// Both items must use the same storage mode, because the source store of this item's
			// kind is read.
			if (options.IsEnabled)
			{
				options.State.CopyAttributesFrom(item.options.State);
			}
			else
			{
				keyValuesVector.MergeFrom(item.keyValuesVector);
			}

			if (withChildren && item.options.Filter != null)
			{
				if (options.Filter == null)
				{
					options.Filter = new ObjectStack2();
				}
				int j;
				// Children are appended without the duplicate check that RemoveChild applies, so
				// merging twice adds them twice.
				for (j = 0; j < item.options.Filter.GetCount(); j++)
				{
					FeedElement ch = (FeedElement) item.options.Filter.GetAt(j);
					options.Filter.Add(ch);
				}
			}
		}

		/// <summary>Returns the index of a given key.</summary>
		/// <param name="key">the key to search for.</param>
		public int GetKeyIndex(string key) 
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			}
			return keyValuesVector.GetKeyIndex(key); 
		}

		/// <summary>Given an attribute name, the method returns its value.</summary>
		/// <param name="attrName">Name of the attribute, may also include a namespace prefix.</param>
		/// <returns>The value of the attribute.</returns>
		public string GetValue(string attrName) 
		{
			return ResolveValue(attrName, true);
		}

		/// <summary>Given an attribute name, the method returns its value.</summary>
		/// <param name="attrName">the key name.</param>
		/// <param name="fromHierarchy">indicates if the value should be retrieved from hierarchy.</param>
		public virtual string ResolveValue(string attrName, bool fromHierarchy) 
		{
			ParseState state;
			// Hash items parse the name, which may carry a prefix or a position. A name that
			// cannot be parsed yields null. Vector items use the name literally.
			if (options.IsEnabled)
			{
				state = Utilities2.ParseEndpointWith(attrName, options.State.IsCaseSensitive());
			}
			else
			{
				state = new ParseState();
				state.Source = attrName;
			}

			string rval;
			if (state == null)
			{
				rval = null;
			}
			else
			{
				rval = ResolveAttributeValue(state, fromHierarchy);
			}
			return rval;
		}

		/// <summary>Resolves the value described by a parsed attribute name.</summary>
		/// <param name="state">the parsed attribute name.</param>
		/// <param name="fromHierarchy">indicates if the value should be retrieved from hierarchy.</param>
		public virtual string ResolveAttributeValue(ParseState state, bool fromHierarchy)
		{
			string rval = null;
			ObjectStack2 tmp;
			// A count-form name returns the number of distinct matching keys as text. For example,
			// three keys give "3".
			if (state.IsReadOnly)
			{
				ObjectHashtable hash = new ObjectHashtable();
				CollectMatches(state, hash, fromHierarchy);
				rval = "" + hash.GetCount();
			}
			else
			{
				if (state.Target == null)
				{
					tmp = FindValues(state.Source, fromHierarchy);
				}
				else
				{
					// A prefixed name is searched as "prefix:name". For example, Target "a" and
					// Source "b" search for "a:b".
					tmp = FindValues(state.Target + ":" + state.Source, fromHierarchy);
				}

				if (tmp != null)
				{
					if (state.IsRequired)
					{
						// Position -1 asks for the value count. Otherwise the position is 1-based:
						// with 3 values, Position 2 returns GetAt(1). A position past the end
						// leaves the result null.
						if (state.Position == -1)
						{
							rval = "" + tmp.GetCount();
						}
						else if (tmp.GetCount() >= state.Position)
						{
							rval = (string) tmp.GetAt(state.Position - 1);
						}
					}
					else
					{
						// A plain name must be unambiguous. Two or more values throw, one value is
						// returned, and none yields null.
						if (tmp.GetCount() > 1)
						{
							throw new MIRORELException("mirorel:item", "More than one value is available for the attribute '" + state.Source + "'. Please be explicit by using a name of the form attrname#1.");
						}
						if (tmp.GetCount() == 1)
						{
							rval = (string) tmp.GetAt(0);
						}
					}
				}
			}
			return rval;
		}

		/// <summary>This method allows you to return a key value in an array.</summary>
		/// <param name="attrName">the name of the attribute.</param>
		/// <param name="index">Index of the attribute value, starting from 1.</param>
		public string GetValueAt(string attrName, int index) 
		{
			return ResolveValueAt(attrName, true, index);
		}

		/// <summary>This method allows you to return a key value in an array.</summary>
		/// <param name="attrName">the name of the attribute.</param>
		/// <param name="fromHierarchy">indicates if the value should be retrieved from hierarchy.</param>
		/// <param name="index">Index of the attribute value, starting from 1.</param>
		public virtual string ResolveValueAt(string attrName, bool fromHierarchy, int index) 
		{
			string rval;
			ObjectStack2 tmp;
			bool likelyIsAttr;
			// Indexes are 1-based. With two values, index 2 returns GetAt(1) and index 3 returns
			// null.
			if (index == 0)
				throw new MIRORELException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			rval = null;
			tmp = null;

			likelyIsAttr = options.IsEnabled ? options.State.IsCaseSensitive() : keyValuesVector.IsCaseSensitive(); 
			if (options.IsEnabled)
			{
				ParseState eobj = Utilities2.ParseEndpointWith(attrName, likelyIsAttr);
				// Count forms and positioned forms are rejected here because the index is given
				// separately.
				if (!(eobj != null && !eobj.IsRequired && !eobj.IsReadOnly))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '" + attrName + "'.");
				}
				if (eobj.Target == null)
				{
					tmp = FindValues(eobj.Source, fromHierarchy);
				}
				else
				{
					tmp = FindValues(eobj.Target + ":" + eobj.Source, fromHierarchy);
				}
			}
			else
			{
				tmp = FindValues(attrName, fromHierarchy);
			}

			if (!(tmp == null || tmp.GetCount() < index))
			{
				rval = (string) tmp.GetAt(index - 1);
			}

			return rval;
		}

		/// <summary>Returns the attribute of a given index.</summary>
		/// <param name="index">Index of the attribute.</param>
		public virtual string GetValueByIndex(int index) 
		{
			string rval;
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			// Here the index is the 0-based position of the key in the vector. Out of range
			// returns null.
			if (index >= 0 && index < keyValuesVector.GetItems().GetCount())
			{
				// A key holding several values is stored as an ObjectStack2 and has to be read
				// through GetValueByPosition.
				if (keyValuesVector.GetValueAt(index) is ObjectStack2)
				{
					throw new MIRORELException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");	
				}

				if (keyValuesVector.GetValueAt(index) is string)
					rval = (string) keyValuesVector.GetValueAt(index);
				else if (keyValuesVector.GetValueAt(index) == null)
					rval = null; 
				else
					throw new MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + keyValuesVector.GetValueAt(index).GetType().Name);
			}
			else
			{
				rval = null;
			}
			return rval;
		}

		/// <summary>Returns the attribute array value of an attribute at the given index and array index.</summary>
		/// <param name="index">Index of the attribute.</param>
		/// <param name="arrIndex">array index of the attribute.</param>
		public virtual string GetValueByPosition(int index, int arrIndex) 
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			object rval = keyValuesVector.GetStringElement(index, arrIndex);
			// Any element that is not a string comes back as null.
			return rval as string;
		}

		/// <summary>Returns the number of values having the given attribute name.</summary>
		/// <param name="attrname">the name of the attribute to evaluate.</param>
		public int CountValues(string attrname) 
		{
			return CountAttributeValues(attrname, true);
		}

		/// <summary>Computes the number of values a given attribute name has.</summary>
		/// <param name="attrName">The attribute name.</param>
		/// <param name="fromHierarchy">indicates if the values should be retrieved from hierarchy.</param>
		public virtual int CountAttributeValues(string attrName, bool fromHierarchy) 
		{
			int count = 0;
			ObjectStack2 temp = null;
			bool likelyIsAttr = options.IsEnabled ? options.State.IsCaseSensitive() : keyValuesVector.IsCaseSensitive(); 
			if (options.IsEnabled)
			{
				ParseState eobj = Utilities2.ParseEndpointWith(attrName, likelyIsAttr);
				if (!(eobj != null && !eobj.IsReadOnly))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '" + attrName + "'.");
				}
				if (eobj.Target == null)
				{
					temp = FindValues(eobj.Source, fromHierarchy);
				}
				else
				{
					temp = FindValues(eobj.Target + ":" + eobj.Source, fromHierarchy);
				}

				if (temp != null)
				{
					// A positioned name counts as 1 when that position exists. Otherwise all
					// values of the key are counted.
					if (eobj.IsRequired && temp.GetCount() >= eobj.Position)
					{
						count = 1;
					}
					else
					{
						count = temp.GetCount();
					}
				}
			}
			else
			{
				temp = FindValues(attrName, fromHierarchy);
				if (temp != null)
				{
					count = temp.GetCount();
				}
			}

			return count;
		}

		/// <summary>This method allows you to get the number of values that the attribute at the given index has.</summary>
		/// <param name="index">Index of the attribute</param>
		public virtual int CountValuesAt(int index) 
		{
			int count = 0;
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			// A list counts its entries, a string counts 1, and null or an out-of-range index
			// counts 0.
			if (index >= 0 && index < keyValuesVector.GetItems().GetCount())
			{
				if (keyValuesVector.GetValueAt(index) is ObjectStack2)
				{
					count = ((ObjectStack2) keyValuesVector.GetValueAt(index)).GetCount();
				}
				else if (keyValuesVector.GetValueAt(index) is string)
				{
					count = 1;
				}
				else if (keyValuesVector.GetValueAt(index) == null)
				{
					count = 0;
				}
				else
				{
					throw new MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + keyValuesVector.GetValueAt(index).GetType().Name); 
				}
			}
			else
			{
				count = 0;
			}
			return count;
		}

		/// <summary>Gets all the values for a given keyname, null will be returned if the given key does not exist in item.</summary>
		/// <param name="value">the name of the keyname.</param>
		/// <param name="fromHierarchy">Indicates whether to search in the subtree for key vals.</param>
		public virtual ObjectStack2 FindValues(string value, bool fromHierarchy) 
		{
			ArrayList returnValue = null;
			int i;
			FeedElement item;
			// IsDirty works as a re-entrancy guard. If the child graph leads back to this item,
			// the nested call returns null instead of recursing without end. Because the flag is
			// per item, calls from several threads on the same item can also see null.
			if (!options.IsDirty)
			{
				options.IsDirty = true;
				if (options.IsEnabled)
				{
					returnValue = options.State.FindValues(value);
				}
				else
				{
					returnValue = keyValuesVector.GetList(value);
				}

				// try again if the first try fails to find the value.
				if (!(returnValue is ObjectStack2) && fromHierarchy && options.Filter != null)
				{
					for (i = 0; i < options.Filter.GetCount(); i++)
					{
						item = (FeedElement) options.Filter.GetAt(i);
						returnValue = item.FindValues(value, fromHierarchy);
						if (returnValue != null)
						{
							break;
						}
					}
				}
				// The guard must be reset on every path. An exception thrown by the store or by a
				// child leaves it set, and later searches on this item then return null.
				options.IsDirty = false;
			}
			return returnValue as ObjectStack2;
		}

		/// <summary>A way of getting a key value as a single string instead of an array.</summary>
		/// <param name="value">fully qualified keyname.</param>
		/// <param name="fromHierarchy">search from hierarchy.</param>
		public virtual string FindFirstValue(string value, bool fromHierarchy) 
		{
			ObjectStack2 kvs = FindValues(value, fromHierarchy);
			return (kvs == null || kvs.GetCount() < 1) ? null : (string) kvs.GetAt(0);
		}

		/// <summary>Returns the children of this item, creating an empty list if there are none.</summary>
		public virtual ObjectStack2 EnsureChildren() 
		{
			if (options.Filter == null)
			{
				options.Filter = new ObjectStack2();
			}
			return options.Filter;
		}

		/// <summary>Gets the keys matching the given name, searching the hierarchy.</summary>
		/// <param name="name">the name of the keys to get.</param>
		public ObjectStack2 FindMatchingItems(string name) 
		{
			return SelectItems(name, true);
		}

		/// <summary>Collects the keys matching the parsed name into the given hashtable.</summary>
		/// <param name="ka">the parsed key name.</param>
		/// <param name="h">the hashtable that receives the matches.</param>
		/// <param name="recursive">whether the children are searched too.</param>
		private void CollectMatches(ParseState ka, ObjectHashtable h, bool recursive)
		{
			FeedElement thisItem; 
			int i;
			// This uses the same re-entrancy guard as FindValues. Matches from this item and all
			// its children land in one shared hashtable, so a key found on several items is
			// counted once.
			if (!options.IsDirty)
			{
				options.IsDirty = true;
				if (options.IsEnabled) 
				{
					options.State.ExportMatchingAttributes(ka, h, recursive); 
				}
				else
				{ 
					keyValuesVector.CopyMatching(ka, h, recursive);
				}

				if (recursive && options.Filter != null)
				{
					for (i = 0; i < options.Filter.GetCount(); ++i)
					{
						thisItem = (FeedElement) options.Filter.GetAt(i);
						thisItem.CollectMatches(ka, h, recursive);
					}
				}
				options.IsDirty = false;
			}
		}

		/// <summary>Gets the keys matching the given name, an empty list will be returned if the name cannot be parsed.</summary>
		/// <param name="value">the name of the keyname.</param>
		/// <param name="fromHierarchy">whether to search within the hierarchy.</param>
		public virtual ObjectStack2 SelectItems(string value, bool fromHierarchy) 
		{
			ObjectHashtable hash;
			bool useHash;
			ParseState eobj;
			ObjectStack2 rval;
			ObjectStack2 tempVec;
			ArrayListEnumerator ki;
			// A null name selects every key, the same as "*:*". A name that cannot be parsed gives
			// an empty list, never null.
			if (value == null)
			{
				value = "*:*";
			}
			hash = new ObjectHashtable();
			useHash = options.IsEnabled ? options.State.IsCaseSensitive() : keyValuesVector.IsCaseSensitive(); 
			eobj = Utilities2.ParseEndpointWith(value, useHash);
			if (eobj == null)
			{
				rval = new ObjectStack2();
			}
			else
			{
				CollectMatches(eobj, hash, fromHierarchy); 
				tempVec = new ObjectStack2();
				// The keys come from the hashtable, so each appears once. No order is imposed
				// here.
				ki = Utilities2.GetBridge(hash);
				while (ki.HasNext())
				{
					tempVec.Add(ki.Next());
				}
				rval = tempVec;
			}
			return rval;
		}

		/// <summary>Sets an attribute value, returning false instead of throwing if it cannot be set.</summary>
		/// <param name="attrName">the attrName.</param>
		/// <param name="value">the value to set.</param>
		public virtual bool TrySetAttribute(string attrName, string value) 
		{
			bool rval;
			try
			{
				// Only MIRORELException maps to false. Any other exception still propagates.
				rval = SetValueInternal(attrName, value, -1, true);
			}
			catch (MIRORELException)
			{
				rval = false;
			}
			return rval;
		}

		/// <summary>Sets an attribute value by its attribute name.</summary>
		/// <param name="attrName">Name of the attribute, may include namespace prefix and index.</param>
		/// <param name="value">the value to set.</param>
		public virtual void SetAttribute(string attrName, string value) 
		{
			SetValueInternal(attrName, value, -1, false);
		}

		/// <summary>Sets an attribute value by its attribute name.</summary>
		/// <param name="attrName">Name of the attribute, may include namespace prefix and index.</param>
		/// <param name="value">the value to set.</param>
		/// <param name="index">Index of the attribute value</param>
		public virtual void SetAttributeAt(string attrName, string value, int index) 
		{
			SetValueInternal(attrName, value, index, false);
		}

		/// <summary>Sets the values of an attribute by its attribute name.</summary>
		/// <param name="attrName">Name of the attribute, may include namespace prefix.</param>
		/// <param name="vector">the values to set.</param>
		public void SetAttributeValues(string attrName, ObjectStack2 vector) 
		{
			if (options.IsEnabled)
			{
				ParseState eobj = Utilities2.ParseEndpointWith(attrName, options.State.IsCaseSensitive()); 
				if (!(eobj != null && !eobj.IsRequired && !eobj.IsReadOnly))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '" + attrName + "'.");
				}
				// The parsed Label is stored, not the raw name. Positioned and count forms are
				// rejected.
				AssignAttributeValues(eobj.Label, vector);
			}
			else
			{
				AssignAttributeValues(attrName, vector);
			}
		}

		private bool SetValueInternal(string attrName, string value, int index, bool check)
		{
			bool rval;
			if (options.IsEnabled)
			{
				// The hash store takes no index, so the index only affects vector based items.
				rval = options.State.SetAttributeValue(attrName, value, check);
			}
			else
			{
				rval = keyValuesVector.AddValueChecked(attrName, value, index, check);
			}
			return rval;
		}

		/// <summary>Updates the key value by its index.</summary>
		/// <param name="index">the index of the key to set.</param>
		/// <param name="value">the value to set.</param>
		public virtual void SetAttributeByIndex(int index, string value) 
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			// Multi-valued keys are refused, because overwriting them by key index alone would be
			// ambiguous.
			if (keyValuesVector.GetValueAt(index) is ObjectStack2)
			{
				throw new MIRORELException("mirorel:item", "More than one value is available for the attribute at index '" + index + "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method."); 
			}
			keyValuesVector.SetAt(value, index);
		}

		/// <summary>Updates the key value by its index and key index.</summary>
		/// <param name="index">the index of the key to set.</param>
		/// <param name="value">the value to set.</param>
		/// <param name="kindex">array sub index of the key to set.</param>
		public virtual void SetAttributeByPosition(int index, string value, int kindex) 
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			keyValuesVector.InsertListItem(value, index, kindex); 
		}

		/// <summary>Sets the children of this item.</summary>
		public virtual void ReplaceChildren(ObjectStack2 childItemsVector) 
		{
			options.Filter = childItemsVector;
		}

		/// <summary>Sets a keyvalue.</summary>
		/// <param name="attrName">Name of the keyvalue to set.</param>
		/// <param name="value">the value to set.</param>
		public virtual void AssignAttribute(string attrName, string value) 
		{
			if (options.IsEnabled)
			{
				options.State.SetSingleValue(attrName, value);
			}
			else
			{
				keyValuesVector.InsertAt(attrName, value, -1);
			}
		}

		/// <summary>Sets a keyvalue, only for hashtable based items.</summary>
		/// <param name="attrName">Name of the keyvalue to set.</param>
		/// <param name="value">the value to set.</param>
		public virtual void ApplyAttribute(string attrName, string value) 
		{
			// Vector based items ignore this call.
			if (options.IsEnabled)
			{
				options.State.SetSingleValue(attrName, value);
			}
		}

		/// <summary>Sets the values of a key.</summary>
		/// <param name="attrName">Name of the key to set.</param>
		/// <param name="values">the values to set.</param>
		public virtual void AssignAttributeValues(string attrName, ObjectStack2 values) 
		{
			if (options.IsEnabled)
			{
				options.State.SetValueCollection(attrName, values);
			}
			else
			{
				keyValuesVector.SetKeyValue(attrName, (object) values);
			}
		}

		/// <summary>Sets the attribute hash of a hashtable based item.</summary>
		public void SetAttributeTable(ObjectHashtable table)
		{
			if (options.IsEnabled)
			{
				options.State.SetAttributeTable(table);
			}
			else
			{
				throw new MIRORELException("mirorelVectorItem", "Hashes are not supported in vector based items.");
			}
		}

		public override string ToString()
		{
			string rval;
			if (options.IsEnabled)
			{
				rval = Convert.ToString(options.State);
			}
			else
			{
				rval = Convert.ToString(keyValuesVector);
			}
			return rval;
		}

		/// <summary>Switches the item between vector and hashtable storage, discarding the stored values.</summary>
		public void SetVectorMode(bool vector)
		{
			// Nothing happens when the item already uses the requested mode. On a switch, all key
			// values are discarded and the new store is case-insensitive. Children and h_store are
			// kept.
			if (options.IsEnabled == vector)
			{
				options.IsEnabled = !vector;
				if (options.IsEnabled)
				{
					options.State = new ItemAttributes(false);
					keyValuesVector = null;
				}
				else
				{
					options.State = null;
					keyValuesVector = new MirorelItem(false);
				}
			}
		}

		public ObjectHashtable GetKeyTable()
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			return keyValuesVector.GetAttributes();
		}

		public void SetKeyTable(ObjectHashtable table)
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
			keyValuesVector.SetAttributes(table);
		}

		public bool IsHashBased()
		{
			return !options.IsEnabled;
		}

		public ObjectStack2 GetValues()
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			}
			return keyValuesVector.GetItems();
		}

		public void SetValues(ObjectStack2 values)
		{
			if (options.IsEnabled)
			{
				throw new MIRORELException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			}
			keyValuesVector.SetItems(values);
		}

		public bool IsVectorBased()
		{
			return options.IsEnabled;
		}

		/// <summary>Gets a data key value.</summary>
		/// <param name="key">fully qualified key</param>
		public virtual string LookupAttribute(string key) 
		{
			// Keys are normalized the same way as in AddAttributeEntry, so lookups do not depend
			// on letter case.
			string temp = Utilities2.ToLowerLetters(key);
			string rval;
			if (temp == null)
			{
				rval = null;
			}
			else if (h_store == null)
			{
				rval = null;
			}
			else
			{
				rval = (string) h_store.Get(temp);
			}
			return rval;
		}

		/// <summary>Gets the hashtable containing the data key values.</summary>
		/// <returns>A hashtable containing the key value pairs</returns>
		public virtual ObjectHashtable GetAttributeTable() 
		{
			// The table is created lazily and returned live. Entries put into it directly bypass
			// the empty check and the lowering in AddAttributeEntry.
			if (h_store == null)
			{
				h_store = new ObjectHashtable();
			}
			return h_store;
		}

		/// <summary>Sets a data key value. Key value is not set if either key or value is empty.</summary>
		/// <param name="key">the key.</param>
		/// <param name="value">the value of the key.</param>
		public virtual void AddAttributeEntry(string key, string value) 
		{
			// An empty key or value is ignored. Keys are stored lowered, so keys differing only in
			// case share one entry.
			if (!(Utilities2.IsEmpty(key) || Utilities2.IsEmpty(value) || (key = Utilities2.ToLowerLetters(key)) == null))
			{
				if (h_store == null)
				{
					h_store = new ObjectHashtable();
				}
				h_store.Put(key, value);
			}
		}

		/// <summary>Clears the given data key value if it holds the given value.</summary>
		/// <param name="key">fully qualified key</param>
		/// <param name="value">the value the key must hold to be removed.</param>
		public virtual void RemoveAttributeEntry(string key, string value) 
		{
			if (!(h_store == null || Utilities2.IsEmpty(key) || Utilities2.IsEmpty(value) || (key = Utilities2.ToLowerLetters(key)) == null))
			{
				string current = (string) h_store.Get(key);
				// Removal needs an exact, case-sensitive match of the stored value. A different
				// value leaves the entry in place.
				if (current != null && current.Equals(value))
				{
					h_store.RemoveAndReturn(key);
				}
			}
		}
	}
}
