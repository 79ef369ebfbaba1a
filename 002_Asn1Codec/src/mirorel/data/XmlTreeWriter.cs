/*
 * Builds a tree of XmlWriterNode elements from XPath and value pairs and writes it out as XML
 * text. Add walks each XPath step by step, starting from the list of root elements. At each step
 * it finds or creates the matching element, and it pads skipped repeated siblings with empty
 * elements. The value goes into an attribute when the step names one with '@', otherwise into the
 * element text. The insertion point is reset after each XPath, so every Add starts again from the
 * roots, and a row mode changes where steps named "Row" are placed.
 */
using kwo170n;
using System;

namespace mirorel.data
{

	/// <summary>
	/// Builds an XML document from XPaths and values.
	/// </summary>
	class XmlTreeWriter
	{

		#region Class Members

		internal EF output; // This is the XML as a string that is assembled from the tree.

		/**
		 * The root elements of the document.
		 */
		private p nodes;

		/**
		 * Current Insertion point and the document settings.
		 */
		private nng.B insertion;

		#endregion

		#region Constructors

		/**
		* construct an XML writer.
		*/
		public XmlTreeWriter()
		{
			// insertion keeps the element being walked in x, the declaration flag in T and the row
			// mode flag in csq; a new writer starts with the declaration on and row mode off.
			insertion.T = true;
			insertion.csq = false;
			output = new EF();
			nodes = new p();
		} //end constructor

		/**
		 * Construct an XML writer from already defined XPaths and values.
		 * @param the XPaths
		 * @param the values
		 */
		public XmlTreeWriter(p xpaths, p values)
		{
			insertion.T = true;
			insertion.csq = false;
			output = new EF();
			nodes = new p();

			// With mismatched lengths the writer stays empty rather than pairing values with the
			// wrong XPaths.
			if (xpaths.R() != values.R())
				return;

			for (int index = 0; index < xpaths.R(); index++)
			{
				// A pair whose Add throws is skipped, and the remaining pairs are still added.
				try
				{
					Add(StringTools.FI((string)xpaths.c(index), ""), StringTools.FI((string)values.c(index), ""));
				}
				catch (Exception)
				{
				}
			}
		}

		#endregion

		#region Class Methods

		/** 
		 * Add an XPath to the writer.  This method makes no assumptions about your XPath.
		 * It will follow the exact syntax you provide.
		 * @param xpath the path to the resource in XPath language
		 */
		public void Add(string xpath) { Add(xpath, ""); }

		public void Add(string xpath, string value) { Add(xpath, value, true); }

		/// <summary>
		/// escape is stored on the nodes created here and decides whether their text is escaped
		/// when written.
		/// </summary>
		public void Add(string xpath, string value, bool escape)
		{
			string[] parts;
			string part;
			string name;
			int index;
			string attribute;
			XmlWriterNode node, row;
			bool found;
			int matches, matchIndex;

			try
			{
				parts = (string[])StringTools.Kf(xpath, false, '/');

				for (int step = 0; step < parts.Length; step++)
				{
					part = parts[step];

					// Empty steps, such as the one before a leading slash, are skipped.
					if (StringEqualsProxy.Q<string, string>(part, "", 532, 558))
						continue;

					name = GetElementName(part);
					// A step without a bracket predicate means index 0, the first element of that
					// name.
					index = 0;

					if (StringIndexOfProxy.V<string>(part, '[', 'Ì', 129) > -1)
						index = GetIndex(part);

					attribute = GetAttributeName(part);

					// Without an insertion point, this step names a root element.
					if (insertion.x == null)
					{
						//locate the root element
						for (int position = 0; position < nodes.R(); position++)
						{
							node = (XmlWriterNode)nodes.c(position);

							// A root matches when its name equals the step and its position in
							// nodes equals the index; in row mode, any root whose first child is
							// "Row" is taken whatever its name.
							if ((StringEqualsProxy.Q<string, string>(node.GetName(), name, 183, 141) && index == position) || (insertion.csq && node.GetChildren().R() > 0 && StringEqualsProxy.Q<string, string>(node.GetChild(0).GetName(), "Row", 570, 512)))
							{
								insertion.x = node;
								break;
							}
						}

						// Outside row mode, empty roots pad nodes up to the index, so index 2 on
						// an empty list adds two placeholders and the new root lands at position
						// 2.
						while (!insertion.csq && nodes.R() < index)
							ListAddProxy.R<object, System.Collections.ArrayList>(nodes, new XmlWriterNode(name, "", "", null, escape), 161, 194);

						if (insertion.x == null)
						{
							insertion.x = new XmlWriterNode(name, value, attribute, null, escape);
							ListAddProxy.R<object, System.Collections.ArrayList>(nodes, insertion.x, 981, 950);
						}
						else if (!StringTools.jd(attribute))
						{
							// An existing root reached by an attribute step gets the value as an
							// attribute.
							insertion.x.AddAttribute(attribute, value);
						}
						else if (insertion.csq && index > 0 && StringEqualsProxy.Q<string, string>(insertion.x.GetChild(0).GetName(), "Row", 161, 155))
						{
							// In row mode, an indexed root step opens a new Row under that root
							// and continues from it.
							row = new XmlWriterNode("Row", value, attribute, null, escape);
							insertion.x.AddChild(row);
							insertion.x = row;
						}
					}
					else
					{
						// matches counts same-named children from -1 and stops once it reaches
						// index, with matchIndex at the last one seen; children a, b, a with index
						// 1 end at matches 1 and matchIndex 2.
						found = false;
						matches = -1;
						matchIndex = -1;

						for (int position = 0; matches < index && position < insertion.x.GetChildren().R(); position++)
						{
							if (StringEqualsProxy.Q<string, string>(insertion.x.GetChild(position).GetName(), name, 634, 576))
							{
								found = true;
								matches++;
								matchIndex = position;
							}
						}

						if (!found)
						{
							if (insertion.csq && nodes.R() == index && StringEqualsProxy.Q<string, string>(name, "Row", 520, 562))
							{
								for (int position = 0; position < nodes.R(); position++)
								{
									node = (XmlWriterNode)nodes.c(position);

									if (StringEqualsProxy.Q<string, string>(node.GetName(), insertion.x.GetName(), 545, 539))
									{
										((XmlWriterNode)nodes.c(0)).AddChild(new XmlWriterNode("Row", node.GetValue()));
										matches++;
									}
								}

								nodes.A(1);
							}

							// Empty siblings pad the children so that the new element lands at the
							// requested index: index 0 adds none, and index 2 adds two.
							while (matches < index - 1)
							{
								insertion.x.AddChild(new XmlWriterNode(name, "", "", null, escape));
								matches++;
							}

							// The value becomes the element text unless the step names an
							// attribute; in that case it becomes the attribute value and the text
							// stays empty.
							node = new XmlWriterNode(name, StringTools.jd(attribute) ? value : "", null, null, escape);
							node.AddAttribute(attribute, !StringTools.jd(attribute) ? value : "");
							insertion.x.AddChild(node);
							insertion.x = node;
						}
						else if (matches == index)
						{
							// Only the last step writes the value. An existing element's text is
							// replaced, while an attribute step adds another attribute.
							if (step == parts.Length - 1)
							{
								insertion.x = insertion.x.GetChild(matchIndex);

								if (!StringTools.jd(attribute))
									insertion.x.AddAttribute(attribute, value);
								else
									insertion.x.SetValue(value);

								// The escape flag of the latest Add overrides the one the element
								// was created with.
								insertion.x.SetEscape(escape);
							}
							else
							{
								insertion.x = insertion.x.GetChild(matchIndex);
							}
						}
						else if (matches < index)
						{
							// In row mode, a "Row" step with too few matches always appends a new
							// row.
							if (insertion.csq && StringEqualsProxy.Q<string, string>(name, "Row", 511, 453))
							{
								// add row at end
								node = new XmlWriterNode(name, value, attribute, null, escape);
								insertion.x.AddChild(node);

								// if not done set the node to the child
								if (step != parts.Length - 1)
									insertion.x = node;
							}
							else if (insertion.csq && index > 0 && insertion.x.GetChild(0).GetChildren().R() > 0 && StringEqualsProxy.Q<string, string>(insertion.x.GetChild(0).GetChild(0).GetName(), "Row", 170, 144))
							{
								insertion.x = insertion.x.GetChild(matchIndex);

								row = new XmlWriterNode("Row", value, attribute, null, escape);
								insertion.x.AddChild(row);
								insertion.x = row;
							}
							else
							{
								// Missing same-named siblings are padded first; one existing match
								// with index 3 adds two empty elements, and the new one then sits
								// at index 3.
								for (; matches < index - 1; matches++)
									insertion.x.AddChild(new XmlWriterNode(name, "", "", null, escape));

								node = new XmlWriterNode(name, value, attribute, null, escape);
								insertion.x.AddChild(node);
								insertion.x = node;
							}
						}
						else
							throw new ua("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
					}
				}

				// Resetting the insertion point makes the next Add start from the roots.
				insertion.x = null;
			}
			catch (ua ex)
			{
				// The insertion point is also reset before rethrowing, so a failed XPath leaves no
				// half-walked position behind.
				insertion.x = null;
				throw new EHB("Error adding XPath: " + ex.H());
			}
		}

		/// <summary>
		/// The declaration and row mode settings survive Clear; only the elements and the insertion
		/// point are dropped.
		/// </summary>
		public void Clear()
		{
			for (int index = 0; index < nodes.R(); index++)
				((XmlWriterNode)nodes.c(index)).ClearChildren();

			RXH.a<System.Collections.ArrayList>(nodes, 810, 854);

			insertion.x = null;

			output.j(0);
		}

		private string GetAttributeName(string part)
		{
			// Everything after '@' is the attribute name; an empty name means the value is element
			// text.
			int index = StringIndexOfProxy.V<string>(part, '@', '¯', 226);
			string attribute;

			if (index == -1)
				attribute = "";
			else
				attribute = Ek.n(part, index + 1);

			return attribute;
		}

		private int GetIndex(string part)
		{
			// The predicate between '[' and ']' must be a plain number; anything else, such as a
			// condition, throws.
			int start = StringIndexOfProxy.V<string>(part, '[', 'Ȼ', 630);
			int end = StringIndexOfProxy.V<string>(part, ']', 'ͺ', 823);
			string index = "0";

			if (start >= 0 && end >= 0)
				index = Ek.M(part, start + 1, end);

			try
			{
				return StringTools.Kn(index);
			}
			catch (Exception)
			{
				throw new ua("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
			}
		}

		private string GetElementName(string part)
		{
			// The name ends at '[' or else at '@', so "item[2]" and "item@id" both give "item".
			int index = StringIndexOfProxy.V<string>(part, '[', 'λ', 1014);
			string name;

			if (index >= 0)
				name = Ek.M(part, 0, index);
			else if (StringIndexOfProxy.V<string>(part, '@', 'ώ', 899) >= 0)
			{
				index = StringIndexOfProxy.V<string>(part, '@', 'ʽ', 752);
				name = Ek.M(part, 0, index);
			}
			else
				name = part;

			return name;
		}

		/** Set the XML Document flag that indicates whether
		 * this document should have an XML declaration
		 * at the beginning of the XML tree.
		 * @param declaration boolean
		 */
		public void SetDeclaration(bool declaration) { insertion.T = declaration; }

		/// <summary>
		/// Row mode switches Add to the "Row" placement rules.
		/// </summary>
		public void SetRowMode(bool rowMode) { insertion.csq = rowMode; }

		/** This method outputs the assembled XML document as a
		 * string.
		 * @return String object that contains the entire document.
		 */
		public override string ToString()
		{
			// clear any old data out of the string manager.
			output.j(0);

			// The declaration is written only when enabled, and each root element then starts with
			// no indent.
			if (insertion.T)
				output.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

			for (int index = 0; index < nodes.R(); index++)
				((XmlWriterNode)nodes.c(index)).Write("", output);

			return (string)nXk.Y<object>(output, 673, 'ˬ');
		}

		#endregion
	}
}
