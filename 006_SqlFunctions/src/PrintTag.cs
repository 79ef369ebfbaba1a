/*
 * Implements a print keyword that writes its element's text, either raw or evaluated as a
 * template, to the current template stream and, when asked, to the response output too. Execute
 * renders and writes through the static WriteOutput, which converts the text strictly or not
 * depending on ServiceManager.StrictMode; GenerateDefault emits an equivalent
 * MIRORELPrintKeyWord.Exec call, assembling very long text in pieces.
 */
namespace SqlFunctions {
    using System;

    internal sealed class PrintTag : KeywordBase {
        internal bool IsLiteral = false;

        internal bool PrintToFeed = false;

        private FormatTemplate template;

        private XmlElementNode element;

        private TextBuilder text = new TextBuilder();

        public PrintTag(XmlElementNode node) {
            element = node;
            // Starts from the element's text; Append can add more afterward, but only before the
            // first non-literal render, since the template is built from the text once and then
            // reused.
            text.Append(element.TextBuffer);
            ListEnumerator attributes = element.Attributes.CreateReader();
            while (attributes.HasMore()) {
                XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
                string name = attribute.GetLocalName();
                string value = attribute.GetValue();
                // Each attribute must be printtofeed or literal with value "true" in any case; any
                // other name or value, such as literal="false", falls into the unknown-attribute
                // error.
                if (StringUtil.EqualsIgnoreCase(name, "printtofeed") &&
                    value.ToLower().Equals("true")) {
                    PrintToFeed = true;
                } else if (StringUtil.EqualsIgnoreCase(name, "literal") && value.ToLower().Equals("true")) {
                    this.IsLiteral = true;
                } else {
                    throw new LocatedMirorelException(
                          "mirorel:print",
                          "Unknown attribute \"" + name + "\".",
                          element);
                }
            }
        }

        internal void Append(string value) {
            text.Append(value);
        }

        public void Execute(RequestContext context) {
            context.FlushSettings();
            context.SetStatusCode(element.Depth);
            WriteOutput(this, context);
        }

        public static void WriteOutput(PrintTag tag, RequestContext context) {
            try {
                byte[] bytes = RenderBytes(tag, context, ServiceManager.StrictMode);
                // A null result from rendering writes nothing.
                if (bytes == null) {
                    return;
                }
                // The text goes to the context's template stream whenever there is one; the
                // response output gets a copy only with PrintToFeed.
                StreamWrapper stream = context.GetInputStream();
                if (stream != null) {
                    stream.Write(bytes);
                }
                if (tag.PrintToFeed) {
                    if (context.outputStream != null) {
                        context.outputStream.Write(bytes);
                    }
                }
            } catch (System.Exception ex) {
                // Any failure, from rendering or writing, becomes a located error tied to this
                // element, keeping only the formatted message.
                throw new LocatedMirorelException(
                      "mirorel:print",
                      ErrorFormatter.Format(ex),
                      tag.element);
            }
        }

        internal static byte[] RenderBytes(PrintTag tag, RequestContext context, bool strict) {
            byte[] bytes = null;
            string output = RenderText(tag, context);
            if (output != null) {
                if (strict) {
                    bytes = ByteConverter.ToStrictBytes(output);
                } else {
                    bytes = ByteConverter.ToBytes(output);
                }
            }
            return bytes;
        }

        internal static string RenderText(PrintTag tag, RequestContext context) {
            string result = "";
            if (tag.IsLiteral) {
                result = tag.text.ToString();
            } else {
                // The template is created lazily on first use and cached on the tag.
                if (tag.template == null) {
                    tag.template = new FormatTemplate(
                          tag.text.ToString(),
                          tag.element,
                          false);
                }
                result = tag.template.Evaluate(context);
            }
            return result;
        }

        public void GenerateCode(CodeBuilderBase builder) {
            if (builder is DefaultCodeBuilder) {
                this.GenerateDefault((DefaultCodeBuilder)builder);
            } else {
                builder.ThrowNotSupported("mirorel:print");
            }
        }

        private void GenerateDefault(DefaultCodeBuilder builder) {
            // The full text is written as a comment first, whatever its length.
            builder.WriteComment(text.ToString()).NewLine();
            object[] arguments;
            // Up to 32768 characters the text is passed directly as a constructor argument; longer
            // text is assembled in a generated variable instead.
            if (text.GetLength() <= 32768) {
                builder.Write("MIRORELPrintKeyWord.Exec(");
                arguments = new object[3];
                arguments[0] = text.ToString();
                arguments[1] = PrintToFeed;
                arguments[2] = this.IsLiteral;
                builder.WriteConstructorCall("MIRORELPrintKeyWord", arguments).Write(", ");
                builder.WriteContext().Write(")").EndStatement();
            } else {
                TextHolder2 buffer = new TextHolder2();
                buffer.Text = builder.CreateVariable("buffer");
                builder.Write("String ").Write(buffer.Text).Write(" = \"\"").EndStatement();
                // The loop steps 32768 at a time, passing StringUtil.Substring the offset and the
                // smaller of the length and offset + 32768; for 70000 characters the offsets are
                // 0, 32768 and 65536.
                for (int offset = 0; offset < text.GetLength(); offset += 32768) {
                    builder.Write(buffer.Text).Write(" += ").WriteQuoted(
                                                StringUtil.Substring(text, offset, System.Math.Min(text.GetLength(), offset + 32768))).EndStatement();
                }
                builder.Write("MIRORELPrintKeyWord.Exec(");
                arguments = new object[3];
                // The holder for the variable's name takes the place of the text, so the generated
                // call reads the assembled buffer.
                arguments[0] = buffer;
                arguments[1] = PrintToFeed;
                arguments[2] = this.IsLiteral;
                builder.WriteConstructorCall("MIRORELPrintKeyWord", arguments).Write(", ");
                builder.WriteContext().Write(")").EndStatement();
            }
        }
    }
}
