/*
 * Inserts a signature element into an XML stream as it is rewritten. AppendSignature loads the
 * target writer, builder, key source and XPath into shared fields, after which DispatchNode sees
 * each node. At the first matching node, ComputeSignature signs the builder's signature XML and
 * has it rebuilt with the value. WriteRawText then sends the result to the target writer beside
 * that node. The fin flag records that a match happened.
 */
namespace Asn1Codec {
	internal sealed class SignatureAppender : NamespaceXmlWriter {
		private ExtensionChecks info = new ExtensionChecks();
		private bool fin = false;
		public void AppendSignature(XmlDocumentWriter writer, string xpath, int position, bool isEmpty, bool isWritten, SignatureBuilder builder, ByteSource source, ExtensionChecks extensions) {
			w.s = writer;
			writerHelper = source;
			schemaInfo = builder;
			// fin is cleared on each call, so a match in an earlier document cannot hide a miss in
			// this one.
			fin = false;
			w.o = position;
			isEmptyElement = isEmpty;
			isWrittenFlag = isWritten;
			info.V(extensions.t(), extensions.P());
			AddNamespaces(xpath);
			SetNamespaceMode(2);
			w.b.i(xpath);
			this.O("Starting to append Signature XML element.");
			r(jH("XPath: {0}", xpath));
			this.jW(0, 0);
			this.O();
			this.jW(100, 0);
			this.O("Append of Signature XML element done.");
			// No node met either match rule, so nothing was appended.
			if (!fin) throw new PgpException(k, "Invalid SignatureXPath value.");
		}

		protected internal override void DispatchNode(int nodeType, string text, string name, string qualifiedName, string originalText) {
			this.jA(TextCodec3.EncodeUtf8Bytes(text).Length, 0);
			if (!fin) {
				// There are two match rules. Under the first test on w.b, which was set from the
				// XPath, the signature goes in at a type-2 node while GetElementCount is 1.
				// Otherwise it goes in at the first type-2 node whose KeyIndex reports active.
				if (w.b.S() == 0 || w.b.jj("/")) {
					if (nodeType == 2 && GetElementCount() == 1) {
						fin = true;
						r("XPath found, appending signature element.");
						ComputeSignature();
						r(jH("Signature element: {0}", schemaInfo.signatureXml.Q()));
						WriteRawText(0, schemaInfo.signatureXml.Q());
					}
				}
				else if (nodeType == 2) {
					var element = PeekElement();
					if ((element as KeyIndex).GetIsActive()) {
						fin = true;
						r("XPath found, appending signature element.");
						ComputeSignature();
						r(jH("Signature element: {0}", schemaInfo.signatureXml.Q()));
						// Position 0 writes the signature before the node's own output, and 1
						// writes it after.
						if (w.o == 0) {
							WriteRawText(0, schemaInfo.signatureXml.Q());
							base.DispatchNode(nodeType, text, name, qualifiedName, originalText);
						}
						else if (w.o == 1) {
							base.DispatchNode(nodeType, text, name, qualifiedName, originalText);
							WriteRawText(0, schemaInfo.signatureXml.Q());
						}
						return;
					}
				}
			}
			base.DispatchNode(nodeType, text, name, qualifiedName, originalText);
		}

		private void ComputeSignature() {
			var namespaces = new FormVariableList();
			var document = new ByteBuffer2();
			var element = PeekElement();
			this.jW(40, 0);
			// The in-scope namespace declarations and those on the element are gathered, so the
			// fragment handed to the calculator is wrapped in a doc element that declares them.
			// When there are none, the bare signature XML is used.
			this.ApplyNamespaces(namespaces);
			(element as KeyIndex).CopyValuesTo(namespaces);
			if (namespaces.r() > 0) {
				document.O("<doc ");
				for (int index = 0; index < namespaces.r(); index++) {
					var attributeName = namespaces.a(index);
					var attributeValue = FindPrefix(attributeName, true);
					document.O(P("{0}=\"{1}\" ", attributeName, attributeValue));
				}
				document.O(">");
				document.O(schemaInfo.signatureXml.Q());
				document.O("</doc>");
			}
			else {
				document.O(schemaInfo.signatureXml.Q());
			}
			var signatureValue = new ByteBuffer2();
			var calculator = new SignatureValueCalculator();
			var progress = ((PipeBase)this).a();
			bool trackProgress = false;
			// The tracking flag is saved, switched off while the value is calculated, then put
			// back.
			if (progress != null) {
				trackProgress = (progress as IScalarStore).GetTrackProgress();
				(progress as IScalarStore).SetTrackProgress(false);
			}
			calculator.X(progress as IScalarStore);
			calculator.CalculateSignatureValue(document.Q(), schemaInfo.canonicalizationMethod.Q(), isEmptyElement, isWrittenFlag, schemaInfo.signatureMethod.Q(), writerHelper, info, signatureValue);
			// The value is stored before BuildSignatureXml, so the rebuilt signatureXml that
			// DispatchNode writes next carries it.
			schemaInfo.signatureValue.i(signatureValue.Q());
			schemaInfo.BuildSignatureXml();
			this.jW(80, 0);
			if (progress != null) (progress as IScalarStore).SetTrackProgress(trackProgress);
		}

		protected internal override void FinishDocument() {
			base.FinishDocument();
			w.s.FinishDocument();
		}

		protected internal override void WriteRawText(int type, string text) {
			w.s.WriteRawText(type, text);
		}
	}
}
