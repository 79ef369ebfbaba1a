/*
 * Checks or fills in the digest value of each reference held by a SignatureGenerator.
 * VerifyDigests and CalculateDigests both point Sink at the generator and blank each reference's
 * header with SetSignatureHeader(""). They then call WriteReferences on it and run WriteSpan,
 * Flush2 and WriteSpan. Afterwards they check every reference not flagged by IsSignatureIncluded.
 * DispatchEvent and CloseOutput pass raw text to those same references through AddReference. Both
 * overrides read Sink, so one of the two public methods must set it before they run.
 */
namespace Asn1Codec
{
    internal sealed class DigestProcessor : NamespaceXmlWriter
    {
        /// <summary>
        /// Reference i's header goes in through Handle.P before it is blanked, and comes back
        /// through Handle.J(i) by the same index.
        /// </summary>
        private JoseCryptoContext.NativeHandleHolder expectedDigests;

        public void VerifyDigests(SignatureGenerator generator, bool firstOption, bool secondOption)
        {
            this.Sink = generator;
            // The later J(i) lookup uses the loop index, so the order in which headers reach P
            // must match reference order from this point on.
            this.expectedDigests.Handle.B();
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                // The header has to be captured here, before SetSignatureHeader("") on the next
                // line, or the expected value would be lost.
                this.expectedDigests.Handle.P(reference.GetSignatureHeader());
                reference.SetSignatureHeader("");
                // This passes true where CalculateDigests passes false; the two option flags are
                // forwarded unchanged.
                reference.WriteReferences(((XmlAlgorithmMapper)this).GetWriter(), true, firstOption, secondOption);
            }
            this.WriteSpan(0, 0);
            this.Flush2();
            this.WriteSpan(100, 0);
            ByteBuffer3 expected = new ByteBuffer3();
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                // References flagged by IsSignatureIncluded are skipped here, in DispatchEvent and
                // in CloseOutput, so they are never recomputed or compared.
                if (reference.IsSignatureIncluded())
                {
                    continue;
                }
                // P was called for every reference, including skipped ones, so index i still finds
                // this reference's saved value.
                expected.x(this.expectedDigests.Handle.J(i));
                if (!expected.c(reference.GetSignatureHeader()))
                {
                    ByteBuffer3 message = new ByteBuffer3();
                    // An empty recomputed header gets the "Cannot find" message, with the URI as
                    // {0} and the base path as {1}. Any other mismatch reports the saved and
                    // recomputed values.
                    if (CountChars(reference.GetSignatureHeader()) == 0)
                    {
                        message.x("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                        message.pi("{0}", reference.GetReferenceId());
                        message.pi("{1}", reference.GetBasePath());
                    }
                    else
                    {
                        message.x("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
                        message.pi("{0}", reference.GetReferenceId());
                        message.pi("{1}", expected.o());
                        message.pi("{2}", reference.GetSignatureHeader());
                    }
                    // Both lines are logged before the 603 exception, and the first failing
                    // reference ends the check.
                    this.ReportInfo(this.FormatWithIndex("Error matching digest {0} value:", i));
                    this.ReportInfo(message.o());
                    throw new OpmlException(603, message.o());
                }
            }
        }

        /// <summary>
        /// Runs the same pass as VerifyDigests, but saves nothing beforehand; afterwards it only
        /// tests each recomputed header against a fresh buffer.
        /// </summary>
        public void CalculateDigests(SignatureGenerator generator, bool firstOption, bool secondOption)
        {
            this.Sink = generator;
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                reference.SetSignatureHeader("");
                reference.WriteReferences(((XmlAlgorithmMapper)this).GetWriter(), false, firstOption, secondOption);
            }
            this.WriteSpan(0, 0);
            this.Flush2();
            this.WriteSpan(100, 0);
            ByteBuffer3 emptyValue = new ByteBuffer3();
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                if (reference.IsSignatureIncluded())
                {
                    continue;
                }
                // emptyValue is never given content. A header that passes the c test against it
                // throws 603 with the "Cannot find" message.
                if (emptyValue.c(reference.GetSignatureHeader()))
                {
                    ByteBuffer3 message = new ByteBuffer3();
                    message.x("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                    message.pi("{0}", reference.GetReferenceId());
                    message.pi("{1}", reference.GetBasePath());
                    throw new OpmlException(603, message.o());
                }
            }
        }

        protected internal override void DispatchEvent(int eventType, string rawText, string prefix, string elementName, string uri)
        {
            // Every override in these writer classes first calls WriteLong with the length of
            // BufferHelper.UL(rawText).
            this.WriteLong(BufferHelper.UL(rawText).Length, 0);
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                if (reference.IsSignatureIncluded())
                {
                    continue;
                }
                // false marks an ordinary chunk; CloseOutput sends a last empty chunk with true.
                reference.AddReference(rawText, false);
            }
        }

        protected internal override void CloseOutput()
        {
            for (int i = 0; i < this.Sink.References.GetCount(); i++)
            {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)this.Sink.References.PeekItem(i);
                if (reference.IsSignatureIncluded())
                {
                    continue;
                }
                reference.AddReference("", true);
            }
            // base.CloseOutput runs only after every non-included reference has had its final
            // AddReference call.
            base.CloseOutput();
        }
    }
}
