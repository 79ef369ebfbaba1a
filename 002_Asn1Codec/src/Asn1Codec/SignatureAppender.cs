/*
 * Inserts a signed ds:Signature element into an XML stream as it is written. AppendSignature
 * stores the generator, certificate, insert position, flags and XPath, passes keyData to Writer2,
 * and runs WriteSpan, Flush2 and WriteSpan. DispatchEvent watches for the first matching event and
 * calls BuildSignatureElement. That method computes the signature value, has the generator rebuild
 * SignatureXml, and the result is written out. All raw output goes to state.Primary through the
 * WriteRaw override. If nothing matched, AppendSignature throws 608.
 */
namespace Asn1Codec
{
    internal sealed class SignatureAppender : NamespaceXmlWriter
    {
        private SignatureGenerator signature;
        private CertificateHolder certificate;
        /// <summary>
        /// Set when the signature is written; it blocks a second insertion and is checked after the
        /// run.
        /// </summary>
        private bool signatureAppended;
        /// <summary>
        /// For a non-root match, 0 writes the signature before the matched event is passed to the
        /// base and 1 writes it after.
        /// </summary>
        private int insertPosition;
        private bool signFlag;
        private MelmeTro.AppOps.GetDriverInfo.DriverInfoState state;

        public SignatureAppender()
        {
            // Writer2 and state.Secondary need buffers in place before AppendSignature hands
            // keyData and the XPath to them.
            base.Writer2 = new ByteBuffer4();
            this.state.Secondary = new ByteBuffer3();
        }

        public void AppendSignature(XmlOutputWriter output, string xpath, int position, bool signFlag, bool enabled, SignatureGenerator generator, CertificateHolder certificate, ByteBuffer4 keyData)
        {
            this.state.Primary = output;
            this.certificate = certificate;
            this.signature = generator;
            // Reset on every call so one instance can append again with new settings.
            this.signatureAppended = false;
            this.insertPosition = position;
            this.signFlag = signFlag;
            this.state.IsEnabled = enabled;
            base.Writer2.d(keyData.i(), keyData.F());
            this.PushNamespaces(xpath);
            base.SetMode(2);
            this.state.Secondary.x(xpath);
            this.ReportInfo("Starting to append Signature XML element.");
            this.ReportWarning(this.FormatWithOne("XPath: {0}", xpath));
            base.WriteSpan(0, 0);
            base.Flush2();
            base.WriteSpan(100, 0);
            this.ReportInfo("Append of Signature XML element done.");
            // Still false means DispatchEvent never met an event that fits the XPath, so the XPath
            // is reported as invalid.
            if (!this.signatureAppended)
            {
                throw new OpmlException(608, "Invalid SignatureXPath value.");
            }
        }

        protected internal override void DispatchEvent(int eventType, string rawText, string prefix, string elementName, string uri)
        {
            this.WriteLong(BufferHelper.UL(rawText).Length, 0);
            if (!this.signatureAppended)
            {
                // Root case, taken when the stored XPath fails the Q() test or equals "/" under c.
                // The signature is written at a type 2 event with GetPosition() 1, and the event
                // then falls through to the base call at the end.
                if (this.state.Secondary.Q() == 0 || this.state.Secondary.c("/"))
                {
                    if (eventType == 2 && this.GetPosition() == 1)
                    {
                        this.signatureAppended = true;
                        this.ReportWarning("XPath found, appending signature element.");
                        this.BuildSignatureElement();
                        this.ReportWarning(this.FormatWithOne("Signature element: {0}", this.signature.SignatureXml.o()));
                        this.WriteRaw(0, this.signature.SignatureXml.o());
                    }
                }
                else if (eventType == 2 && this.GetWriter().GetIgnoreCase())
                {
                    this.signatureAppended = true;
                    this.ReportWarning("XPath found, appending signature element.");
                    this.BuildSignatureElement();
                    this.ReportWarning(this.FormatWithOne("Signature element: {0}", this.signature.SignatureXml.o()));
                    if (this.insertPosition == 0)
                    {
                        this.WriteRaw(0, this.signature.SignatureXml.o());
                        base.DispatchEvent(eventType, rawText, prefix, elementName, uri);
                    }
                    else if (this.insertPosition == 1)
                    {
                        base.DispatchEvent(eventType, rawText, prefix, elementName, uri);
                        this.WriteRaw(0, this.signature.SignatureXml.o());
                    }
                    // Returning here stops the matched event from reaching the base call below a
                    // second time.
                    return;
                }
            }
            base.DispatchEvent(eventType, rawText, prefix, elementName, uri);
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct SignaturePair
        {
            internal ObjectStack2 NodeKey;

            internal JsonElement NodeValue;
        }

        /// <summary>
        /// The fragment is wrapped in a temporary doc element only when ApplyNamespaces or
        /// CopyPrimaryTo yields names. Each name becomes an attribute whose value is
        /// FindPrefix(name, true); with no names, the fragment is passed on alone.
        /// </summary>
        private void BuildSignatureElement()
        {
            StringList names = new StringList();
            ByteBuffer3 document = new ByteBuffer3();
            NameMatchSet matches = this.GetWriter();
            this.WriteSpan(40, 0);
            this.ApplyNamespaces(names);
            matches.CopyPrimaryTo(names);
            if (names.v() > 0)
            {
                document.l("<doc ");
                for (int i = 0; i < names.v(); i++)
                {
                    string name = names.J(i);
                    string namespacePrefix = this.FindPrefix(name, true);
                    document.l(this.FormatWithTwo("{0}=\"{1}\" ", name, namespacePrefix));
                }
                document.l(">");
                document.l(this.signature.SignatureXml.o());
                document.l("</doc>");
            }
            else
            {
                document.l(this.signature.SignatureXml.o());
            }
            ByteBuffer3 signatureValue = new ByteBuffer3();
            SignatureCalculator calculator = new SignatureCalculator();
            ITransformOptions options = ((XmlAlgorithmMapper)this).GetWriter();
            // Strict mode is switched off for the computation and restored afterwards, but only
            // when the mapper returned options.
            bool strictMode = false;
            if (options != null)
            {
                strictMode = options.IsStrictMode();
                options.SetStrictMode(false);
            }
            calculator.SetWriter(options);
            // The result goes through signatureValue into SignatureValueText. BuildSignedInfoXml
            // then rebuilds SignatureXml so the markup written by DispatchEvent carries the value.
            calculator.ComputeSignatureValue(document.o(), this.signature.CanonicalizationText.o(), this.signFlag, this.state.IsEnabled, this.signature.SignatureMethodText.o(), this.certificate, base.Writer2, signatureValue);
            this.signature.SignatureValueText.x(signatureValue.o());
            this.signature.BuildSignedInfoXml();
            this.WriteSpan(80, 0);
            if (options != null)
            {
                options.SetStrictMode(strictMode);
            }
        }

        protected internal override void CloseOutput()
        {
            base.CloseOutput();
            // The output writer is closed only after the base has finished its own closing.
            this.state.Primary.CloseOutput();
        }

        protected internal override void WriteRaw(int mode, string text)
        {
            // Raw text skips the base writer and goes straight to the XmlOutputWriter given to
            // AppendSignature.
            this.state.Primary.WriteRaw(mode, text);
        }
    }
}
