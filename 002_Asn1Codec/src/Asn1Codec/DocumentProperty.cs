/*
 * Builds one document-property record from a parsed child element of a property part, and lets
 * callers read, change and copy its fields. The constructor picks one of two layouts. For a
 * custom-property element, the fmtid, pid and name attributes fill the identifiers, and the first
 * child gives the type and value. For any other element, the "type" attribute and the element's
 * own content are used. ReadNodeValue supplies the value in both cases.
 */
namespace Asn1Codec {
	using System;
	using MelmeTro;
	internal sealed class DocumentProperty {
		private string name;
		private string valueText;
		private string typeName;
		private string formatId;
		/// <summary>
		/// First holds the stored value, Second the serialized value and Label the pid. Each
		/// instance gets its own TextParts from this initializer, so Clone does not share it.
		/// </summary>
		private EvdeFen.Functions.ASIN.TextParts parts = new EvdeFen.Functions.ASIN.TextParts();
		public DocumentProperty() { }

		internal DocumentProperty(XPathNode node) {
			name = node.GetNamespace();
			valueText = node.GetPrefix();
			parts.First = node.GetLocalName();
			typeName = "";
			parts.Label = "";
			formatId = "";
			// The custom layout applies only when the name field reads "property" and the stored
			// value equals the custom-properties namespace. Both values were just taken from node
			// getters.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "property", 334, 307) && MelmeTro.unauth_rst.StringsEqual<string, string>("http://schemas.openxmlformats.org/officeDocument/2006/custom-properties", parts.First, 438, 459)) {
				// Custom properties keep an empty stored value, and FindProperty in OpcPackage
				// compares that value with its namespace argument.
				parts.First = "";
				for (int i = 0; i < node.attributes.GetCount(); i++) {
					NamedValue attribute = (NamedValue) node.attributes.PeekItem(i);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.GetName(), "fmtid", 436, 457)) {
						formatId = attribute.GetValue();
					} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.GetName(), "pid", 372, 265)) {
						parts.Label = attribute.GetValue();
					} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.GetName(), "name", 805, 856)) {
						name = attribute.GetValue();
					}
				}

				XPathNode valueNode = node.GetFirstChild();
				typeName = valueNode.GetNamespace();
				parts.Second = ReadNodeValue(valueNode);
			} else {
				for (int i = 0; i < node.attributes.GetCount(); i++) {
					NamedValue attribute = (NamedValue) node.attributes.PeekItem(i);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.GetName(), "type", 487, 410)) {
						typeName = attribute.GetValue();
					}
				}

				parts.Second = ReadNodeValue(node);
			}
		}

		public string GetTypeName() {
			return typeName;
		}

		public void SetTypeName(string value) {
			typeName = value;
		}

		public string GetName() {
			return name;
		}

		public void SetName(string value) {
			name = value;
		}

		public string GetValueText() {
			return valueText;
		}

		public void SetValueText(string value) {
			valueText = value;
		}

		public string GetStoredValue() {
			return parts.First;
		}

		public void SetStoredValue(string value) {
			parts.First = value;
		}

		public string GetSerializedValue() {
			return parts.Second;
		}

		public void SetSerializedValue(string value) {
			parts.Second = value;
		}

		public string GetFormatId() {
			return formatId;
		}

		public void SetFormatId(string value) {
			formatId = value;
		}

		public string GetPid() {
			return parts.Label;
		}

		public void SetPid(string value) {
			parts.Label = value;
		}

		public object Clone() {
			DocumentProperty copy = new DocumentProperty();
			copy.SetTypeName(typeName);
			copy.SetName(name);
			copy.SetValueText(valueText);
			copy.SetStoredValue(parts.First);
			copy.SetSerializedValue(parts.Second);
			copy.SetPid(parts.Label);
			copy.SetFormatId(formatId);
			return copy;
		}

		private static string ReadNodeValue(XPathNode node) {
			string value = node.GetText6();
			// When the node has no text, the first child written out as XML becomes the value. If
			// that fails, the null or empty text is returned.
			if (value == null || ValueHelper.MeasureStringLength<string>(value, 479, 458) == 0) {
				try {
					value = XmlTreeWriter.ToXmlString(node.GetFirstChild());
				} catch (Exception) {
				}
			}

			return value;
		}

	}
}
