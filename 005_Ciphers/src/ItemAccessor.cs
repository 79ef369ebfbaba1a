using System;
using System.Collections;
using MelmeTro;

namespace Ciphers
{
	/// <summary>
	/// The MIRORELItem operations see, over one item of the Ciphers runtime (the role of
	/// Asn1Codec.AttributeItem). Items are read-only until made writable; an item the context keeps
	/// as its own output or meta item is persistent and can't be the output of another call.
	/// </summary>
	internal sealed class ItemAccessor : MIRORELItem
	{
		/// <summary>The namespace prefix added to names given without one.</summary>
		private string prefix;

		private AnnotationSource node;

		/// <summary>The flag passed to the item when reading and listing attributes.</summary>
		private bool rawValues = true;

		private bool writable = false;

		private bool persistent = false;

		public ItemAccessor(AnnotationSource value)
		{
			node = value;
		}

		public ItemAccessor(AnnotationSource value, bool writable)
		{
			node = value;
			SetWritable(writable);
		}

		public AnnotationSource getInnerItem()
		{
			return node;
		}

		public AnnotationSource GetSource()
		{
			return node;
		}

		/// <summary>The inner item (the name the iterator calls).</summary>
		public object g()
		{
			return node;
		}

		/// <summary>Marks the item as one the context keeps for itself.</summary>
		public void set_persistentItemState(bool value)
		{
			persistent = value;
		}

		/// <summary>True where the item is no context's own output or meta item.</summary>
		public bool isInnerItemFree()
		{
			return !persistent;
		}

		public void SetReadOnly(bool value)
		{
			SetWritable(!value);
		}

		/// <summary>Writable or not (the name the item callback forwarder calls).</summary>
		public void w(bool value)
		{
			SetWritable(value);
		}

		/// <summary>Reads formatted or raw values (the name the formatted feed writer calls).</summary>
		public void SetFormat(bool value)
		{
			SetRawValues(value);
		}

		public void SetRawValues(bool value)
		{
			rawValues = value;
		}

		private void CheckWritable()
		{
			if (!writable)
			{
				throw new ItemReadOnlyException();
			}
		}

		private string Prefixed(string name)
		{
			if (prefix != null && name.IndexOf(":") == -1)
			{
				return prefix + ":" + name;
			}
			return name;
		}

		public void AppendAttr(string name, string value)
		{
			CheckWritable();
			node.AppendValue(Prefixed(name), value);
		}

		public void SetAttrValues(string name, ArrayList values)
		{
			if (values == null)
			{
				return;
			}
			CheckWritable();
			node.SetNamedValues(Prefixed(name), values is ObjectList ? (ObjectList)values : new ObjectList(values));
		}

		public void ClearAllAttrs()
		{
			ClearAttrs(null);
		}

		/// <summary>Removes the attributes matching the name (all of them for null).</summary>
		public void ClearAttrs(string attrPrefix)
		{
			CheckWritable();
			node.RemoveAttribute(attrPrefix);
		}

		public void CopyFrom(MIRORELItem item)
		{
			CheckWritable();
			if (!(item is ItemAccessor))
			{
				throw new MIRORELException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}
			AnnotationSource source = ((ItemAccessor)item).getInnerItem();
			if (source.IsVector() ^ node.IsVector())
			{
				throw new MIRORELException("mirorel:item", "You can only copy from similar items.");
			}
			if (source.IsVector())
			{
				node.SetKeyIndex(source.GetKeyIndex());
				ObjectList target = node.GetValueList();
				ObjectList values = source.GetValueList();
				// Copying onto an item that shares the value list would add its entries to itself.
				if (target != values)
				{
					for (int index = 0; index < values.GetCount(); index++)
					{
						target.Add(values.Get(index));
					}
				}
			}
			else
			{
				node.CopyFrom(source, true);
			}
		}

		public int GetAttrIndex(string name)
		{
			return node.IndexOf(name);
		}

		public string GetAttr(string name)
		{
			return node.ResolveValue(name, rawValues);
		}

		/// <summary>Values count from 0 here and from 1 in the item.</summary>
		public string GetAttr(string name, int index)
		{
			return node.ResolveValueAt(name, rawValues, index + 1);
		}

		public string GetAttr(int index)
		{
			return node.GetStringAt(index);
		}

		public string GetAttr(int index, int valueIndex)
		{
			return node.GetValueAt(index, valueIndex);
		}

		public int GetAttrCount(string name)
		{
			return node.CountValuesFor(name, rawValues);
		}

		public int GetAttrCount(int index)
		{
			return node.CountValuesAt(index);
		}

		/// <summary>Namespaces are kept as the item's xmlns:alias attributes.</summary>
		public string GetNamespace(string alias)
		{
			return node.GetAttribute("xmlns:" + alias);
		}

		public void SetNamespace(string ns, string alias)
		{
			CheckWritable();
			node.SetAttribute("xmlns:" + alias, ns);
		}

		public bool IsWritable()
		{
			return writable;
		}

		public string[] ListAttrs()
		{
			return ListAttrs(null);
		}

		public string[] ListAttrs(string attrPrefix)
		{
			ObjectList list = node.FindMatching(attrPrefix, rawValues);
			string[] names = new string[list.GetCount()];
			for (int index = 0; index < names.Length; index++)
			{
				names[index] = (string)list.Get(index);
			}
			return names;
		}

		public void SetAttr(string name, string value)
		{
			CheckWritable();
			node.SetAttribute(Prefixed(name), value);
		}

		/// <summary>An item that is no vector keeps more values as "name#n", n counting from 1.</summary>
		public void SetAttr(string name, string value, int index)
		{
			CheckWritable();
			name = Prefixed(name);
			if (node.IsVector())
			{
				node.InsertValue(name, value, index);
			}
			else
			{
				node.SetAttribute(name + "#" + (index + 1), value);
			}
		}

		public void SetAttr(int index, string value)
		{
			CheckWritable();
			node.SetValueAt(index, value);
		}

		public void SetAttr(int index, string value, int valueIndex)
		{
			CheckWritable();
			node.SetValueAtArrayIndex(index, value, valueIndex);
		}

		/// <summary>A null prefix is ignored, so a prefix once set stays.</summary>
		public void SetPrefix(string value)
		{
			if (value != null)
			{
				prefix = value;
			}
		}

		public void SetWritable(bool value)
		{
			writable = value;
		}

		public void UseVectorItem(bool value)
		{
			node.SetVectorMode(value);
		}

		public bool IsVectorItem()
		{
			return node.IsVector();
		}

		public Hashtable GetKeyIndex()
		{
			return node.GetKeyIndex();
		}

		public void SetKeyIndex(Hashtable index)
		{
			ArgumentTable table = index as ArgumentTable;
			if (table == null)
			{
				table = new ArgumentTable();
				foreach (DictionaryEntry entry in index)
				{
					table[entry.Key] = entry.Value;
				}
			}
			node.SetKeyIndex(table);
		}

		public ArrayList GetValues()
		{
			return node.GetValueList();
		}

		public void SetValues(ArrayList values)
		{
			node.SetValueList(values is ObjectList ? (ObjectList)values : new ObjectList(values));
		}
	}
}
