/*
 * Handles the mirorel:last element. The constructor makes sure the parent element has a handler,
 * then checks the parent's handler type and that the element has no attributes. Execute runs the
 * child keywords' handlers against a request context, and WriteTo emits code for them through a
 * DefaultCodeBuilder.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Handler for mirorel:last. It may appear only directly inside mirorel:call or mirorel:enum, and it runs
    /// its child keywords.
    /// </summary>
    internal sealed class LastKeyword : KeywordBase
    {
        /// <summary>
        /// The element this handler was built for; its children's UserData supply the handlers that
        /// Execute runs and WriteCode writes.
        /// </summary>
        private XmlElementNode element;

        public LastKeyword(XmlElementNode node)
        {
            this.element = node;
            // The parent's handler is created first so the type check below can see it. The return
            // value is ignored because Create returns null when the parent already has a handler.
            KeywordFactory.Create(this.element.GetParent());
            if (!(this.element.GetParent().UserData is CallKeyword) && !(this.element.GetParent().UserData is EnumerateTag))
            {
                throw new LocatedMirorelException("mirorel:last", "mirorel:last can only be within mirorel:call or mirorel:enum.", this.element);
            }
            // A null attribute collection counts as having no attributes.
            if (node.Attributes != null && node.Attributes.GetCount() != 0)
            {
                throw new LocatedMirorelException("mirorel:last", "mirorel:last should not have any attributes.", this.element);
            }
        }

        public void Execute(RequestContext context)
        {
            context.FlushSettings();
            // The element's Depth is passed as the status code before any child runs.
            context.SetStatusCode(this.element.Depth);
            for (var reader = this.element.GetChildren().CreateReader(); reader.HasMore(); )
            {
                XmlElementNode child = (XmlElementNode) reader.NextItem();
                KeywordBase keyword = (KeywordBase) child.UserData;
                // A child with no handler attached is skipped rather than reported.
                if (keyword != null)
                {
                    keyword.Ni(context);
                }
            }
        }

        /// <summary>
        /// Code generation is supported only for DefaultCodeBuilder. Every other builder reports
        /// mirorel:last as unsupported.
        /// </summary>
        public void WriteTo(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder defaultBuilder)
            {
                this.WriteCode(defaultBuilder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:last");
            }
        }

        private void WriteCode(DefaultCodeBuilder builder)
        {
            builder.WriteComment("mirorel:last").NewLine();
            for (var reader = this.element.GetChildren().CreateReader(); reader.HasMore(); )
            {
                XmlElementNode child = (XmlElementNode) reader.NextItem();
                KeywordBase keyword = (KeywordBase) child.UserData;
                if (keyword != null)
                {
                    keyword.NF(builder);
                }
            }
        }
    }
}
