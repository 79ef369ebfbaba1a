using kwo170n;
namespace mirorel.data
{
	/// <summary>
	/// Element of the XML writer tree.  It holds the name, the value, the attributes and
	/// the children of the element and writes them as XML text.
	/// </summary>
	class XmlWriterNode
	{

		#region Class Members

		private string name;    	//Name of this Node in the Xml Resource Tree
		private string value;   	//Value of this node in the document

		private nCC.acu data = new nCC.acu();

		#endregion

		#region Constructors

		public XmlWriterNode(string name) : this(name, null, null, null, true)
		{
		}

		public XmlWriterNode(string name, string value) : this(name, value, null, null, true) { }

		public XmlWriterNode(string name, string attribute, p children) : this(name, null, attribute, children, true) { }

		public XmlWriterNode(string name, string value, string attribute, p children) : this(name, value, attribute, children, true) { }

		public XmlWriterNode(string name, string value, string attribute, p children, bool escape)
		{
			SetName(name);

			// A node built with an attribute keeps the value on the attribute and gets an empty
			// element value.
			if (data.x == null)
			{
				data.x = new p();
				data.y = new p();
			}

			if (!StringTools.jd(attribute))
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(data.x, attribute, 112, 19);
				ListAddProxy.R<object, System.Collections.ArrayList>(data.y, value, 899, 992);	// set the value of the attribute
				SetValue("");
			}
			else
				SetValue(value);

			data.F = escape;

			if (children == null)
				data.k = new p();
			else
				data.k = children;
		}

		#endregion

		#region Class Methods

		/** Returns the name of this node.
		 */
		public string GetName() { return name; }

		public void SetName(string value)
		{
			// An element name is required; a null or empty name raises an error.
			if (StringTools.jd(value))
				throw new ua("XmlNode Error", "You must specify an element name.");
			name = value;
		}

		public string GetValue() { return value; }

		public string GetEscapedValue()
		{
			if (StringTools.jd(value))
				return value;
			return StringTools.jt(value);
		}

		public void SetValue(string text)
		{
			// A null value is stored as an empty string, so Write always has text to output.
			if (StringTools.jd(text))
				value = "";
			else
				value = text;
		}

		public void SetEscape(bool escape) { data.F = escape; }

		public p GetAttributeNames() { return data.x as p; }

		public p GetAttributeValues() { return data.y as p; }

		public p GetChildren() { return data.k as p; }

		public XmlWriterNode GetChild(int index) { return (XmlWriterNode)data.k.c(index); }

		public void AddChild(XmlWriterNode node) { ListAddProxy.R<object, System.Collections.ArrayList>(GetChildren(), node, 14, 109); }

		public void ClearChildren() { RXH.a<System.Collections.ArrayList>(GetChildren(), 373, 265); }

		public void AddAttribute(string attribute, string text)
		{
			if (!StringTools.jd(attribute))
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(data.x, attribute, 553, 586);
				ListAddProxy.R<object, System.Collections.ArrayList>(data.y, text, 236, 143);
			}
		}

		/** Writes this node and its children as XML.
		 * @param indent indentation of this node.
		 * @param output the string manager the XML is written to.
		 */
		public void Write(string indent, EF output)
		{
			// A line break goes in only when something has already been written, so the document
			// does not start with a blank line.
			if (output.x > 0)
				output.l("\r\n");

			output.l(indent).l("<");

			// The name "~empty~" writes tags without a name.
			if (!StringEqualsProxy.Q<string, string>(GetName(), "~empty~", 679, 669))
				output.l(GetName());

			for (int index = 0; index < GetAttributeNames().R(); index++)
			{
				string attributeName = (string)data.x.c(index);
				string attributeValue = (string)data.y.c(index);

				// Attribute values are always escaped; the escape flag only affects the element
				// text.
				if (!StringTools.jd(attributeValue))
					attributeValue = StringTools.jt(attributeValue);

				output.l(" ").l(attributeName).l("=");
				output.l("\"").l(attributeValue).l("\"");
			}

			output.l(">");

			// Elements with children are written on separate indented lines; leaf elements are
			// written on one line with their text.
			if (GetChildren().R() > 0)
			{
				for (int index = 0; index < GetChildren().R(); index++)
					GetChild(index).Write(TwoPartConcatProxy.B<string, string>(indent, "  ", 'ď', 287), output);

				output.l("\r\n").l(indent).l("</");

				if (!StringEqualsProxy.Q<string, string>(GetName(), "~empty~", 450, 504))
					output.l(GetName());

				output.l(">");
			}
			else
			{
				if (data.F)
					output.l(GetEscapedValue());
				else
					output.l(GetValue());

				output.l("</");

				if (!StringEqualsProxy.Q<string, string>(GetName(), "~empty~", 745, 723))
					output.l(GetName());

				output.l(">");
			}
		}

		#endregion
	}
}
