using System;
using System.Collections;

using MelmeTro;
using MelmeTro.FileOps;
using MelmeTro.FeedOps;
namespace Ciphers
{
	/// <summary>
	/// RSS item implementation.
	/// </summary>
	internal class AnnotationSource
	{
		#region Internal variables

		/// <summary>
		/// When vectorFlag is true data.Attributes holds the attributes and hashItem is null; when false,
		/// hashItem holds them and data.Attributes is null.
		/// </summary>
		private bool vectorFlag;
		private Item hashItem;
		private bool recursing = false;
		public string Name = null;
		/// <summary>
		/// data.Attributes is the ItemAttributes store, data.Items the child list and data.Arguments the annotation
		/// table; V and L stay null until first needed.
		/// </summary>
		private AtomFormat.FormatContext data = default(AtomFormat.FormatContext);
        internal FeedContext context;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		public AnnotationSource() : this("anonymous", false)
		{

		}
		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		/// <param name="vectorBased">Flag indicating whether the connection is vector or hashtable based.</param>
		public AnnotationSource(bool vectorBased) : this("anonymous", vectorBased)
		{
			
		}

		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		/// <param name="name">RSS item name.</param>
		public AnnotationSource(string name) : this(name, false)
		{
			
		}
		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		/// <param name="name">RSS item name.</param>
		/// <param name="vectorBased">Flag indicating whether the connection is vector or hashtable based.</param>
		public AnnotationSource(string name, bool vectorBased)
		{
			// vectorFlag is forced to true here, so this constructor always builds an
			// ItemAttributes store; the bool argument only reaches that store's constructor and
			// does not choose the mode.
			this.vectorFlag = true;
			this.data.Attributes = null; this.hashItem = null;
			this.recursing = false;
			this.data.Items = null; this.Name = null;
			this.data.Arguments = null;
			this.Name = name;
			if (this.vectorFlag)
				this.data.Attributes = new ItemAttributes(vectorBased);
			else
				this.hashItem = new Item(vectorBased);
		}
		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		/// <param name="name">RSS item name.</param>
		/// <param name="newItem">Underlying attribute store.</param>
		public AnnotationSource(string name, ItemAttributes newItem)
		{
			this.vectorFlag = true;
			this.data.Attributes = null;
			this.hashItem = null;
			this.recursing = false;
			this.data.Items = null;
			this.Name = null;
			this.data.Arguments = null;
			this.Name = name;
			this.vectorFlag = true;
			this.data.Attributes = newItem;
		}
		/// <summary>
		/// Creates a new RSS item.
		/// </summary>
		/// <param name="name">RSS item name.</param>
		/// <param name="newItem">Underlying item store.</param>
		public AnnotationSource(string name, Item newItem)
		{
			this.vectorFlag = true;
			this.data.Attributes = null;
			this.hashItem = null;
			this.recursing = false;
			this.data.Items = null;
			this.Name = null;
			this.data.Arguments = null;
			this.Name = name;
			this.vectorFlag = false;
			this.hashItem = newItem;
		}
		/// <summary>
		/// Clones everything. When copyChildren = true and there are children then 
		/// they are added to the copy as well.
		/// </summary>
		/// <param name="Src">Source item to clone from.</param>
		/// <param name="copyChildren">Flag indicating whether the children to be copied or not.</param>
		/// <returns>Copy of Src.</returns>
		public static AnnotationSource Clone(AnnotationSource Src, bool copyChildren)
		{
			AnnotationSource dest = null;
			if (Src.IsVector())
				dest = new AnnotationSource(Src.Name, ItemAttributes.Clone(Src.data.Attributes));
			else
                dest = new AnnotationSource(Src.Name, Item.Clone(Src.hashItem));
			// Children are copied by reference into a new list, so the clone and the source share
			// the child items but not the list.
			if (copyChildren && Src.data.Items != null)
			{
				dest.data.Items = new ObjectList();
				for (int i = 0; i < Src.data.Items.GetCount(); i++)
				{
					AnnotationSource ii = (AnnotationSource)Src.data.Items.ItemAt(i);
					FinallyElement.AppendItem<object, ArrayList>(dest.data.Items, ii, 117, '0');
				}
			}
			if (Src.data.Arguments != null)
			{
				// Annotations go through PutAttribute, so keys are normalised and entries with
				// empty values are dropped.
				object de = StringUtil.GetContextItem(Src.data.Arguments);
				while (((ListEnumerator)de).HasNext())
				{
					IConvertible key = (string)((ListEnumerator)de).Next();
					dest.PutAttribute((string)key, (string)Src.data.Arguments.x((string)key));
				}
			}
            // This runs after the store is built, so the source's ordered name list overrides
            // whatever the cloned store holds.
            dest.SetValues(Src.GetAttributeValues());
			AnnotationSource tempVar = dest;
			return tempVar;
		}
		/// <summary>
		/// Clones the item.
		/// </summary>
		/// <param name="Src">Item to clone from.</param>
		/// <param name="copyChildren">Flag indicating children are to be copied or not.</param>
		/// <returns>Copy of Src.</returns>
		public static AnnotationSource Duplicate(AnnotationSource Src, bool copyChildren)
		{
			AnnotationSource dest = new AnnotationSource();
			dest.CopyFrom(Src, copyChildren);
			AnnotationSource tempVar = (AnnotationSource) dest;
			return (AnnotationSource) tempVar;
		}
		/// <summary>
		/// Populates the object with Src's contents.
		/// </summary>
		/// <param name="Src">Items to copy from.</param>
		/// <param name="copyChildren">Decides copying children or not.</param>
		public virtual void CopyFrom(AnnotationSource Src, bool copyChildren)
		{
			this.Name = Src.Name;
			if (Src.IsVector())
			{
				ItemAttributes t = new ItemAttributes(Src.GetOption());
				try
				{
					t.SetAttributeTable(Src.GetAttributeHash());
				}
				catch (MIRORELException)
				{
				}
				this.vectorFlag = true;
				this.data.Attributes = t;
			}
			else
			{
				Item aHsh = new Item(Src.GetOption(), Src.hashItem.GetAttributes(), Src.hashItem.GetValues(), Src.hashItem.GetPrefixList());
				this.Name = Src.Name;
				this.vectorFlag = false;
				this.hashItem = aHsh;
			}
			// The children list is assigned, not rebuilt, so both items share one list and adding
			// a child to one adds it to the other.
			if (copyChildren)
				this.data.Items = Src.data.Items;
            // Annotations are not copied by this method; only the store, the children and the
            // ordered name list are.
            this.SetValues(Src.GetAttributeValues());
		}
		/// <summary>
		/// Clones the item with the matching attributes.
		/// </summary>
		/// <param name="copyChildren">Flag indicating children are to be copied or not.</param>
		/// <returns>Copy of this.</returns>
		public virtual AnnotationSource CloneWithValues(string name, bool copyChildren)
		{
			bool vectorBased = false;
			if (this.vectorFlag)
				vectorBased = this.data.Attributes.IsCaseSensitive();
			else
				vectorBased = this.hashItem.IsCaseSensitive();
			AnnotationSource tempCloneVectorItem = null;
			// The copy always uses an ItemAttributes store and takes its case flag from this
			// item's store.
			tempCloneVectorItem = new AnnotationSource(this.Name, vectorBased);
			ObjectList atList = FindMatching(name, copyChildren);
			for (int j = 0; j < atList.GetCount(); j++)
			{
				ICloneable k1 = (ICloneable) atList.ItemAt(j);
				if (this.vectorFlag)
					tempCloneVectorItem.SetAttribute((string)k1, new ObjectList((ICollection)ResolveValues((string)k1, copyChildren)));
				else
					tempCloneVectorItem.AppendValue((string)k1, ResolveValue((string)k1, copyChildren));
			}
			AnnotationSource tempVar = (AnnotationSource) tempCloneVectorItem;
			return (AnnotationSource) tempVar;
		}
		/// <summary>
		/// Checks whether this item is a Vector item or a Hashtable item.
		/// </summary>
		/// <returns>True if it is a Vector item.</returns>
		public bool GetOption()
		{
			// This returns the store's case sensitivity, not the storage mode; use IsVector for
			// the mode.
			bool tempVar;
			if (this.vectorFlag)
				tempVar = this.data.Attributes.IsCaseSensitive();
			else
				tempVar = this.hashItem.IsCaseSensitive();
			return tempVar;
		}
		/// <summary>
		/// Sets the vectorBased flag to true or false.   Use with caution!!
		/// </summary>
		/// <param name="vectorBased">Flag indicating whether the connection is vector or hashtable based.</param>
		public void SetOption(bool vectorBased)
		{
			// Changes only the case sensitivity of whichever store is active; the mode stays as it
			// is.
			if (this.vectorFlag)
				this.data.Attributes.SetCaseSensitive(vectorBased);
			else
				this.hashItem.SetCaseSensitive(vectorBased);
		}
		/// <summary>
		/// Adds the specified child item.
		/// </summary>
		/// <param name="newChild">Item to add.</param>
		public virtual void AddChildIfMissing(AnnotationSource newChild)
		{
			if (this.data.Items == null)
				this.data.Items = new ObjectList();
			for (int chi = 0;chi < this.data.Items.GetCount();chi++)
			{
				AnnotationSource tempChildItem = (AnnotationSource) this.data.Items.Get(chi);
				// Duplicates are detected by reference, not by content; an equal but distinct item
				// is still added.
				if (tempChildItem == newChild)
				{
					return;
				}
			}
            FinallyElement.AppendItem<object, ArrayList>(this.data.Items, newChild, 945, '\u03f4');
		}
		/// <summary>
		/// Returns the family - a list of <b>AnnotationSource</b> objects of this item.
		/// </summary>
		/// <returns>List of child items.</returns>
		public virtual ObjectList GetChildren()
		{
			// Created on demand so callers never get null; the returned list is the item's own, so
			// changes to it change the children.
			if (this.data.Items == null)
				this.data.Items = new ObjectList();
            ObjectList tempFamily = this.data.Items;
			return tempFamily;
		}
		/// <summary>
		/// Sets the specified list as the items family.
		/// </summary>
		/// <param name="newNieces">New family.</param>
		public virtual void SetChildren(ObjectList newNieces)
		{
			// The list is stored by reference; null is allowed, and the getters create a new list
			// later.
			this.data.Items = newNieces;
		}
		/// <summary>
		/// Clears the item family.
		/// </summary>
		public virtual void ClearChildren()
		{
			// The existing list is emptied rather than replaced, so anyone holding it sees it
			// cleared.
			if (this.data.Items != null)
				this.data.Items.Clear();
		}
		/// <summary>
		/// Adds a new RSS item attribute.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="attributeValue">Value to insert.</param>
		public virtual void ReplaceAttribute(string attributeName, string attributeValue)
		{
			if (this.vectorFlag)
				this.data.Attributes.AddValue(attributeName, attributeValue);
			else
				this.hashItem.SetValue(attributeName, attributeValue);
		}
		/// <summary>
		/// Removes an attribute from the RSS Item
		/// </summary>
		/// <param name="name">Name of attribute</param>
		public virtual void RemoveAttribute(string name)
		{
			ObjectList tNames = null;
            // For null, "*" and "*:*" no matching is done, and null is passed to the store's
            // remove call.
            if (name != null && !ObjectStack.AreStringsEqual<string, string>(name, "*", 755, 653) && !ObjectStack.AreStringsEqual<string, string>(name, "*:*", 492, 402))
			{
				tNames = FindMatching(name, false);
			}
			if (this.vectorFlag)
				this.data.Attributes.RemoveAttributes(tNames);
			else
				this.hashItem.RemoveNames(tNames);
		}
		/// <summary>
		/// Returns all RSS Item properties.
		/// Throws for Vector items.
		/// </summary>
		/// <returns>Hashtable.</returns>
		public ArgumentTable GetAttributeHash()
		{
			object retAtHash;
			// Only the ItemAttributes store has an attribute table; the Item store throws.
			if (this.vectorFlag)
				retAtHash = this.data.Attributes.GetAttributeTable();
			else
				throw new MelmeTro.MIRORELException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			return (ArgumentTable) retAtHash;
		}
		/// <summary>
		/// Retrieves all values of this item.
		/// </summary>
		/// <returns>All values.</returns>
		public ObjectList GetAttributeValues()
		{
            ArrayList retVal;
			if (this.vectorFlag)
				retVal = this.data.Attributes.GetOrderedNames();
			else
				retVal = this.hashItem.GetPrefixList();
			return (ObjectList) retVal;
		}
		/// <summary>
		/// Adds a new value.
		/// Items could be added to hashtable based items as well
		/// but using different semantics.
		/// </summary>
		/// <param name="value">Value to add.</param>
		public void AddChildName(string value)
		{
			// The value is appended to the returned list and no set call follows, so it shows up
			// only if that list is the store's own.
			ArrayList tempVal = this.GetAttributeValues();
			FinallyElement.AppendItem<object, ArrayList>(tempVal, value, 891, '\u033e');
		}
		/// <summary>
		/// Sets the values of this item.
		/// </summary>
		/// <param name="newVal"></param>
		public void SetValues(ObjectList newVal)
		{
			if (this.vectorFlag)
				this.data.Attributes.SetOrderedNames(newVal);
			else
				this.hashItem.SetPrefixList(newVal);
		}
		/// <summary>
		/// Copies an item into this item.
		/// </summary>
		/// <param name="Src">Items to copy from.</param>
		/// <param name="copyChildren">Decides copying children or not.</param>
		public virtual void MergeFrom(AnnotationSource Src, bool copyChildren)
		{
			// Src must use the same storage mode as this item, because only the matching store
			// field is read and the other one is null.
			if (this.vectorFlag)
				this.data.Attributes.MergeFrom(Src.data.Attributes);
			else
				this.hashItem.MergeFrom(Src.hashItem);
			// Children are appended without a duplicate check, unlike AddChildIfMissing.
			if (copyChildren && Src.data.Items != null)
			{
				if (this.data.Items == null)
					this.data.Items = new ObjectList();
				for (int i = 0; i < Src.data.Items.GetCount(); i++)
				{
					AnnotationSource ii = (AnnotationSource) Src.data.Items.ItemAt(i);
					FinallyElement.AppendItem<object, ArrayList>(this.data.Items, ii, 144, '\u00d5');
				}
			}
		}
		/// <summary>
		/// Returns the key index of the specified attribute name.
		/// Not applicable for hashtable based items.
		/// </summary>
		/// <param name="aname">Attribute whose index is to be found out.</param>
		/// <returns>Key index.</returns>
		public int IndexOf(string aname)
		{
			int tempsum;
			// Throws when vectorFlag is true; only the Item store keeps a key index.
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			tempsum = this.hashItem.IndexOfKey(aname);
			return tempsum;
		}
		/// <summary>
		/// Returns the value of the attribute for the given attribute name.
		/// The attribute name may be of the form attrName#index if there are
		/// multiple values.
		/// This is equivalent to Attr(attrName,1).
		/// Compliant with RESL 7.0.
		/// </summary>
		/// <param name="attrName"></param>
		/// <returns></returns>
		public string GetAttributeValue(string attrName)
		{
			IComparable retAval;
            // Children are included, so a value found only in a child is returned as well.
            retAval = ResolveValue(attrName, true);
			return (string) retAval;
		}
		/// <summary>
		/// Returns the value of the attribute for the given attribute name.
		/// The attribute name may be of the form attrName#index if there are
		/// multiple values.
		/// Compliant with RESL 7.0.
		/// </summary>
		/// <param name="attrName"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual string ResolveValue(string attrName, bool inclChildren)
		{
			object tempAttName = null;
			IEquatable<string> retAttr;
			if (this.vectorFlag)
				tempAttName = StringUtil.ParseRouteWithCase(attrName, this.data.Attributes.IsCaseSensitive());
			else
			{
				// In Item mode the name is not parsed; the whole string, including any index
				// suffix or prefix, is used as Owner.
				tempAttName = new ParseState();
				((ParseState) tempAttName).Owner = attrName;
			}
			// A name the parser does not turn into a ParseState yields null rather than an
			// exception.
			if (tempAttName as ParseState == null)
			{
				retAttr = null;
			}
			else
			{
				retAttr = ResolveValue((ParseState) tempAttName, inclChildren);
			}
			return (string) retAttr;
		}
		/// <summary>
		/// Returns the value of the attribute for the given attName.
		/// </summary>
		/// <param name="attName"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual string ResolveValue(ParseState attName, bool inclChildren)
		{
			IConvertible retAttVal = null;
            ObjectList attVals = null;
			// An open name collects every matching attribute, including those of children when
			// inclChildren is set, and returns the collected table as one string.
			if (attName.IsOpen)
			{
				ArgumentTable atH = new ArgumentTable();
				this.CollectAttributes(attName, atH, inclChildren);
				retAttVal = Sha256Hash.ConcatPair<object, object>("", atH.S(), '\u0159', '\u012e');
			}
			else
			{
				if (attName.Source == null)
				{
					attVals = this.ResolveValues(attName.Owner, inclChildren);
				}
				else
				{
					attVals = this.ResolveValues(attName.Source+":" +attName.Owner, inclChildren);
				}
				if (attVals != null)
				{
					if (attName.IsClosed)
					{
						// Position -1 means the count was asked for, so the number of values comes
						// back as a string; with three values that is "3".
						if (attName.Position == - 1)
						{
							retAttVal = Sha256Hash.ConcatPair<object, object>("", attVals.GetCount(), '\u024c', '\u023b');
						}
						else
						{
							// Positions are 1-based: with values [a, b, c], Position 2 reads index
							// 1 and returns "b", while Position 4 leaves the result null.
							if (attVals.GetCount() >= attName.Position)
							{
								retAttVal = (string) attVals.ItemAt(attName.Position - 1);
							}
						}
					}
					else if (attVals.GetCount() > 1)
					{
						throw new MIRORELException("mirorel:item", "More than one value is available for the attribute '"+attName.Owner+"'. Please be explicit by using a name of the form attrname#1.");
					}
					else if (attVals.GetCount() == 1)
					{
						retAttVal = (string) attVals.ItemAt(0);
					}
				}
			}
			object tempVar = (object) retAttVal;
			// Any result that is not a string becomes null.
			IEquatable<string> tempVar2 = tempVar as string;
			return (string) tempVar2;
		}
		/// <summary>
		/// Returns the attribute value of the attribute name specified
		/// for the specified index. Attribute value indices start from 1.
		/// Compliant with RESL 7.0.
		/// </summary>
		/// <param name="attrName"></param>
		/// <param name="valueIndex"></param>
		/// <returns></returns>
		public string GetAttributeValueAt(string attrName, int valueIndex)
		{
			object RetStr = this.ResolveValueAt(attrName, true, valueIndex);
			return RetStr as string;
		}
		/// <summary>
		/// Returns the attribute value of the attribute name specified
		/// for the specified index. Attribute value indices start from 1.
		/// The attribute name must not carry an explicit value index.
		/// </summary>
		/// <param name="attrName"></param>
		/// <param name="inclChildren"></param>
		/// <param name="valueIndex"></param>
		/// <returns></returns>
		public virtual string ResolveValueAt(string attrName, bool inclChildren, int valueIndex)
		{
			IEquatable<string> retStr = null;
            ObjectList attVal = null;

            // Value indices are 1-based, so 0 is rejected; with three values an index of 4 returns
            // null.
            if (valueIndex == 0)
            {
                throw new MIRORELException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }

			bool vectorBased = false;

            if (this.vectorFlag)
				vectorBased = this.data.Attributes.IsCaseSensitive();
			else
				vectorBased = this.hashItem.IsCaseSensitive();

            if (this.vectorFlag)
			{
				object tempAttName = StringUtil.ParseRouteWithCase(attrName, vectorBased);
                // In vector mode the name must be plain: one carrying its own index or a wildcard
                // is rejected, because the index comes from valueIndex.
                if (!(tempAttName is ParseState && !((ParseState)tempAttName).IsClosed && !((ParseState)tempAttName).IsOpen))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '"+attrName+"'.");
				}
                else if (((ParseState)tempAttName).Source == null)
                {
                    attVal = ResolveValues(((ParseState)tempAttName).Owner, inclChildren);
                }
                else
                {
                    attVal = ResolveValues(((ParseState)tempAttName).Source+ ":"+ ((ParseState)tempAttName).Owner, inclChildren);
                }
			}
			else
			{
				attVal = this.ResolveValues(attrName, inclChildren);
			}

			if (attVal != null && attVal.GetCount() >= valueIndex)
			{
				retStr = (string) attVal.ItemAt(valueIndex-1);
			}

			return (string)retStr;
		}
		/// <summary>
		/// Returns the value of the attribute specified by the index.
		/// Attribute's indices start from 0.
		/// Will not work for hashtable based items as they do not have indices.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public virtual string GetStringAt(int index)
		{
			IConvertible retAttName;
			// Throws when vectorFlag is true; index access works only with the Item store.
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			// Out-of-range indices return null instead of throwing.
			if (index < 0 || index >= this.hashItem.GetValues().GetCount())
			{
				retAttName = null;
			}
			else if (this.hashItem.GetByIndex(index) is ObjectList)
			{
				throw new MIRORELException("mirorel:item", "More than one value is available for the attribute at index '"+index+"'. Please be explicit by using the getAttr(index, arrayIndex) method.");
			}
			else if (this.hashItem.GetByIndex(index) is string)
			{
				retAttName = (string) this.hashItem.GetByIndex(index);
			}
			else if (this.hashItem.GetByIndex(index) == null)
			{
				retAttName = null;
			}
			else
			{
				throw new MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + MelmeTro.FileOps.ListDir.ResolveType<object>(this.hashItem.GetByIndex(index), 640, 656).Name);
			}
			return (string) retAttName;
		}
		/// <summary>
		/// Returns the attribute value for the specified attribute index and the attribute value index
		/// Attribute indices start from zero, attribute value indices start from 1.
		/// Will not work for hashtable based items as they do not have indices.
		/// </summary>
		/// <param name="attrIndex"></param>
		/// <param name="attrValIndex"></param>
		/// <returns></returns>
		public virtual string GetValueAt(int attrIndex, int attrValIndex)
		{
			object retStr;
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			retStr = this.hashItem.GetStringAt(attrIndex, attrValIndex);
			return retStr as string;
		}
		/// <summary>
		/// Returns the number of attribute values for the specified attribute name.
		/// This method checks both atts and natts.
		/// </summary>
		/// <param name="attrName"></param>
		/// <returns></returns>
		public int CountValuesOf(string attrName)
		{
			int count = this.CountValuesFor(attrName, true);
			return count;
		}
		/// <summary>
		/// Returns the number of attribute values for the specified attribute name.
		/// This method checks both atts and natts.
		/// </summary>
		/// <param name="attrName"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual int CountValuesFor(string attrName, bool inclChildren)
		{
			int retVal = 0;
			ObjectList attVals = null;
            bool vectorBased = this.vectorFlag ? this.data.Attributes.IsCaseSensitive() : this.hashItem.IsCaseSensitive();
			if (this.vectorFlag)
			{
				object tempAttName = StringUtil.ParseRouteWithCase(attrName, vectorBased);
                // Only open names are rejected here; a closed name is allowed, unlike in
                // ResolveValueAt.
                if (!(tempAttName is ParseState && !((ParseState)tempAttName).IsOpen))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '"+attrName+"'.");
				}
                else if (((ParseState)tempAttName).Source == null)
                {
                    attVals = ResolveValues(((ParseState)tempAttName).Owner, inclChildren);
                }
                else
                {
                    attVals = ResolveValues(((ParseState)tempAttName).Source+ ":"+ ((ParseState)tempAttName).Owner, inclChildren);
                }
				if (attVals != null)
				{
					// A closed name whose position is within range counts as one value; otherwise
					// the full count is returned. With three values, position 2 gives 1 and
					// position 5 gives 3.
					if (((ParseState)tempAttName).IsClosed && attVals.GetCount() >= ((ParseState)tempAttName).Position)
					{
						retVal = 1;
					}
					else
					{
						retVal = attVals.GetCount();
					}
				}
			}
			else
			{
				attVals = ResolveValues(attrName, inclChildren);
				if (attVals != null)
				{
					retVal = attVals.GetCount();
				}
			}
            int tempVar = retVal;
            return tempVar;
        }
		/// <summary>
		/// Returns the number of attribute values for the attribute specified by the index.
		/// Attribute's indices start from 0.
		/// Will not work for hashtable based items.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public virtual int CountValuesAt(int index)
		{
			int retAttrValCount;
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			// Out-of-range and null slots count as zero, a string as one, and a list as its
			// length.
			if (index < 0 || index >= this.hashItem.GetValues().GetCount())
			{
				retAttrValCount = 0;
			}
			else if (this.hashItem.GetByIndex(index) is ObjectList)
			{
				retAttrValCount = ((ObjectList) this.hashItem.GetByIndex(index)).GetCount();
			}
			else if (this.hashItem.GetByIndex(index) is string)
			{
				retAttrValCount = 1;
			}
			else if (this.hashItem.GetByIndex(index) == null)
			{
				retAttrValCount = 0;
			}
			else
			{
				throw new MIRORELException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + NameSetCodec.GetMemberName<System.Reflection.MemberInfo>(MelmeTro.FileOps.ListDir.ResolveType<object>(this.hashItem.GetByIndex(index), 445, 429), 724, '\u02be'));
			}
			return retAttrValCount;
		}
		/// <summary>
		/// Returns values based on the aname and inclChildren combinations.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual ObjectList ResolveValues(string aname, bool inclChildren)
		{
			ArrayList retVal = null;
			// The recursing flag stops cycles in the child graph: an item reached again while its
			// own lookup is running returns null instead of recursing forever.
			if (!this.recursing)
			{
				this.recursing = true;
				if (this.vectorFlag)
					retVal = this.data.Attributes.GetValues(aname);
				else
					retVal = this.hashItem.GetList(aname);
				// Children are searched only when this item's own lookup gives no ObjectList, and
				// the first child that gives one wins, in list order and depth first.
				if (!(retVal is ObjectList) && inclChildren && this.data.Items != null)
				{
					for (int i = 0; i < this.data.Items.GetCount(); i++)
					{
						AnnotationSource tmp = (AnnotationSource) this.data.Items.ItemAt(i);
                        // Each child result replaces the previous one, so a child that gives no
                        // list leaves null until a later child gives one.
                        retVal = tmp.ResolveValues(aname, inclChildren);
						if (retVal is ObjectList)
							break;
					}
				}
				this.recursing = false;
			}
			object tempVar2 = retVal;
			object tempVar = tempVar2;
			ObjectList tempVar3 = tempVar as ObjectList;
			return tempVar3;
		}
		/// <summary>
		/// Same as aval except that it returns the first value instead of an array.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual string ResolveFirstValue(string aname, bool inclChildren)
		{
			ObjectList avals = ResolveValues(aname, inclChildren);
			IComparable retVal;
            if (avals != null && avals.GetCount() >= 1)
                retVal = (string) avals.ItemAt(0);
            else
                retVal = null;
			return (string) retVal;
		}
		/// <summary>
		/// Returns the children of this RSS item.
		/// </summary>
		/// <returns>List of child items.</returns>
		public virtual ObjectList GetChildNodes() {
			// Same lazy creation as GetChildren; both return the same list object.
			if (this.data.Items == null) {
				this.data.Items = new ObjectList();
			}
			ArrayList tempAL = this.data.Items;
			return tempAL as ObjectList;
		}
		/// <summary>
		/// Returns a list of all attribute names matching the specified name.
		/// </summary>
		/// <param name="attrName"></param>
		/// <returns></returns>
		public ObjectList SelectChildren(string attrName) {
			ArrayList retAVals = FindMatching(attrName, true);
			return retAVals as ObjectList;
		}
		/// <summary>
		/// Enumerates through all attributes of an RSS item recursively and adds them into a Hashtable.
		/// </summary>
		/// <param name="attrName"></param>
		/// <param name="atHash"></param>
		/// <param name="atLevel"></param>
		private void CollectAttributes(ParseState attrName, ArgumentTable atHash, bool atLevel) {
			// This uses the same recursing guard as ResolveValues, so an item already being
			// visited adds nothing.
			if (!this.recursing) {
				this.recursing = true;
				if (this.vectorFlag)
					this.data.Attributes.CopyAttributesTo(attrName, atHash, atLevel);
				else
					this.hashItem.CollectMatches(attrName, atHash, atLevel);
				// atLevel doubles as the include-children switch, so the whole subtree is
				// collected only when it is true.
				if (atLevel && this.data.Items != null) {
					for (int i = 0; i < this.data.Items.GetCount(); i++) {
						AnnotationSource ch = (AnnotationSource) this.data.Items.ItemAt(i);
                        ch.CollectAttributes(attrName, atHash, atLevel);
					}
				}
				this.recursing = false;
			}
		}

		/// <summary>
		/// Returns a list of all attribute names matching the specified name.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="inclChildren"></param>
		/// <returns></returns>
		public virtual ObjectList FindMatching(string aname, bool inclChildren) {
			ArgumentTable atHash = new ArgumentTable();
			// A null name means every attribute in every namespace.
			if (aname == null) {
				aname = "*:*";
			}
			bool vectorBased = this.vectorFlag ? this.data.Attributes.IsCaseSensitive() : this.hashItem.IsCaseSensitive();
			object tempAttName = StringUtil.ParseRouteWithCase(aname, vectorBased);
			object retAVals;
			// A name the parser rejects yields an empty list, not null.
			if (tempAttName == null) {
				retAVals = new ObjectList();
			}
			else
			{
				this.CollectAttributes((ParseState) tempAttName, atHash, inclChildren);
				ObjectList retVal = new ObjectList();
                // The names returned are the keys collected into atHash by CollectAttributes.
                object tempEnum = StringUtil.GetContextItem(atHash);
                while (((ListEnumerator)tempEnum).HasNext())
                {
                    FinallyElement.AppendItem<object, ArrayList>(retVal, ((ListEnumerator)tempEnum).Next(), 550, '\u0263');
                }
				retAVals = retVal;
			}
            return (ObjectList) retAVals;
		}
		/// <summary>
		/// Adds an attribute value to the item if the attribute value does not exist.
		/// </summary>
		/// <param name="aname">Attribute Name</param>
		/// <param name="aval">Attribute Value</param>
		/// <returns>True if added</returns>
		public virtual bool TryAddAttribute(string aname, string aval) {
			// An MIRORELException from the store is reported as false, the same as a value that was
			// not added.
			try {
				return this.WriteAttribute(aname, aval, - 1, true);
			}catch(MIRORELException) {
			}
			return false;
		}

		/// <summary>
		/// Replaces an attribute value of the specified attribute name.
		/// </summary>
		/// <param name="aname">Attribute name.</param>
		/// <param name="aval">Attribute value</param>
		public virtual void AppendValue(string aname, string aval) {
			this.WriteAttribute(aname, aval, - 1, false);
		}

		/// <summary>
		/// Writes an attribute value of the specified attribute name
		/// at the specified value index.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="aval"></param>
		/// <param name="vindex"></param>
		public virtual void InsertValue(string aname, string aval, int vindex) {
			this.WriteAttribute(aname, aval, vindex, false);
		}

		/// <summary>
		/// Sets multiple values to a particular attribute.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="aval"></param>
		public void SetNamedValues(string aname, ObjectList aval)  {
			if (this.vectorFlag) {
				object tempAttName = StringUtil.ParseRouteWithCase(aname, this.data.Attributes.IsCaseSensitive());
				// Names carrying an index or a wildcard are rejected; the parsed Text, not the raw
				// name, is used as the key.
				if (!(tempAttName is ParseState && !((ParseState)tempAttName).IsClosed && !((ParseState)tempAttName).IsOpen))
				{
					throw new MIRORELException("mirorel:item", "Invalid attribute name: '"+aname+"'.");
				}
				this.SetAttribute(((ParseState)tempAttName).Text, aval);
			}else {
				this.SetAttribute(aname, aval);
			}
		}

		/// <summary>
		/// Writes an attribute value of the specified attribute name.
		/// </summary>
		/// <param name="aname"></param>
		/// <param name="aval"></param>
		/// <param name="vindex"></param>
		/// <returns></returns>
		private bool WriteAttribute(string aname, string aval, int vindex, bool add) {
			// vindex reaches only the Item store; in vector mode InsertValue behaves like
			// AppendValue.
			bool retVal;
			if (this.vectorFlag) {
				retVal = this.data.Attributes.TrySetAttribute(aname, aval, add);
			}else {
				retVal = this.hashItem.AddValue(aname, aval, vindex, add);
			}
			return retVal;
		}

		/// <summary>
		/// Copies the specified attribute value to the item.
		/// If the attribute value is already there, then it replaces it.
		/// If the attribute value is not there, then it adds the new attribute value.
		/// </summary>
		/// <param name="valueIndex"></param>
		/// <param name="aval"></param>
		public virtual void SetValueAt(int valueIndex, string aval) {
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			// A slot holding several values is not overwritten here; use SetValueAtArrayIndex with
			// an explicit value index.
			if (this.hashItem.GetByIndex(valueIndex) is ObjectList)
			{
				throw new MIRORELException("mirorel:item", "More than one value is available for the attribute at index '"+valueIndex+"'. Please be explicit by using the getAttr(index, arrayIndex, aval) method.");
			}
			else
			{
				this.hashItem.SetValueAt(aval, valueIndex);
			}
		}

		/// <summary>
		/// Copies the specified attribute value to the item.
		/// If the attribute value is already there, then it replaces it.
		/// If the attribute value is not there, then it adds the new attribute value.
		/// Attribute value indices start from 1.
		/// </summary>
		/// <param name="valueIndex"></param>
		/// <param name="aval"></param>
		/// <param name="attrIndex"></param>
		public virtual void SetValueAtArrayIndex(int attrIndex, string aval, int valueIndex) {
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			this.hashItem.SetNestedValue(aval, attrIndex, valueIndex);
		}

		/// <summary>
		/// Adds a new family/hierarchy to the item.
		/// </summary>
		/// <param name="newFamily"></param>
		public virtual void ReplaceChildren(ObjectList newFamily) {
			this.data.Items = newFamily;
		}
		/// <summary>
		/// Adds an item value.
		/// </summary>
		/// <param name="key">Attribute to update.</param>
		/// <param name="value">Value to insert.</param>
		public virtual void SetAttribute(string key, string value) {
			if (this.vectorFlag)
				this.data.Attributes.SetValue(key, value);
			else
				this.hashItem.SetPathValue(key, value, - 1);
		}
		/// <summary>
		/// Replaces an item attribute value.
		/// Does nothing on items without an attribute store.
		/// </summary>
		/// <param name="key">Attribute to update.</param>
		/// <param name="value">Value to insert.</param>
		public virtual void ClearAttribute(string key, string value) {
			// In Item mode this does nothing.
			if (this.vectorFlag)
				this.data.Attributes.SetValue(key, value);
		}
		/// <summary>
		/// Sets multiple values to the specified attribute.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public virtual void SetAttribute(string key, ObjectList value) {
			if (this.vectorFlag)
				this.data.Attributes.SetValues(key, value);
			else
				this.hashItem.SetNamedValue(key, value);
		}
		/// <summary>
		/// Populates an item from a hashtable.
		/// This will fail if the item is vector-based.
		/// </summary>
		/// <param name="ht">Hashtable to populate from.</param>
		public void SetAttributeHash(ArgumentTable ht) {
			// Only the ItemAttributes store accepts a table; the Item store throws.
			if (this.vectorFlag)
				this.data.Attributes.SetAttributeTable(ht);
			else
				throw new MelmeTro.MIRORELException("mirorelVectorItem", "Hashes are not supported in vector based items.");
		}
		/// <summary>
		/// Converts an item to a string.
		/// Same as write().
		/// </summary>
		/// <returns>String with RSS.</returns>
		public override string ToString() {
			IEquatable<string> RetVal;
			if (this.vectorFlag)
				RetVal = MIRORELItemSorter.ConvertToString<object>(this.data.Attributes, 741, 762);
			else
				RetVal = MIRORELItemSorter.ConvertToString<object>(this.hashItem, 867, 892);
			return (string) RetVal;
		}

		/// <summary>
		/// vectorFlag decides which of the two underlying stores is used.
		/// This method toggles vectorFlag and replaces the store with an empty one.
		/// It's a good idea to use this method right after a construction of an
		/// instance of this class and/or a clone of an instance of this class.
		/// </summary>
		/// <param name="newStatus"></param>
		public void SetVectorMode(bool newStatus) {
			// The test is true only when vectorFlag currently equals newStatus, so newStatus true
			// selects the Item store and false selects ItemAttributes; calling with the current
			// mode keeps all data.
			if (this.vectorFlag != !newStatus) {
				this.vectorFlag = !newStatus;
				// A mode change discards all stored attributes and starts a case-insensitive
				// store; children and annotations are kept.
				if (this.vectorFlag) {
					this.data.Attributes = new ItemAttributes(false);
					this.hashItem = null;
				}else {
					this.data.Attributes = null;
					this.hashItem = new Item(false);
				}
			}
		}
		
		/// <summary>
		/// Returns the key index of the item.
		/// </summary>
		/// <returns></returns>
		public ArgumentTable GetKeyIndex() {
			Hashtable RetHashtable;
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			RetHashtable = this.hashItem.GetAttributes();
			return (ArgumentTable) RetHashtable;
		}
		/// <summary>
		/// Sets the key index of the item.
		/// </summary>
		/// <param name="newKeyIndex"></param>
		public void SetKeyIndex(ArgumentTable newKeyIndex) {
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			this.hashItem.SetAttributes(newKeyIndex);
		}

		/// <summary>
		/// Returns true if the object is a vector-based item.
		/// </summary>
		/// <returns></returns>
		public bool IsHashtable() {
			// True exactly when the Item store is in use, the opposite of IsVector.
			bool RetBool = !this.vectorFlag;
			return RetBool;
		}

		/// <summary>
		/// Returns the list of values of the item.
		/// </summary>
		/// <returns></returns>
		public ObjectList GetValueList() {
			object RetValueVector;
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			RetValueVector = this.hashItem.GetValues();
			return RetValueVector as ObjectList;
		}
		/// <summary>
		/// Sets the given list as the values of the item.
		/// </summary>
		/// <param name="newValue"></param>
		public void SetValueList(ObjectList newValue) {
			if (this.vectorFlag)
				throw new MelmeTro.MIRORELException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			this.hashItem.SetValues(newValue);
		}

		/// <summary>
		/// Returns true if the object is a hashtable-based item.
		/// </summary>
		/// <returns></returns>
		public bool IsVector() {
			// True exactly when the ItemAttributes store (data.Attributes) is in use.
			bool RetBool = this.vectorFlag;
			return RetBool;
		}
		#endregion
		#region Package private methods.

		/// <summary>
		/// Returns all annotation key/value pairs.
		/// The table is created if it does not exist yet.
		/// </summary>
		/// <returns></returns>
		public virtual ArgumentTable GetAttributes() {
			object atHash;
			// The annotation table is created on first access, so this never returns null.
			if (this.data.Arguments == null)
				this.data.Arguments = new ArgumentTable();
			atHash = this.data.Arguments;
			return (ArgumentTable) atHash;
		}
		#endregion

        public virtual void PutAttribute(string key, string value)
        {
            // Null or empty keys or values are ignored, and the key is normalised with
            // ToIdentifier; a key that does not normalise is ignored too.
            if (StringUtil.IsNullOrEmpty(key) || StringUtil.IsNullOrEmpty(value) || (key = StringUtil.ToIdentifier(key)) == null)
                return;

            if (this.data.Arguments == null)
                this.data.Arguments = new ArgumentTable();

            this.data.Arguments.K(key, value);
        }

        #region The names the callers use
        // The members above under the names their callers call them by (the roles of kwo170n's IFeedElement
        // members, as ContextForwarder pairs them).
        public void kT(string key, string value) { ReplaceAttribute(key, value); }

        public void SetAttrValue(string key, string value) { ReplaceAttribute(key, value); }

        public void kf(string key, string value) { SetAttribute(key, value); }

        public void kf(string key, ObjectList value) { SetAttribute(key, value); }

        public void SetValue(string key, string value) { AppendValue(key, value); }

        public string H(string attrName) { return GetAttributeValue(attrName); }

        public string GetString(string attrName) { return GetAttributeValue(attrName); }

        public string fd(string key, bool inclChildren) { return ResolveFirstValue(key, inclChildren); }

        public string GetValue(string key, bool inclChildren) { return ResolveValue(key, inclChildren); }

        public string GetValue(string attrName) { return GetAttributeValue(attrName); }

        public string Lookup(string key, bool inclChildren) { return ResolveValue(key, inclChildren); }

        public ObjectList fW(string key, bool inclChildren) { return ResolveValues(key, inclChildren); }

        public ObjectList GetValues(string key, bool inclChildren) { return ResolveValues(key, inclChildren); }

        public int w(string attrName) { return CountValuesOf(attrName); }

        public void vm(string name) { RemoveAttribute(name); }

        public void ClearAttr(string name) { RemoveAttribute(name); }

        public ObjectList U(string attrName) { return SelectChildren(attrName); }

        public ObjectList fB(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public ObjectList GetNames(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public void AddValue(string key, string value) { ReplaceAttribute(key, value); }

        public void AddAttribute(string key, string value) { ReplaceAttribute(key, value); }

        public bool fz(string key, string value) { return TryAddAttribute(key, value); }

        public void kk(string key, string value) { PutAttribute(key, value); }

        public int GetValueCount(string attrName) { return CountValuesOf(attrName); }

        public ObjectList ListValues(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public void Remove(string name) { RemoveAttribute(name); }

        public AnnotationSource fN(string name, bool copyChildren) { return CloneWithValues(name, copyChildren); }

        public string GetAttrValue(string attrName) { return GetAttributeValue(attrName); }

        public string GetAttrOrNull(string attrName) { return GetAttributeValue(attrName); }

        public int GetCount(string attrName) { return CountValuesOf(attrName); }

        public string GetAt(string attrName, int valueIndex) { return GetAttributeValueAt(attrName, valueIndex); }

        public ObjectList FindAttrNames(string attrName) { return SelectChildren(attrName); }

        public ObjectList GetAttributeNames(string attrName) { return SelectChildren(attrName); }

        public ObjectList SelectNames(string attrName) { return SelectChildren(attrName); }

        public ObjectList GetKeys(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public ObjectList GetNameList(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public ObjectList GetList(string key, bool inclChildren) { return ResolveValues(key, inclChildren); }

        public void Put(string key, string value) { AppendValue(key, value); }

        public int fh(string key, bool inclChildren) { return CountValuesFor(key, inclChildren); }

        // the namespace declarations are kept as the item's annotations (prefix to URI)
        public ArgumentTable GetNamespaces() { return GetAttributes(); }

        public ArgumentTable vy() { return GetAttributes(); }

        public string GetNamespace(string prefix) { return GetAttribute(prefix); }

        public string GetNamespaceUri(string prefix) { return GetAttribute(prefix); }

        public string vX(string prefix) { return GetAttribute(prefix); }

        public void AddNamespace(string prefix, string uri) { PutAttribute(prefix, uri); }

        public void ko(string prefix, string uri) { PutAttribute(prefix, uri); }

        public void SetValues(string aname, ObjectList aval) { SetNamedValues(aname, aval); }

        public ObjectList GetAttributeValues(string key, bool inclChildren) { return ResolveValues(key, inclChildren); }

        public ObjectList GetAttributes(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public ObjectList GetChildren(string aname, bool inclChildren) { return FindMatching(aname, inclChildren); }

        public string GetAttribute(string key, bool inclChildren) { return ResolveFirstValue(key, inclChildren); }
        #endregion

        #region Package private methods.
        /// <summary>
        /// Returns the annotation value of the item for the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual string GetAttribute(string key)
        {
            object vkey = null;
            string RetVal;
            // The key is normalised the same way as in PutAttribute so that lookups match stored
            // entries.
            if ((vkey = StringUtil.ToIdentifier(key)) == null)
            {
                RetVal = null;
            }
            else if (this.data.Arguments == null)
            {
                RetVal = null;
            }
            else
            {
                RetVal = (string) this.data.Arguments.x((string) vkey);
            }
            return RetVal;
        }
        #endregion
        public virtual void RemoveAttributeEntry(string key, string value)
        {
            if (this.data.Arguments == null || StringUtil.IsNullOrEmpty(key) || StringUtil.IsNullOrEmpty(value) || (key = StringUtil.ToIdentifier(key)) == null)
                return;

            IComparable curValue = (string)this.data.Arguments.x(key);

            // The entry is removed only when its current value equals the given one; a different
            // value leaves it in place.
            if ((curValue is string) && ObjectStack.AreStringsEqual<string, string>((string)curValue, value, 148, 234))
            {
                this.data.Arguments.b(key);
            }
        }

        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ItemPair
        {
            internal uint[] Left;
            internal uint[] Right;
        }
	}
}
