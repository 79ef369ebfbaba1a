using System;



namespace SqlFunctions
{
	/// <summary> This class allows the user to create and format XML document text. This class is not
	/// meant to be used to parse XML. The basic Xpath concept is used to create the XML document.
	/// </summary>
	internal class XPathXmlWriter
	{
		/// <summary>
		/// Top-level elements; more than one can be written, so the output may have several roots.
		/// </summary>
		private ObjectList mElements;
		/// <summary>
		/// The current node while walking one path; it is cleared after every path so paths never
		/// share position.
		/// </summary>
		private XmlElementNode2 mLastElement;
		private bool mIncludeXMLDeclaration = true;
		private bool mRepeated = false;
		internal TextBuilder Output = new TextBuilder();

		/// <summary> Builds an XML document with a root element.</summary>
		public XPathXmlWriter()
		{
			mElements = new ObjectList();
		}


		/// <summary> Adds an element and sets a value for the element. The element will
		/// be a child element of root.
		/// </summary>
		public void SetValueAtPath(string pXpath, string pValue)
		{
			SetValueAtPathWithFlag(pXpath, pValue, true);
		} // SetValueAtPath

		/// <summary> Adds an element and sets a value for the element. The third parameter
		/// sets whether the value is written encoded.
		/// </summary>
		public void SetValueAtPathWithFlag(string pXpath, string pValue, bool pCDATA)
		{
			try
			{
				// Empty segments, such as the one before a leading slash, are skipped below.
				string[] tNodes = Utilities.SplitChar(pXpath, false, '/');
				for (int tSub = 0; tSub < tNodes.Length; tSub++)
				{
					string tNode = tNodes[tSub];

					if (tNode.Equals(""))
						continue;

					string tNodeName = ParseNodeName(tNode);

					int tPredicate = 0;
					// Without a bracket the index is 0, so "a" and "a[0]" name the same element.
					if (tNode.IndexOf('[') > -1)
					{
						tPredicate = ParsePredicateIndex(tNode);
					}

					// A segment like "name@attr" sets the attribute "attr" on "name" instead of
					// its text.
					string tAttributeName = ParseAttributeName(tNode);

					// If we are doing a fresh add of an element
					if (null == mLastElement)
					{
						// If it is repeated search for the element in the list of repeated elements.
						int tRep = 0;
						for (; tRep < mElements.GetCount(); tRep++)
						{
							XmlElementNode2 tTempEle = (XmlElementNode2) mElements.PeekAt(tRep);
							// && binds tighter than ||, so in row mode any top-level element whose
							// first child is Row matches whatever its name.
							if (tTempEle.GetElementName().Equals(tNodeName) &&
								tPredicate == tRep || (mRepeated && tTempEle.GetChildNodes().GetCount() > 0
								&& tTempEle.GetChildNode(0).GetElementName().Equals("Row")))
							{
								mLastElement = tTempEle;
								break;
							}
						}

						// When not repeating, create blank empty tags up to the requested index.
						for (; !mRepeated && mElements.GetCount() < tPredicate;)
						{
							mElements.Add(new XmlElementNode2(tNodeName, "", "", null, pCDATA));
						}

						// If we did not find the element, create it.
						if (null == mLastElement)
						{
							mLastElement = new XmlElementNode2(tNodeName, pValue, tAttributeName, null, pCDATA);
							mElements.Add(mLastElement);
						}
						else
						{
							// This is an attribute case; add it and keep mLast the desired element.
							if (!Utilities.IsNullOrEmpty(tAttributeName))
							{
								mLastElement.AddAttribute(tAttributeName, pValue);
							}
							// The element already holds Row children: add another Row.
							else if (mRepeated && tPredicate > 0 && mLastElement.GetChildNode(0).GetElementName().Equals("Row"))
							{
								XmlElementNode2 row = new XmlElementNode2("Row", pValue, tAttributeName, null, pCDATA);
								mLastElement.AddChildNode(row);
								mLastElement = row;
							}
						}
					}
					else
					{
						// adding a node that's existing
						bool tFound = false;
						int tNodeCount = - 1;
						int tFoundIndex = -1;
						// Counts matching children until the requested index is reached;
						// tNodeCount is zero-based, so index 1 stops at the second match.
						for (int tChild = 0; tNodeCount < tPredicate && tChild < mLastElement.GetChildNodes().GetCount(); tChild++)
						{
							if (mLastElement.GetChildNode(tChild).GetElementName().Equals(tNodeName))
							{
								tFound = true;
								tNodeCount++;
								tFoundIndex = tChild;
							}
						}

						if (!tFound)// 'no repeated element yet
						{
							if (mRepeated)
							{
								// In row mode, reaching a Row at the top-level count folds every
								// top-level element with the current name into Row children of the
								// first one, then keeps only that first element.
								if (mElements.GetCount() == tPredicate && tNodeName.Equals("Row"))
								{
									for (int tTemp = 0; tTemp < mElements.GetCount(); tTemp++)
									{
										XmlElementNode2 tool = (XmlElementNode2) mElements.PeekAt(tTemp);
										if (tool.GetElementName().Equals(mLastElement.GetElementName()))
										{
											XmlElementNode2 row = new XmlElementNode2("Row", tool.GetRawText());
											((XmlElementNode2) mElements.PeekAt(0)).AddChildNode(row);
											tNodeCount++;
										}
									}
									mElements.SetSize(1);
								}
							}
							// Pads with empty siblings so the new child lands at the requested
							// index.
							while (tNodeCount < tPredicate - 1)
							{
								XmlElementNode2 row = new XmlElementNode2(tNodeName, "", "", null, pCDATA);
								mLastElement.AddChildNode(row);
								tNodeCount++;
							}
							// With an attribute the element text is empty and the value goes into
							// the attribute; AddAttribute skips an empty name.
							XmlElementNode2 e1 = new XmlElementNode2(tNodeName, Utilities.IsNullOrEmpty(tAttributeName)?pValue:"", null, null, pCDATA);
							e1.AddAttribute(tAttributeName, !Utilities.IsNullOrEmpty(tAttributeName) ? pValue : "");
							mLastElement.AddChildNode(e1);
							mLastElement = e1;
						}
						else if (tNodeCount == tPredicate)
						{
							// need to set
							if (tSub == tNodes.Length - 1)
							{
								mLastElement = mLastElement.GetChildNode(tFoundIndex);
								// Adding an attribute for the element
								if (!Utilities.IsNullOrEmpty(tAttributeName))
									mLastElement.AddAttribute(tAttributeName, pValue);
								// Adding the value for the element.
								else
									mLastElement.SetText(pValue);

								mLastElement.SetRawContent(pCDATA);
							}
							else
							{
								mLastElement = mLastElement.GetChildNode(tFoundIndex);
							}
						}
						else if (tNodeCount < tPredicate)
						{
							// A column name of Row behaves like a repeated element.
							if (mRepeated && tNodeName.Equals("Row"))
							{
								XmlElementNode2 row = new XmlElementNode2(tNodeName, pValue, tAttributeName, null, pCDATA);
								mLastElement.AddChildNode(row);
								// Accounting for pattern of:  <Col><Row></Row></Row>
								if (tSub != tNodes.Length - 1)
									mLastElement = row;
							}

							else if (mRepeated && tPredicate > 0 && mLastElement.GetChildNode(0).GetChildNodes().GetCount() > 0
								&& mLastElement.GetChildNode(0).GetChildNode(0).GetElementName().Equals("Row"))
							{
								mLastElement = mLastElement.GetChildNode(tFoundIndex);

								XmlElementNode2 row = new XmlElementNode2("Row", pValue, tAttributeName, null, pCDATA);
								mLastElement.AddChildNode(row);
								mLastElement = row;
							}
							else
							{
								while (tNodeCount < tPredicate - 1)
								{
									XmlElementNode2 row = new XmlElementNode2(tNodeName, "", "", null, pCDATA);
									mLastElement.AddChildNode(row);
									tNodeCount++;
								}
								XmlElementNode2 e2 = new XmlElementNode2(tNodeName, pValue, tAttributeName, null, pCDATA);
								mLastElement.AddChildNode(e2);
								mLastElement = e2;
							}
						}
						else // tNodeCount > tPredicate
						{
							// Counting past the index without reaching it means a repeated element
							// was skipped.
							throw new NamedException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
						}// if(tNode == tPredicate)
					}// if(mLastElement==null)
				} // End For Loop
				// Also reached after a full walk, so the next path starts again from the top
				// level.
				mLastElement = null; // don't cross boundaries
			}
			catch (NamedException tIAE)
			{
				// rethrow
				throw new LocalizedFailure("Error adding XPath: " + tIAE.GetFullMessage());
			}
			finally
			{
				mLastElement = null;
			}
		} // SetValueAtPathWithFlag


		/// <summary> Clears the internal XML document strings and allows for
		/// new SetValueAtPath() calls without affecting the internal configuration
		/// </summary>
		public void Reset()
		{
			// Children are cleared before the list, so nodes still held elsewhere lose their
			// children too.
			for (int tSub = 0; tSub < mElements.GetCount(); tSub++)
			{
				XmlElementNode2 tEle = (XmlElementNode2) mElements.PeekAt(tSub);
				tEle.ClearChildNodes();
			}
			mElements.Clear();
			mLastElement = null;

			Output.SetLength(0);
		} // Reset


		/// <summary> Returns the attribute name in string pEntry.
		/// The attribute designator is "@".
		/// </summary>
		private string ParseAttributeName(string pEntry)
		{
			int tIndex = pEntry.IndexOf('@');
			if (tIndex == - 1)
			{
				return "";
			}
			else
			{
				// Everything after the first '@' is the attribute name, including any further '@'
				// or ']'.
				return pEntry.Substring(tIndex + 1);
			}
		} // ParseAttributeName


		/// <summary> Returns an integer m from a pEntry like "foo[m]".
		/// Returns 0 if m does not exist.
		/// </summary>
		private int ParsePredicateIndex(string pEntry)
		{
			int tLeftOb = pEntry.IndexOf('[');
			int tRightOb = pEntry.IndexOf(']');

			string tPredStr = "0"; // assume it doesn't exist
			// An unclosed or missing bracket falls back to index 0.
			if (tLeftOb >= 0 && tRightOb >= 0)
				tPredStr = pEntry.Substring(tLeftOb + 1, (tRightOb) - (tLeftOb + 1));

			int tInt;
			try
			{
				// A non-numeric index such as "last()" is turned into a NamedException here.
				tInt = Utilities.ParseIntStrict(tPredStr);
			}
			catch (System.Exception)
			{
				throw new NamedException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + pEntry);
			}
			return tInt;
		} // ParsePredicateIndex

		/// <summary> Returns the node name in the string pEntry. The node name
		/// is the text up to the first '[', or else up to the first '@'.
		/// </summary>
		private string ParseNodeName(string pEntry)
		{
			int tIndex = pEntry.IndexOf('[');

			string tName;
			if (tIndex >= 0)
			{
				tName = pEntry.Substring(0, (tIndex) - (0));
			}
			else if (pEntry.IndexOf('@') >= 0)
			{
				// eliminates attribute name
				int pos = pEntry.IndexOf('@');
				tName = pEntry.Substring(0, (pos) - (0));
			}
			else
			{
				tName = pEntry;
			}
			return tName;
		} // ParseNodeName


		/// <summary> Sets whether the XML declaration element is included in the generated
		/// XML String.
		/// </summary>
		public void SetIncludeDeclaration(bool pInclude)
		{
			mIncludeXMLDeclaration = pInclude;
		}


		/// <summary> Defines the behavior of this class for similar element names when included in the 
		/// XPath used for add. By default false: if 2 elements in the XPath match, 
		/// the subsequent element is parsed and set as a child element 
		/// in the XML breaking out of the Row element tags:
		/// Example XPath: /melmetro/row[1]/a[1] /melmetro/row[1]/b[1]
		///    Setting as True:  
		///            <melmetro>
		///                <row>
		///                    <a>foo</a>
		///                    <b>bar</b>
		///                </row>
		///            </melmetro>
		///    Setting as False:  
		///            <melmetro>
		///                <row>
		///                    <a>foo</a>
		///                </row>
		///                <row>
		///                    <b>bar</b>
		///                </row>
		///            </melmetro>
		/// </summary>
		public void SetRowElementMode(bool pRepeated)
		{
			mRepeated = pRepeated;
		}

		/// <summary> Formats and returns the XML document as a string.</summary>
		public override string ToString()
		{
			// The builder is cleared first, so each call rebuilds the whole text and repeated
			// calls give the same result.
			Output.SetLength(0);

			if (mIncludeXMLDeclaration)
				Output.TO("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

			for (int tSub = 0; tSub < this.mElements.GetCount(); tSub++)
			{
				XmlElementNode2 ele = (XmlElementNode2)this.mElements.PeekAt(tSub);
				ele.WriteTo("", Output);
			}

			string ret = Output.ToString();

			return ret;
		} // ToString
	}
}
