/*
 * Represents a finally directive that may sit only directly under a call, try, render or script
 * node, and is checked when it is constructed. At run time it passes the shared FeedContext to its
 * child directives in child order. At compile time it emits a marker comment and then compiles the
 * same children, but only into a DefaultCodeBuilder.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Ciphers
{
	internal sealed partial class FinallyElement : Directive
	{
        private FeedNode node;

        public FinallyElement(FeedNode node)
        {
            this.node = node;

            StatementParser.CreateStatement(this.node.GetParent());

            // The parent is matched by its id string, not by the type of its tag. Any other id
            // makes construction fail.
            bool haveParent = ObjectStack.AreStringsEqual<string, string>(this.node.GetParent().GetId(), "call", 795, 869) ||
                ObjectStack.AreStringsEqual<string, string>(this.node.GetParent().GetId(), "try", 125, 3) ||
                ObjectStack.AreStringsEqual<string, string>(this.node.GetParent().GetId(), "render", 667, 741) ||
                ObjectStack.AreStringsEqual<string, string>(this.node.GetParent().GetId(), "script", 61, 67);

            if (!haveParent)
            {
                throw new LocatedMirorelException("mirorel:finally", "mirorel:finally is not allowed as a child of " + this.node.GetParent().Name() + ".", this.node);
            }
        }

        public void Render(FeedContext context) 
        {
            // The listener is notified and the depth is set from this node's kind before the first
            // child runs.
            context.NotifyListener();
            context.SetDepth(this.node.kind);
            object iter = ((ObjectList)node.GetChildren()).CreateEnumerator();
            while (((ListEnumerator)iter).HasNext())
            {
                FeedNode child = (FeedNode) ((ListEnumerator)iter).Next();
                // A null tag passes the cast but fails the type test, so such children are
                // skipped. The rest execute one after another in child order.
                object childObj = (Directive)child.tag;

                if (childObj is Directive)
                {
                    ((Directive)childObj).Execute(context);
                }
            }
        }

        public void Analyze(CodeBuilder builder)
        {
            // Only DefaultCodeBuilder is supported; any other builder gets the directive name
            // through ThrowUnsupported.
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:finally");
            }
        }

        private void WriteCode(DefaultCodeBuilder builder)
        {
            // The marker comment is written ahead of the children's code, so the output shows
            // where this block begins.
            builder.WriteComment("mirorel:finally").NewLine();
            object iter = ((ObjectList)node.GetChildren()).CreateEnumerator();
            while (((ListEnumerator)iter).HasNext())
            {
                FeedNode child = (FeedNode) ((ListEnumerator)iter).Next();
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
