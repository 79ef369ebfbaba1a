using System;

namespace Asn1Codec
{
	/// <summary>
	/// Property read from Office XML; custom-properties entries take fmtid, pid and name from
	/// attributes, and other elements take only a type attribute.
	/// </summary>
	internal sealed class DocumentProperties
	{
		private string name;

		private string value;

		private string typeName;

		private string key;

		private string pid;

		private AdapterConfig.RequestKey storedEntry;

		public DocumentProperties()
		{
		}

		internal DocumentProperties(XmlElement fq)
		{
			name = fq.GetLocalName();
			value = fq.GetRawName();
			object obj = fq.GetOsMajor();
			storedEntry.Name = obj as string;
			typeName = "";
			pid = "";
			storedEntry.Value = "";
			// Only a "property" element in the custom-properties namespace takes this branch; any
			// other element keeps its namespace in the stored text.
			if (XmlName.AreEqual<string, string>(name, "property", 298, 349) && XmlName.AreEqual<string, string>("http://schemas.openxmlformats.org/officeDocument/2006/custom-properties", storedEntry.Name, 331, 316))
			{
				// The namespace was only needed for the check above, so it is cleared before the
				// attributes are read.
				storedEntry.Name = "";
				for (int i = 0; i < fq.NamespaceDeclarations.ItemCount(); i++)
				{
					QualifiedName attribute = (QualifiedName)fq.NamespaceDeclarations.GetItemAt(i);
					if (XmlName.AreEqual<string, string>(attribute.GetLocalName(), "fmtid", 659, 740))
					{
						storedEntry.Value = attribute.GetValue();
					}
					else if (XmlName.AreEqual<string, string>(attribute.GetLocalName(), "pid", 378, 269))
					{
						pid = attribute.GetValue();
					}
					else if (XmlName.AreEqual<string, string>(attribute.GetLocalName(), "name", 685, 730))
					{
						// A name attribute replaces the local name read first, so the stored name
						// is the attribute value when one is present.
						name = attribute.GetValue();
					}
				}
				ConnectionBase val = fq.GetFirstChild();
				// The first child element's local name is used as the value type, and its text as
				// the value.
				typeName = ((XmlElement)(object)val).GetLocalName();
				key = GetContent((object)val as XmlElement);
			}
			else
			{
				for (int i = 0; i < fq.NamespaceDeclarations.ItemCount(); i++)
				{
					QualifiedName attribute = (QualifiedName)fq.NamespaceDeclarations.GetItemAt(i);
					if (XmlName.AreEqual<string, string>(attribute.GetLocalName(), "type", 119, 0))
					{
						typeName = attribute.GetValue();
					}
				}
				key = GetContent(fq);
			}
		}

		public string GetTypeName()
		{
			return typeName;
		}

		public void SetTypeName(string aub)
		{
			typeName = aub;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string aub)
		{
			name = aub;
		}

		public string GetValue()
		{
			return value;
		}

		public void SetValue(string aub)
		{
			value = aub;
		}

		public string GetStoredText()
		{
			return storedEntry.Name;
		}

		public void SetStoredText(string aub)
		{
			storedEntry.Name = aub;
		}

		public string GetKey()
		{
			return key;
		}

		public void SetKey(string aub)
		{
			key = aub;
		}

		public string GetStoredTag()
		{
			return storedEntry.Value;
		}

		public void SetStoredTag(string aub)
		{
			storedEntry.Value = aub;
		}

		public string GetPid()
		{
			return pid;
		}

		public void SetPid(string aub)
		{
			pid = aub;
		}

		/// <summary>
		/// Creates a copy of this property.
		/// </summary>
		public object Clone()
		{
			DocumentProperties copy = new DocumentProperties();
			copy.SetTypeName(typeName);
			copy.SetName(name);
			copy.SetValue(value);
			copy.SetStoredText(storedEntry.Name);
			copy.SetKey(key);
			copy.SetPid(pid);
			copy.SetStoredTag(storedEntry.Value);
			return copy;
		}

		/// <summary>
		/// Returns the element's text, or its first child serialized as XML when the text is empty
		/// or not a string.
		/// </summary>
		private static string GetContent(XmlElement fq)
		{
			object text = fq.GetText();
			if (!(text is string && StringLengthHelper.LengthOf<string>((string)text, 229, 198) != 0))
			{
				try
				{
					// A serialization failure is ignored, so the result is null when there is
					// neither text nor serializable child content.
					text = XmlExporter.SerializeToString(fq.GetFirstChild());
				}
				catch (Exception)
				{
				}
			}
			return text as string;
		}

		internal sealed class ExtraState
		{
			internal EntryList Extras;

			internal ExtraState()
			{
			}
		}

		internal sealed class AsyncState
		{
			internal int Position;

			internal int Length;

			internal int Step;

			internal bool IsCompleted;

			internal AsyncCallback Callback;

			internal int Retries;

			internal bool IsFaulted;

			internal AsyncState()
			{
			}
		}
	}
}
