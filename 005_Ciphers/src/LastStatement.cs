using System.Collections;

namespace Ciphers {
    /// <summary>
    /// The mirorel:last keyword.
    /// </summary>
    internal sealed class LastStatement : Directive {
        
        private FeedNode element;
        
        /// <summary>
        /// Creates the keyword and checks where it is placed.
        /// </summary>
        public LastStatement(FeedNode node) { // mirorel:last
            element = node;
            // The parent is parsed first so its statement is known before it is checked; if it is
            // already parsed, this call returns null and changes nothing.
            StatementParser.CreateStatement(element.GetParent());
            // mirorel:last is allowed only directly inside mirorel:call or mirorel:enum; for example, a push
            // with an "op" attribute also counts, since it becomes a call.
            if (!(element.GetParent().tag is MirorelCallKeyword) && !(element.GetParent().tag is MirorelEnumKeyword)) { // mirorel:call || mirorel:enum
                throw new LocatedMirorelException("mirorel:last", "mirorel:last can only be within mirorel:call or mirorel:enum.", element);
            }
            // Any attribute is rejected; a null or empty attribute list passes.
            if (node.entries != null && node.entries.GetCount() > 0) {
                throw new LocatedMirorelException("mirorel:last", "mirorel:last should not have any attributes.", element);
            }
        }
        
        /// <summary>
        /// Runs the statements inside the keyword.
        /// </summary>
        public void ExecuteChildren(FeedContext context) {
            // The listener is notified and the depth is set before any child runs.
            context.NotifyListener();
            context.SetDepth(element.kind);
            foreach (FeedNode child in (ArrayList)element.GetChildren()) {
                // Children with no statement, such as text, are skipped.
                if (child.tag != null) {
                    ((Directive)child.tag).Execute(context);
                }
            }
        }
        
        /// <summary>
        /// Writes the code of the keyword.
        /// </summary>
        public void Render(CodeBuilder builder) {
            // Only the default code builder supports this keyword; any other builder reports it as
            // unsupported.
            if (builder is DefaultCodeBuilder) {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else {
                builder.ThrowUnsupported("mirorel:last");
            }
        }
        
        private void WriteCode(DefaultCodeBuilder builder) { // mirorel:last
            builder.WriteComment("mirorel:last").NewLine();
            foreach (FeedNode child in (ArrayList)element.GetChildren()) {
                if (child.tag != null) {
                    ((Directive)child.tag).Compile(builder);
                }
            }
        }
        void Directive.Execute(FeedContext context)
        {
            ExecuteChildren(context);
        }

        void Directive.Compile(CodeBuilder builder)
        {
            Render(builder);
        }
    }
}
