/*
 * Represents a first directive that must sit under a call or enum keyword and must carry no
 * attributes. Rendering runs its child directives against the shared FeedContext in child order.
 * Compiling writes a marker comment followed by each child's code, and only a DefaultCodeBuilder
 * is accepted.
 */
namespace Ciphers 
{
	internal sealed partial class FirstElement : Directive
	{
        private FeedNode node;

        public FirstElement(FeedNode node) {
            this.node = node;

            StatementParser.CreateStatement(this.node.GetParent());

            // The parent is checked by the type of its tag object, and that tag is read only after
            // CreateStatement has run on the parent.
            if (!(this.node.GetParent().tag is MirorelCallKeyword || this.node.GetParent().tag is MirorelEnumKeyword))
            {
                throw new LocatedMirorelException("mirorel:first", "mirorel:first can only be within mirorel:call or mirorel:enum.", this.node);
            }
            // A null attribute list and an empty one are both accepted. A single attribute of any
            // name is an error.
            if (node.entries != null && node.entries.GetCount() > 0)
            {
                throw new LocatedMirorelException("mirorel:first", "mirorel:first should not have any attributes.", this.node);
            }
        }

        public void Render(FeedContext context) {
            context.NotifyListener();
            // The listener and the depth are updated before the first child executes.
            context.SetDepth(this.node.kind);
            object iter = ((ObjectList)this.node.GetChildren()).CreateEnumerator();

            while (((ListEnumerator)iter).HasNext())
            {
                FeedNode child = (FeedNode) ((ListEnumerator)iter).Next();
                object childObj = (Directive)child.tag;

                if (childObj is Directive)
                {
                    ((Directive)childObj).Execute(context);
                }
            }
        }

        public void Analyze(CodeBuilder builder) {
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:first");
            }
        }

        private void WriteCode(DefaultCodeBuilder builder) {
            builder.WriteComment("mirorel:first").NewLine();
            ListEnumerator iter = (ListEnumerator)((ObjectList)node.GetChildren()).CreateEnumerator();

            while (iter.HasNext())
            {
                FeedNode child = (FeedNode) iter.Next();
                // A null tag passes the cast but fails the type test, so such children add no
                // code.
                object childObj = (Directive)child.tag;

                if (childObj is Directive)
                {
                    ((Directive)childObj).Compile(builder);
                }
            }
        }

        void Directive.Execute(FeedContext context)
        {
            Render(context);
        }

        void Directive.Compile(CodeBuilder builder)
        {
            Analyze(builder);
        }
    }
}
