/*
 * Collects each ds:Signature element of an XML stream as text, with its start tag rebuilt.
 * FindSignatureElements resets the capture state, runs WriteSpan, Flush2 and WriteSpan, and copies
 * what was collected into the caller's list. DispatchEvent starts a capture on a type 1 event for
 * a Signature element in the XML-DSig namespace and appends raw text while inside. It stores the
 * capture on the type 2 event. BuildStartTag writes the primary names, then the namespace names
 * with prefixes, then the secondary names.
 */
namespace Asn1Codec
{
    internal sealed partial class SignatureNormalizer : NamespaceXmlWriter
    {
        public SignatureNormalizer() : base(null, new object())
        {
        }

        /// <summary>
        /// Completed signature strings, in the order their end events arrive.
        /// </summary>
        StringList signatures = new StringList();
        ByteBuffer3 currentSignature = new ByteBuffer3();
        /// <summary>
        /// True between a Signature start event and its end event.
        /// </summary>
        bool insideSignature;

        public void FindSignatureElements(StringList result)
        {
            this.ReportInfo("Finding all signature elements.");
            this.currentSignature.l();
            this.signatures.B();
            this.insideSignature = false;
            result.B();
            this.WriteSpan(0, 0);
            this.Flush2();
            this.WriteSpan(100, 0);
            this.ReportInfo(this.FormatWithIndex("{0} signature elements found.", this.signatures.v()));
            for (int i = 0; i < this.signatures.v(); i++)
            {
                result.P(this.signatures.J(i));
                this.ReportWarning(this.FormatWithIndex("Signarue {0}:", i));
                this.ReportWarning(this.signatures.J(i));
            }
            this.ReportInfo("Finished finding signature elements.");
        }

        protected internal override void DispatchEvent(int eventType, string rawText, string prefix, string elementName, string uri)
        {
            this.WriteLong(BufferHelper.UL(rawText).Length, 0);
            // The end test comes first so the closing tag is appended and the element stored
            // before the inside branch could take it as plain content. A nested Signature start
            // inside a capture is appended raw.
            if (eventType == 2 && this.IsNamespaceDeclared(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
            {
                this.insideSignature = false;
                this.currentSignature.l(rawText);
                this.signatures.P(this.currentSignature.o());
                this.currentSignature.l();
            }
            else if (this.insideSignature)
            {
                this.currentSignature.l(rawText);
            }
            else if (eventType == 1 && this.IsNamespaceDeclared(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
            {
                this.insideSignature = true;
                ByteBuffer3 startTag = new ByteBuffer3();
                this.ReportWarning("Found Signature element, starting to normalize");
                this.BuildStartTag(elementName, startTag);
                this.currentSignature.l(startTag.o());
                this.ReportWarning("Normalize succeeded.");
                this.ReportError(this.FormatWithOne("Signature value with ancestor namespace: {0}", startTag.o()));
            }
        }

        /// <summary>
        /// Names with no matching value still get an empty value, so names and values stay aligned
        /// by index for AppendAttributes.
        /// </summary>
        private void BuildStartTag(string elementName, ByteBuffer3 output)
        {
            StringList secondaryNames = new StringList();
            StringList secondaryValues = new StringList();
            StringList primaryNames = new StringList();
            StringList primaryValues = new StringList();
            StringList namespaceNames = new StringList();
            StringList namespacePrefixes = new StringList();
            NameMatchSet matches = this.GetWriter();
            matches.CopySecondaryTo(secondaryNames);
            matches.CopyPrimaryTo(primaryNames);
            this.ApplyNamespaces(namespaceNames);
            for (int i = 0; i < namespaceNames.v(); i++)
            {
                // Passes false to FindPrefix, while SignatureAppender passes true for the same
                // kind of lookup.
                namespacePrefixes.P(this.FindPrefix(namespaceNames.J(i), false));
            }
            // One buffer is reused for every lookup, which is why it gets l() before each TryMatch
            // call.
            ByteBuffer3 value = new ByteBuffer3();
            for (int j = 0; j < secondaryNames.v(); j++)
            {
                value.l();
                if (matches.TryMatchSecondary(secondaryNames.J(j), value))
                {
                    secondaryValues.P(value.o());
                }
                else
                {
                    secondaryValues.P("");
                }
            }
            for (int k = 0; k < primaryNames.v(); k++)
            {
                value.l();
                if (matches.TryMatchPrimary(primaryNames.J(k), value))
                {
                    primaryValues.P(value.o());
                }
                else
                {
                    primaryValues.P("");
                }
            }
            output.l("<");
            output.l(elementName);
            this.AppendAttributes(primaryNames, primaryValues, output);
            this.AppendAttributes(namespaceNames, namespacePrefixes, output);
            this.AppendAttributes(secondaryNames, secondaryValues, output);
            output.l(">");
        }

        /// <summary>
        /// values must have at least as many entries as names, since both are read with the same
        /// index. Each pair is written as a leading space, then name="value".
        /// </summary>
        private void AppendAttributes(StringList names, StringList values, ByteBuffer3 output)
        {
            for (int i = 0; i < names.v(); i++)
            {
                if (!XmlAlgorithmMapper.StartsWithText(names.J(i), ""))
                {
                    output.l(" ");
                    output.l(names.J(i));
                    output.l("=\"");
                    output.l(values.J(i));
                    output.l("\"");
                }
            }
        }
    }
}
