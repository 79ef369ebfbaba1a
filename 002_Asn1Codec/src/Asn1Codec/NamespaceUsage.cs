/*
 * Holds the namespace state of one element. This is an element id (-1 after Reset), name and value
 * lists copied from a NameMatchSet, and a list of used namespace names. AddNamespace keeps that
 * list free of duplicates. TryMatchNamespace looks up the copied pairs with the same first-hit
 * scan NameMatchSet uses.
 */
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace Asn1Codec
{
	internal sealed class NamespaceUsage
	{
		private int elementId;

		private StringList elementNames;

		private StringList elementValues;

		/// <summary>
		/// The used-namespace list lives in this holder's Handle field, which the constructor sets
		/// before Reset touches it.
		/// </summary>
		private JoseCryptoContext.NativeHandleHolder usedNamespaces;

		public NamespaceUsage()
		{
			this.usedNamespaces = new JoseCryptoContext.NativeHandleHolder();
			this.elementNames = new StringList();
			this.elementValues = new StringList();
			object namespaces = new StringList();
			this.usedNamespaces.Handle = namespaces as StringList;
			this.Reset();
		}

		public void Reset()
		{
			this.usedNamespaces.Handle.B();
			this.elementId = -1;
			this.elementNames.B();
			this.elementValues.B();
		}

		public int GetElementId()
		{
			return this.elementId;
		}

		public void SetElementId(int value)
		{
			this.elementId = value;
		}

		/// <summary>
		/// Appends without clearing first: elementNames receives the source's primary keys and
		/// elementValues its primary values. Reset is needed before reusing an instance for another
		/// element.
		/// </summary>
		public void CopyTo(NameMatchSet source)
		{
			source.CopyPrimaryTo(this.elementNames);
			source.CopyValuesTo(this.elementValues);
		}

		public bool TryMatchNamespace(string key, ByteBuffer3 result)
		{
			return NameMatchSet.TryMatchPair(this.elementNames, this.elementValues, key, result);
		}

		public bool ContainsNamespace(string name)
		{
			object buffer = new ByteBuffer3();
			(buffer as ByteBuffer3).x(name);
			int num = 0;
			while (num < this.usedNamespaces.Handle.v())
			{
				if (((ByteBuffer3)buffer).c(this.usedNamespaces.Handle.J(num)))
				{
					return true;
				}
				num++;
			}
			return false;
		}

		public int GetNamespaceCount()
		{
			return this.usedNamespaces.Handle.v();
		}

		/// <summary>
		/// Adds only a name ContainsNamespace does not find, so a name added here appears at most
		/// once.
		/// </summary>
		public void AddNamespace(string name)
		{
			if (!this.ContainsNamespace(name))
			{
				this.usedNamespaces.Handle.P(name);
			}
		}

		/// <summary>
		/// Scans from the end and removes only the first hit found there; with names added only
		/// through AddNamespace, there is one occurrence to remove.
		/// </summary>
		public void RemoveNamespace(string name)
		{
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(name);
			for (int i = this.usedNamespaces.Handle.v() - 1; i >= 0; i--)
			{
				if (!((ByteBuffer3)buffer).c(this.usedNamespaces.Handle.J(i)))
				{
					continue;
				}
				this.usedNamespaces.Handle.a(i);
				break;
			}
		}

		/// <summary>
		/// Calls B() on target first, as Reset does on this class's own lists, then appends every
		/// used namespace in order.
		/// </summary>
		public void CopyNamespacesTo(StringList target)
		{
			target.B();
			int num = 0;
			while (num < this.usedNamespaces.Handle.v())
			{
				target.P(this.usedNamespaces.Handle.J(num));
				num++;
			}
		}

		public override string ToString()
		{
			object builder = new ByteBuffer3();
			((ByteBuffer3)builder).x("XmlElementId:");
			((ByteBuffer3)builder).l(ColumnVisitor.ConcatToString<object, object>(this.elementId, "", 749, 673));
			(builder as ByteBuffer3).l(" UsedNS:");
			((ByteBuffer3)builder).l(ValueHelper2.ConvertToString<object>(this.usedNamespaces.Handle, 'm', 78));
			(builder as ByteBuffer3).l(" EleNS:");
			((ByteBuffer3)builder).l(ValueHelper2.ConvertToString<object>(this.elementNames, '˭', 718));
			return (builder as ByteBuffer3).ToString();
		}
	}
}
