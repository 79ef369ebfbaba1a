using kwo170n;
using System;
namespace mirorel.data
{
	/// <summary>
	/// Element of the position tree.  It holds the name, the parent, the children and
	/// the position vector of the values added under the element.
	/// </summary>
	sealed class XmlPositionNode
	{

		#region Class Members

		private string name;   	//Name of this Node in the Xml Resource Tree

		/// <summary>
		/// Set only by AddChild, and only for nodes that have a parent, so the root is never
		/// grouped.
		/// </summary>
		private bool grouped;	//set when children of different names follow each other

		private Ekw.adc data;

		#endregion

		#region Constructors

		public XmlPositionNode()
		{
			data = new Ekw.adc();
			name = "";
			data.x = new p();
			data.y = null;
			data.k = new T<XmlPositionNode>();
			grouped = false;
		}

		#endregion

		#region Methods

		/** Gets the 'Name' of this node.
		 * @return String holding the value of the name variable for this node.
		 */
		public string GetName()
		{
			return name;
		}

		/* Sets the 'Name' of this node.
		 * @param s String to set the name variable to.
		 */
		public void SetName(string value) { name = value; }

		/* Gets the 'Parent' of this node.
		 * @return This nodes parent in the tree.  If no parent is
		 * returned, this node is the root element.
		 */
		public XmlPositionNode GetParent() { return data.y; }

		public void SetParent(XmlPositionNode parent) { data.y = parent; }

		public T<XmlPositionNode> GetChildren() { return data.k as T<XmlPositionNode>; }

		/** Adds a Node to this nodes child list of nodes.  A child whose name differs from
		 * the last child marks this node as grouped.
		 * @param node Node to add to this nodes structure.
		 */
		public void AddChild(XmlPositionNode node)
		{
			// Once grouped, the flag stays set and the name comparison is skipped.
			if (data.y != null && !grouped)
			{
				int count = GetChildren().x();

				if (count > 0 && !StringEqualsProxy.Q<string, string>(GetChildren().x(count - 1).GetName(), node.GetName(), 55, 13))
					SetGrouped(true);
			}

			//now add the child to the list of children
			data.k.Add(node);
		}

		public p GetPositions() { return data.x as p; }

		public void SetPositions(p positions) { data.x = positions; }

		public void SetGrouped(bool value) { grouped = value; }

		public bool IsGrouped() { return grouped; }

		/// <summary>
		/// Only the parent link and the child list are cleared; the position vector stays with the
		/// node.
		/// </summary>
		public void Free()
		{
			data.y = null;
			RXH.a<System.Collections.ArrayList>(data.k, 99, 31);
		}

		#endregion

		#region Inner Class

		internal sealed class Entry
		{
			internal int index;
			internal GrowableByteBuffer first;
			internal GrowableByteBuffer second;

			internal Entry()
			{
			}
		}

		#endregion
	}
}
