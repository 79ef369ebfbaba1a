/*
 * Collects the full text of every element named Signature in the XML-DSig namespace, without
 * passing nodes on to the base writer. DispatchNode starts a capture at such an element's opening
 * node, replacing the raw start tag with one rebuilt from the element's attributes and the
 * namespaces in scope. While isAttributeOpen is set, it appends each following node's text, and it
 * closes the capture at the type-2 node of the same name. FindSignatureElements clears the state
 * beforehand and afterwards copies the captured texts into the caller's list.
 */
namespace Asn1Codec {
	internal sealed class SignatureFinder : NamespaceXmlWriter {
		private ByteBuffer2 signatureText = new ByteBuffer2();
		private Packet.PacketState signatureState = new Packet.PacketState();
		public void FindSignatureElements(FormVariableList signatures) {
			this.O("Finding all signature elements.");
			// Both capture buffers and isAttributeOpen are reset, so a capture cut short in an
			// earlier call cannot leak into this one.
			signatureText.K();
			signatureState.Source.K();
			isAttributeOpen = false;
			signatures.K();
			this.jW(0, 0);
			this.O();
			this.jW(100, 0);
			this.O(this.jS("{0} signature elements found.", signatureState.Source.r()));
			for (int index = 0; index < signatureState.Source.r(); index++) {
				signatures.j(signatureState.Source.a(index));
				r(this.jS("Signarue {0}:", index));
				r(signatureState.Source.a(index));
			}
			this.O("Finished finding signature elements.");
		}

		protected internal override void DispatchNode(int nodeType, string text, string name, string qualifiedName, string originalText) {
			this.jA(TextCodec3.EncodeUtf8Bytes(text).Length, 0);
			if (nodeType == 2 && CheckNamespace(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				// The end check comes before the isAttributeOpen branch, so the closing node both
				// ends the capture and adds its own text.
				isAttributeOpen = false;
				signatureText.O(text);
				signatureState.Source.j(signatureText.Q());
				signatureText.K();
			}
			else if (isAttributeOpen) {
				signatureText.O(text);
			}
			else if (nodeType == 1 && CheckNamespace(qualifiedName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				isAttributeOpen = true;
				var startTag = new ByteBuffer2();
				r("Found Signature element, starting to normalize");
				// The rebuilt tag carries namespaces declared on ancestors, so each captured
				// Signature can be parsed on its own.
				WriteNormalizedStartTag(qualifiedName, startTag);
				signatureText.O(startTag.Q());
				r("Normalize succeeded.");
				((PipeBase)this).W(jH("Signature value with ancestor namespace: {0}", startTag.Q()));
			}
		}

		private void WriteNormalizedStartTag(string elementName, ByteBuffer2 output) {
			var alternateNames = new FormVariableList();
			var alternateValues = new FormVariableList();
			var valueNames = new FormVariableList();
			var valueValues = new FormVariableList();
			var namespaceNames = new FormVariableList();
			var namespacePrefixes = new FormVariableList();
			var element = PeekElement();
			(element as KeyIndex).CopyAlternates(alternateNames);
			(element as KeyIndex).CopyValuesTo(valueNames);
			this.ApplyNamespaces(namespaceNames);
			for (int index = 0; index < namespaceNames.r(); index++) {
				namespacePrefixes.j(FindPrefix(namespaceNames.a(index), false));
			}
			var lookup = new ByteBuffer2();
			for (int index = 0; index < alternateNames.r(); index++) {
				lookup.K();
				if ((element as KeyIndex).TryLookupAlt(alternateNames.a(index), lookup)) {
					alternateValues.j(lookup.Q());
				}
				else alternateValues.j("");
			}
			for (int index = 0; index < valueNames.r(); index++) {
				lookup.K();
				if ((element as KeyIndex).TryFindValue(valueNames.a(index), lookup)) {
					valueValues.j(lookup.Q());
				}
				else valueValues.j("");
			}
			// Attributes are written in a fixed order: values, then namespace declarations, then
			// alternates. A failed lookup gives an empty value rather than a dropped attribute.
			output.O("<");
			output.O(elementName);
			AppendAttributes(valueNames, valueValues, output);
			AppendAttributes(namespaceNames, namespacePrefixes, output);
			AppendAttributes(alternateNames, alternateValues, output);
			output.O(">");
		}

		private void AppendAttributes(FormVariableList names, FormVariableList values, ByteBuffer2 output) {
			for (int index = 0; index < names.r(); index++) {
				// Entries with an empty name are left out together with their value.
				if (jO(names.a(index), "")) continue;
				output.O(" ");
				output.O(names.a(index));
				output.O("=\"");
				output.O(values.a(index));
				output.O("\"");
			}
		}
	}
}
