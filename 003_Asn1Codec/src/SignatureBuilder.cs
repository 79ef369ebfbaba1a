/*
 * Holds the parts of an XML signature as text buffers and converts between those parts and
 * signature XML in both directions. ParseSignatureElement reads signatureXml into a DOM and fills
 * the fields and the reference list by path, then hands the same parser to the KeyInfo builder.
 * BuildSignatureXml writes the parts back out into signatureXml as a ds-prefixed Signature
 * element. Prepare resets the fields for reuse, and the two private helpers share tempBuffer as
 * scratch space.
 */
namespace Asn1Codec {
	internal sealed class SignatureBuilder : XmlAlgorithmMapper {
		private ByteBuffer2 tempBuffer = new ByteBuffer2();
		public ByteBuffer2 signatureId = new ByteBuffer2();
		public ByteBuffer2 canonicalizationMethod = new ByteBuffer2();
		public ByteBuffer2 signatureMethod = new ByteBuffer2();
		public ByteBuffer2 signatureValue = new ByteBuffer2();
		public ByteBuffer2 signatureXml = new ByteBuffer2();
		public ByteBuffer2 inclusiveNamespaces = new ByteBuffer2();
		public EntryList references = new EntryList();
		public KeyInfoBuilder signatureWriter = new KeyInfoBuilder();
		#region ctor
		public SignatureBuilder() {
			Initialize();
		}
		public override void Initialize() {
			Prepare(false);
		}
		#endregion
		#region interface
		/// <summary>
		/// With keepKeyInfo true, the KeyInfo state survives the reset. The constructor passes
		/// false through Initialize, so a new builder starts fully cleared.
		/// </summary>
		public void Prepare(bool keepKeyInfo) {
			signatureId.K();
			canonicalizationMethod.i(QX);
			signatureMethod.i(QU);
			signatureValue.K();
			signatureXml.K();
			references.Clear();
			inclusiveNamespaces.K();
			if (!keepKeyInfo) signatureWriter.Reset();
		}

		public void ParseSignatureElement(TransformSettings settings, ByteSource source) {
			var parser = new MarkupParser(null, new object());
			r("Parsing signature element:");
			r(signatureXml.Q());
			parser.SetBuildDom(true);
			parser.WriteName(signatureXml.Q());
			X(parser, "/Signature", "Id", signatureId);
			X(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", canonicalizationMethod);
			X(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", inclusiveNamespaces);
			X(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", signatureMethod);
			t(parser, "/Signature/SignatureValue", signatureValue);
			ParseReferences(parser);
			S(canonicalizationMethod.Q(), canonicalizationMethod);
			V(signatureMethod.Q(), signatureMethod);
			r("Finished parsing signature element:");
			r(jc("SignatureId            =", signatureId.Q()));
			r(jc("CanonicalizationMethod =", canonicalizationMethod.Q()));
			r(jc("SignatureMethod        =", signatureMethod.Q()));
			r(jc("SignatureValue         =", signatureValue.Q()));
			LogReferences();
			// The KeyInfo builder reuses this parser and the signature text; its last argument is
			// false when the signature method matches QY.
			signatureWriter.ParseKeyInfo(settings, parser, signatureXml.Q(), "/Signature", source, !jO(signatureMethod.Q(), QY));
		}

		public void BuildSignatureXml() {
			var xml = new ByteBuffer2();
			var idAttribute = new ByteBuffer2();
			var canonicalization = new ByteBuffer2();
			var method = new ByteBuffer2();
			var keyInfo = new ByteBuffer2();
			if (signatureId.S() > 0) idAttribute.i(jH("Id=\"{0}\"", signatureId.Q()));
			X(canonicalizationMethod.Q(), canonicalization);
			i(signatureMethod.Q(), method);
			signatureWriter.BuildKeyInfo(keyInfo, signatureValue.S() > 0);
			xml.O(P("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.Q(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.O("<ds:SignedInfo>");
			xml.O(jH("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonicalization.Q()));
			xml.O(jH("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", method.Q()));
			// Each reference stores its transforms and prefix lists as comma-joined strings. They
			// are split here and, when the counts agree, matched by position.
			for (int index = 0; index < references.ItemCount(); index++) {
				var reference = references.GetItemAt(index) as SignatureInfoBuilder;
				var transforms = new StringList();
				var prefixLists = new StringList();
				var digestMethod = new ByteBuffer2();
				W(reference.P(), ",", transforms);
				C(reference.l(), ",", prefixLists);
				for (int position = 0; position < transforms.r(); position++) {
					var normalized = new ByteBuffer2();
					W(transforms.a(position), normalized);
					transforms.l(position, normalized.Q());
				}
				N(reference.b(), digestMethod);
				// When SetInputString returns a positive value for the URI, it is written either
				// as is or after '#', as reference.e() chooses; otherwise URI="" is written.
				if (((SessionBase)this).SetInputString(reference.O()) > 0) {
					if (reference.e()) xml.O(jH("<ds:Reference URI=\"{0}\">", reference.O()));
					else xml.O(jH("<ds:Reference URI=\"#{0}\">", reference.O()));
				}
				else xml.O("<ds:Reference URI=\"\">");
				xml.O("<ds:Transforms>");
				// The enveloped-signature transform is written first for every reference and
				// skipped in the list below, so it appears only once. Skipping it does not shift
				// the index shared with prefixLists.
				xml.O(jH("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				for (int position = 0; position < transforms.r(); position++) {
					if (jO(transforms.a(position), "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) continue;
					xml.O(jH("<ds:Transform Algorithm=\"{0}\">", transforms.a(position)));
					// InclusiveNamespaces is written only when both lists split to the same count
					// and the entry at this position survives prefixList.Y() with content. For
					// example, transforms "T1,T2" with prefix lists ",ds" put PrefixList="ds"
					// under T2 only.
					if (transforms.r() == prefixLists.r()) {
						var prefixList = new ByteBuffer2();
						prefixList.i(prefixLists.a(position));
						prefixList.Y();
						if (prefixList.S() > 0) xml.O(jH("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.a(position)));
					}
					xml.O("</ds:Transform>");
				}
				xml.O("</ds:Transforms>");
				xml.O(jH("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethod.Q()));
				xml.O(jH("<ds:DigestValue>{0}</ds:DigestValue>", reference.G()));
				xml.O("</ds:Reference>");
			}
			xml.O("</ds:SignedInfo>");
			xml.O(jH("<ds:SignatureValue>{0}</ds:SignatureValue>", signatureValue.Q()));
			xml.O(keyInfo.Q());
			xml.O("</ds:Signature>");
			// The result replaces signatureXml, the same buffer that ParseSignatureElement reads.
			signatureXml.i(xml.Q());
		}

		public void LogReferences() {
			r(jS("{0} references in the signature:", references.ItemCount()));
			for (int index = 0; index < references.ItemCount(); index++) {
				var reference = references.GetItemAt(index) as SignatureInfoBuilder;
				r(jS("Reference {0}:", index));
				r(jc("XMLElement      =", reference.Y()));
				r(jc("URI             =", reference.O()));
				r(jc("DigestAlgorithm =", reference.b()));
				r(jc("DigestValue     =", reference.G()));
				r(jc("Transforms      =", reference.P()));
			}
		}
		#endregion

		#region impl
		private void ParseReferences(MarkupParser parser) {
			string signedInfoPath = "/Signature/SignedInfo";
			// Without a SignedInfo element, no references are added.
			if (!parser.HasXPathNode(signedInfoPath)) return;
			parser.ValidateXPath(signedInfoPath);
			int childCount = parser.GetNodeIndex();
			for (int index = 0; index < childCount; index++) {
				// SignedInfo is selected again on every pass, because the lookups below select
				// other paths before GetLocalNameAt reads the child list at this index.
				parser.ValidateXPath(signedInfoPath);
				if (!jO(GetLocalNameAt(parser, index), "Reference")) continue;
				var reference = new SignatureInfoBuilder();
				var referencePath = new ByteBuffer2();
				var uri = new ByteBuffer2();
				var digestMethod = new ByteBuffer2();
				var digestValue = new ByteBuffer2();
				var transforms = new ByteBuffer2();
				var prefixLists = new ByteBuffer2();
				var transform = new ByteBuffer2();
				var prefixList = new ByteBuffer2();
				// Children are addressed by position, not by name. For example, index 0 gives the
				// pieces "/Signature/SignedInfo", "/", "[", 1 and "]".
				referencePath.i(BuildIndexedPath(signedInfoPath, "/", index));
				X(parser, referencePath.Q(), "URI", uri);
				X(parser, jc(referencePath.Q(), "/DigestMethod"), "Algorithm", digestMethod);
				t(parser, jc(referencePath.Q(), "/DigestValue"), digestValue);
				j(digestMethod.Q(), digestMethod);
				string transformsPath = jc(referencePath.Q(), "/Transforms");
				if (parser.HasXPathNode(transformsPath)) {
					parser.ValidateXPath(transformsPath);
					int transformCount = parser.GetNodeIndex();
					int transformsAdded = 0;
					for (int position = 0; position < transformCount; position++) {
						// The Transforms path is selected again on each pass, for the same reason
						// as SignedInfo above.
						parser.ValidateXPath(jc(referencePath.Q(), "/Transforms"));
						if (!jO(GetLocalNameAt(parser, position), "Transform")) continue;
						var transformPath = new ByteBuffer2();
						transformPath.i(BuildIndexedPath(referencePath.Q(), "/Transforms/", position));
						parser.ValidateXPath(transformPath.Q());
						X(parser, transformPath.Q(), "Algorithm", transform);
						O(transform.Q(), transform);
						// The commas go after the first transform kept, in both lists together,
						// so their positions match in BuildSignatureXml.
						if (transformsAdded++ > 0) {
							transforms.O(",");
							prefixLists.O(",");
						}
						transforms.O(transform.Q());
						// The InclusiveNamespaces path hangs off this Transform's own path, and
						// prefixList is reset first. A Transform without a PrefixList therefore
						// leaves an empty entry rather than repeating an earlier one.
						transformPath.O("/InclusiveNamespaces");
						prefixList.K();
						X(parser, transformPath.Q(), "PrefixList", prefixList);
						prefixLists.O(prefixList.Q());
					}
				}
				reference.G(uri.Q());
				reference.i(digestMethod.Q());
				reference.W(digestValue.Q());
				reference.m(transforms.Q());
				reference.e(prefixLists.Q());
				references.Add(reference);
			}
		}

		/// <summary>
		/// Returns the child's GetLocation text with any prefix up to a colon dropped, so
		/// "ds:Reference" and "Reference" compare alike. The text sits in tempBuffer until the next
		/// helper call.
		/// </summary>
		private string GetLocalNameAt(MarkupParser parser, int index) {
			var node = (XmlElement)parser.GetChildNodes().GetItemAt(index);
			tempBuffer.i(node.GetLocation());
			var colonIndex = tempBuffer.jS(":");
			if (colonIndex >= 0) tempBuffer.jO(colonIndex + 1);
			return tempBuffer.Q();
		}

		/// <summary>
		/// Joins basePath, separator and the one-based position in brackets. Callers take the
		/// returned string before tempBuffer is overwritten.
		/// </summary>
		private string BuildIndexedPath(string basePath, string separator, int index) {
			tempBuffer.i(basePath);
			tempBuffer.O(separator);
			tempBuffer.O("[");
			tempBuffer.S(index + 1);
			tempBuffer.O("]");
			return tempBuffer.Q();
		}
		#endregion
	}
}
