using System;



namespace SqlFunctions
{
	/// <summary> This class encapsulates all information about an XML element, including
	/// name, value, and attributes of the XML element.
	/// </summary>
	internal class XmlElementNode2
	{
		/// <summary>
		/// The one-value form makes no attribute and no children, and turns on encoded output for
		/// the value.
		/// </summary>
		public XmlElementNode2(string pName, string pValue) : this(pName, pValue, null, null, true)
		{
		}


		public XmlElementNode2(string pName, string pValue, string pAttName, ObjectList pElements, bool boolValueAsCDATA)
		{
			// A null or empty name throws here, before any list exists, so no partial node is
			// made.
			SetElementName(pName);
			if (null == mAttributeNames)
			{
				mAttributeNames = new ObjectList();
				mAttributeValues = new ObjectList();
			}
			// With an attribute name the value goes into the attribute and the element text stays
			// empty.
			if (!Utilities.IsNullOrEmpty(pAttName))
			{
				mAttributeNames.Add(pAttName);
				mAttributeValues.Add(pValue);
				SetText("");
			}
			else
			{
				SetText(pValue);
			}
			mValueAsCDATA = boolValueAsCDATA;
			// A given child list is kept as is, not copied, so later changes to it show in this
			// node.
			if (null == pElements)
			{
				mElements = new ObjectList();
			}
			else
			{
				mElements = pElements;
			}
		}


		/// <summary> Returns the name of the element.</summary>
		public string GetElementName()
		{
			return mName;
		}


		/// <summary> Sets the name of the element.</summary>
		public void SetElementName(string value)
		{
			if (Utilities.IsNullOrEmpty(value))
			{
				throw new NamedException("XmlNode Error", "You must specify an element name.");
			}
			mName = value;
		}


		/// <summary> Returns the value of the element</summary>
		public string GetRawText()
		{
			return mValue;
		}


		/// <summary> Returns the value of the element as written when values are encoded.</summary>
		public string GetEncodedText()
		{
			// A non-empty value is returned unchanged; only a null or empty value reaches the
			// escape call.
			if (!Utilities.IsNullOrEmpty(mValue))
			{
				return mValue;
			}
			else
			{
				return Utilities.EscapeXml(mValue);
			}
		}


		/// <summary> Sets the value of the element</summary>
		public void SetText(string value)
		{
			// Null is stored as an empty string, so the text getter never returns null.
			if (Utilities.IsNullOrEmpty(value))
			{
				mValue = "";
			}
			else
			{
				mValue = value;
			}
		} // SetText


		/// <summary> Set to true if the value is to be written through GetEncodedText.</summary>
		public void SetRawContent(bool value)
		{
			mValueAsCDATA = value;
		}


		/// <summary> Returns a list containing the attribute names of the element.</summary>
		public ObjectList GetAttributeNames()
		{
			return mAttributeNames;
		}


		/// <summary> Returns a list containing the element's child elements.</summary>
		public ObjectList GetChildNodes()
		{
			return mElements;
		}


		/// <summary> Returns the child element at the desired index.</summary>
		public XmlElementNode2 GetChildNode(int pIndex)
		{
			// The index is not checked here; an out-of-range index depends on how the list handles
			// it.
			XmlElementNode2 tEle = (XmlElementNode2) mElements.PeekAt(pIndex);
			return tEle;
		}


		/// <summary> Adds a child element to the end of the list of child elements.</summary>
		public void AddChildNode(XmlElementNode2 pEl)
		{
			GetChildNodes().Add(pEl);
		}

		/// <summary> Removes all the child elements to the element.</summary>
		public void ClearChildNodes()
		{
			GetChildNodes().Clear();
		} // ClearChildNodes


		/// <summary> Adds an attribute to the end of the list of attributes.</summary>
		public void AddAttribute(string pName, string pValue)
		{
			// A null or empty name is ignored, so the name and value lists always stay the same
			// length.
			if (!Utilities.IsNullOrEmpty(pName))
			{
				mAttributeNames.Add(pName);
				mAttributeValues.Add(pValue);
			}
		}


		/// <summary> Formats the element and all sub elements by adding correct
		/// tags, attributes, and values in proper format.
		/// </summary>
		/// <param name="pPadding">A string to indent, or tab this element for pretty print formatting
		/// </param>
		/// <param name="pBuilder">a TextBuilder object holding all the XML text
		/// </param>
		public void WriteTo(string pPadding, TextBuilder pBuilder)
		{
			int tSub;
			string tName;
			string tValue;

			// Each element starts on a new line unless it is the first thing in the builder.
			if (pBuilder.GetLength() > 0)
				pBuilder.TO("\r\n");

			pBuilder.TO(pPadding).TO("<");
			// The name "~empty~" writes tags with no name, such as "<>" and "</>".
			if (!GetElementName().Equals("~empty~"))
				pBuilder.TO(GetElementName());

			// Attributes
			for (tSub = 0; tSub < GetAttributeNames().GetCount(); tSub++)
			{
				// get key val pair
				tName = (string) mAttributeNames.PeekAt(tSub);
				tValue = (string) mAttributeValues.PeekAt(tSub);

				// Only non-empty attribute values are escaped; a null value is written as empty
				// quotes.
				if (!Utilities.IsNullOrEmpty(tValue))
					tValue = Utilities.EscapeXml(tValue);

				pBuilder.TO(" ").TO(tName).TO("=");
				pBuilder.TO("\"").TO(tValue).TO("\"");
			} // for AttributeNames
			pBuilder.TO(">");


			// Elements
			if (GetChildNodes().GetCount() > 0)
			{
				for (tSub = 0; tSub < GetChildNodes().GetCount(); tSub++)
					GetChildNode(tSub).WriteTo(pPadding + "  ", pBuilder);

				pBuilder.TO("\r\n").TO(pPadding).TO("</");

				if (!GetElementName().Equals("~empty~"))
					pBuilder.TO(GetElementName());

				pBuilder.TO(">");
			}
			else
			{
				// The encoded flag is set through SetRawContent.
				if (mValueAsCDATA)
					pBuilder.TO(this.GetEncodedText());
				else
					pBuilder.TO(this.GetRawText());

				pBuilder.TO("</");

				if (!GetElementName().Equals("~empty~"))
					pBuilder.TO(GetElementName());

				pBuilder.TO(">");
			} // if values
		} // WriteTo

		private string mName;
		private string mValue;
		private ObjectList mAttributeNames;
		private ObjectList mAttributeValues;
		private ObjectList mElements;
		private bool mValueAsCDATA;
	}
}
