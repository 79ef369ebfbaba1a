using System;
using System.Collections;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// This object is an MelmeTro item record data in a single element in an element list.
	/// </summary>
	internal sealed partial class AttributeItem : MIRORELItem
	{
		/// <summary>
		/// Prefix.
		/// </summary>
		private string prefix;

		/// <summary>
		/// The underlying object.
		/// </summary>
		private FeedElement node;

		/// <summary>
		/// The flag passed to the underlying object when reading and listing attributes.
		/// </summary>
		private bool rawValues;

		/// <summary>
		/// Whether the item can be changed.
		/// </summary>
		private execmodel.Debug.AssertState access;

#region Convert to map style

		/// <summary>
		/// Each call builds a new dictionary from the first value of every attribute. Attributes
		/// whose read throws are left out instead of failing the whole map.
		/// </summary>
		public Dictionary<string, string> AttributeMap
		{
			get
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				string[] array = ListAttrs();
				for (int i = 0; i < array.Length; i++)
				{
					string attr;
					try
					{
						// A missing value is stored as null rather than skipped.
						attr = GetAttr(array[i], 0);
					}
					catch (Exception)
					{
						continue;
					}
					dictionary.Add(array[i], attr);
				}
				return dictionary;
			}
		}
#endregion

		/// <summary>
		/// Construct an item on the specified underlying object.
		/// </summary>
		/// <param name="value">the underlying object.</param>
		public AttributeItem(FeedElement value)
		{
			access = new execmodel.Debug.AssertState();
			prefix = null;
			access.IsEnabled = false;
			rawValues = true;
			node = value;
		}

		/// <summary>
		/// Construct an item on the specified underlying object.
		/// </summary>
		/// <param name="value">the underlying object.</param>
		/// <param name="writable">whether the item can be changed.</param>
		public AttributeItem(FeedElement value, bool writable)
		{
			access = new execmodel.Debug.AssertState();
			prefix = null;
			access.IsEnabled = false;
			rawValues = true;
			// Both constructors start read-only with raw values on, and this one then applies the
			// requested access.
			node = value;

			// Derive the setting from the current value.
			SetWritable(writable);
		}

		/// <summary>
		/// Set the flag passed to the underlying object when reading attributes.
		/// </summary>
		public void SetRawValues(bool value)
		{
			rawValues = value;
		}

		/// <summary>
		///  Add a 'value' to the value list attached to the field 'name'.
		/// </summary>
		/// <param name="name">the name.</param>
		/// <param name="value">the attribute value to add.</param>
		public void AppendAttr(string name, string value)
		{
			// Items are read-only unless SetWritable(true) is called. Every mutator checks this
			// first and throws ReadOnlyItemException.
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}

			// Add the prefix on the names without one.
			if (prefix != null && (name.IndexOf(":") == -1))
			{
				name = prefix + ":" + name;
			}
			node.SetAttributeValue(name, value);
		}

		/// <summary>
		/// Set a vector of 'values' to the value list attached to the field 'name'.
		/// </summary>
		/// <param name="name">the name.</param>
		/// <param name="value">the attribute values to add.</param>
		public void SetAttrList(string name, ObjectStack2 value)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}

			// Add the prefix on the names without one.
			if (prefix != null && (name.IndexOf(":") == -1))
			{
				name = prefix + ":" + name;
			}
			node.AssignAttributeValues(name, value);
		}

		/// <summary>
		/// Set the value of an attribute to specified values.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <param name="values">the string list, i.e. arraylist, to set to be the value of the attribute.</param>
		public void SetAttrValues(string attr, ArrayList values)
		{

			// Nothing to set if it is an invalid value.
			if (values == null)
			{
				return;
			}
			ObjectStack2 list;

			// Elimilate to many temporary arraylist.
			if (values is ObjectStack2)
			{
				list = (ObjectStack2)values;
			}
			else
			{
				list = new ObjectStack2(values);
			}
			SetAttrList(attr, list);
		}

		/// <summary>
		/// Remove all attributes.
		/// </summary>
		public void ClearAllAttrs()
		{
			// Clearing passes a null prefix, which removes every attribute.
			ClearAttrs(null);
		}

		/// <summary>
		/// Remove all attributes, which starts with the prefix.
		/// </summary>
		public void ClearAttrs(string attrPrefix)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}
			node.RemoveAttribute(attrPrefix);
		}

		/// <summary>
		/// Copy the value from the underlying MIRORELItem.
		/// </summary>
		public void CopyFrom(MIRORELItem item)
		{
			AttributeItem other = null;
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}
			if (item is AttributeItem)
			{
				other = (AttributeItem)item;
			}
			else
			{
				throw new MIRORELException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}

			// Use the underlying as the value.
			FeedElement source = other.GetNode();
			// Copying requires both items to be of the same kind, vector or not; XOR is true
			// exactly when they differ.
			if (source.IsHashBased() ^ item.IsVectorItem())
			{
				throw new MIRORELException("mirorel:item", "You can only copy from similar items.");
			}
			if (source.IsHashBased())
			{
				// The key index and values are set first, and then the source entries are appended
				// to the target list.
				node.SetKeyTable(source.GetKeyTable());
				node.SetValues(source.GetValues());
				ObjectStack2 target = node.GetValueList();
				ObjectStack2 values = source.GetValueList();
				// Copying a vector item onto one that shares the same value list would add its
				// entries to itself, so that case is skipped.
				if (target != values)
				{
					for (int index = 0; index < values.GetCount(); index++)
					{
						target.Add((FeedElement)values.GetAt(index));
					}
				}
			}
			else
			{
				node.MergeChildren(source, true);
			}
		}

		/// <summary>
		/// Get the index of an attribute value starting with index 0.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <return>the index of an attribute.</return>
		public int GetAttrIndex(string attr)
		{
			return node.GetKeyIndex(attr);
		}

		/// <summary>
		/// Get the value of an attribute.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <return>the value of an attribute.</return>
		public string GetAttr(string attr)
		{

			// Return the string values.
			object value = node.ResolveValue(attr, rawValues);
			return (string)value;
		}

		/// <summary>
		/// Get the vlaue of an attribute with the index, whose counting starts with 0.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <param name="index">the index of the attribute value, which counting starts with from 0.</param>
		/// <return>the value of an attribute.</return>
		public string GetAttr(string attr, int index)
		{
			// Callers count values from 0, and the underlying node counts from 1, so index 0 reads
			// value 1.
			object value = node.ResolveValueAt(attr, rawValues, index + 1);

			return value as string;
		}

		/// <summary>
		/// Get the value of the specified attribute with index.  The counting starts witn 0.
		/// </summary>
		/// <param name="index">the index of an attribute.</param>
		/// <return>the value of an attribute.</return>
		public string GetAttr(int index)
		{
			return node.GetValueByIndex(index);
		}

		/// <summary>
		/// Get the given value of the specified attribute.  The counting starts witn 0.
		/// </summary>
		/// <param name="index">the index of an attribute.</param>
		/// <param name="valueIndex">the value index of an attribute.</param>
		/// <return>the value of an attribute.</return>
		public string GetAttr(int index, int valueIndex)
		{
			return node.GetValueByPosition(index, valueIndex);
		}

		/// <summary>
		/// Get the number of values with the specified attribute is available.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <return>the count of values of an attribute.</return>
		public int GetAttrCount(string attr)
		{
			return node.CountAttributeValues(attr, rawValues);
		}

		/// <summary>
		/// Get the number of values with the specified attribute is available.
		/// </summary>
		/// <param name="index">the index of an attribute.</param>
		/// <return>the count of values of an attribute.</return>
		public int GetAttrCount(int index)
		{
			return node.CountValuesAt(index);
		}

		/// <summary>
		/// Get the underlying value.
		/// </summary>
		public FeedElement GetNode()
		{
			return node;
		}

		public string GetNamespace(string alias)
		{
			return node.LookupAttribute(alias);
		}

		public bool IsWritable()
		{
			return access.IsEnabled;
		}

		/// <summary>
		/// List all of the attributes.
		/// </summary>
		public string[] ListAttrs()
		{
			return ListAttrs(null);
		}

		public string[] ListAttrs(string attrPrefix)
		{
			ObjectStack2 list = node.SelectItems(attrPrefix, rawValues);

			string[] names = new string[list.GetCount()];
			for (int j = 0; j < list.GetCount(); j++)
			{
				names[j] = (string)list.GetAt(j);
			}

			return names;
		}
		#region Unique methods

		/// <summary>
		/// Set the value of an attribute of the MelmeTro item.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <param name="value">the value string to set to be the value of the item.</param>
		public void SetAttr(string attr, string value)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}

			// Add the prefix on the names without one.
			if (prefix != null && (attr.IndexOf(":") == -1))
			{
				attr = prefix + ":" + attr;
			}
			node.SetAttribute(attr, value);
		}

		/// <summary>
		/// Set the value of an attribute of the MelmeTro item.
		/// </summary>
		/// <param name="attr">the attribute name, which also includs the namesapce if any in the URL.</param>
		/// <param name="value">the value string to set to be the value of the item.</param>
		/// <param name="index">the index of the attribute value, which counting starts with from 0.</param>
		public void SetAttr(string attr, string value, int index)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}

			// Add the prefix on the names without one.
			if (prefix != null && (attr.IndexOf(":") == -1))
			{
				attr = prefix + ":" + attr;
			}

			if (node.IsHashBased())
			{
				node.SetAttributeAt(attr, value, index);
			}
			else
			{
				// A non-vector node keeps multiple values as "name#n" with n counting from 1, so
				// index 2 writes "name#3".
				node.SetAttribute(attr + "#" + (index + 1), value);
			}
		}

		/// <summary>
		/// Set the value of an attribute of the MelmeTro item with the specified index.
		/// The counting starts witn 0.
		/// </summary>
		/// <param name="index">the index of an attribute.</param>
		/// <param name="value">the value string to set to be the value of the item.</param>
		public void SetAttr(int index, string value)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}
			node.SetAttributeByIndex(index, value);
		}

		/// <summary>
		/// Set the value of an attribute of the MelmeTro item with the specified index 
		/// where the counting starts witn 0.
		/// </summary>
		/// <param name="index">the index of an attribute.</param>
		/// <param name="value">the value string to set to be the value.</param>
		/// <param name="valueIndex">the index of the attribute value, which counting starts with from 0.</param>
		public void SetAttr(int index, string value, int valueIndex)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}
			node.SetAttributeByPosition(index, value, valueIndex);
		}

		/// <summary>
		/// Set the prefix for the item.
		/// </summary>
		public void SetPrefix(string value)
		{
			// A null prefix is ignored, so a prefix once set cannot be cleared here.
			if (value != null)
			{
				prefix = value;
			}
		}

		/// <summary>
		/// Set the underlying value for an element.
		/// </summary>
		public void SetNode(FeedElement value)
		{
			// Replacing the node changes no access setting and takes effect on the next read or
			// write.
			node = value;
		}

		/// <summary>
		/// Set a namespace for the Item.
		/// </summary>
		/// <param name="ns">the namesapce.</param>
		/// <param name="alias">the alias of the namesapce.</param>
		public void SetNamespace(string ns, string alias)
		{
			if (!access.IsEnabled)
			{
				throw new ReadOnlyItemException();
			}
			node.AddAttributeEntry(ns, alias);
		}

		/// <summary>
		/// Set whether the item can be changed.
		/// </summary>
		public void SetWritable(bool writable)
		{
			AttributeItem item = this;
			bool value = writable;
			item.access.IsEnabled = value;
		}

		public override string ToString()
		{
			// Names and values go into the markup unescaped.
			string c = "<table>";
			string[] names = ListAttrs();
			string f;
			for (int j = 0; j < names.Length; j++)
			{
				try
				{
					int k = GetAttrCount(names[j]);
					for (int l = 0; l < k; l++)
					{
						string n = names[j];
						// Names are numbered as "name#n" only when an attribute has more than one
						// value, matching the indexed setter.
						if (k > 1)
						{
							n = n + "#" + (l + 1);
						}
						f = GetAttr(names[j], l);
						c += "<tr>";
						c += "<td>" + n + "</td>";
						c += "<td>" + f + "</td>";
						c += "</tr>";
					}
				}
				catch (Exception)
				{
				}
			}
			c += "</table>";
			return c;
		}

		/// <summary>
		/// Switch to vector item or not.
		/// </summary>
		public void UseVectorItem(bool value)
		{
			node.SetVectorMode(value);
		}


		/// <summary>
		/// Whether it is a vector item.
		/// </summary>
		public bool IsVectorItem()
		{
			return node.IsHashBased();
		}

		public Hashtable GetKeyIndex()
		{
			IDictionary index = node.GetKeyTable();
			return (Hashtable)index;
		}

		public void SetKeyIndex(Hashtable index)
		{
			ObjectHashtable table = null;

			// Not custom hash table.
			if (index is ObjectHashtable)
			{
				table = (ObjectHashtable)index;
			}
			else
			{
				table = new ObjectHashtable(index);
			}
			node.SetKeyTable(table);
		}

		public ArrayList GetValues()
		{
			ICollection values = node.GetValues();
			return values as ArrayList;
		}

		public void SetValues(ArrayList values)
		{

			// The new attribute values to be set in the item.
			ArrayList list = null;
			if (values is ObjectStack2)
			{
				list = (ObjectStack2)values;
			}
			else
			{
				list = new ObjectStack2(values);
			}

			// Set the item.
			node.SetValues((ObjectStack2)list);
		}
		#endregion
	}
}
