/*
 * Handles the mirorel:finally tag. When the tag is built it checks that the parent is call, try,
 * render or script. When run it executes each child node's handler in order, and when compiled it
 * writes a comment and then compiles each child. The explicit ElementBase members send Execute and
 * Compile to ExecuteChildren and WriteChildren.
 */
namespace Asn1Codec {
    using System;
    using MelmeTro;

    internal sealed class FinallyStatement : ElementBase {
        void ElementBase.Execute(RequestContext c) { this.ExecuteChildren(c); }
        void ElementBase.Compile(CodeBuilder c) { this.WriteChildren(c); }
        private PathNode2 node;

        public FinallyStatement(PathNode2 c) {
            this.node = c;
            SessionHelper.CreateKeyword(this.node.GetParent());

            // mirorel:finally is allowed only directly under call, try, render or script; any other
            // parent fails when the tag is built.
            bool isValid = (string.Equals(this.node.GetParent().GetNamespaceValue(), "call") || 
                string.Equals(this.node.GetParent().GetNamespaceValue(), "try") ||
                string.Equals(this.node.GetParent().GetNamespaceValue(), "render") || 
                string.Equals(this.node.GetParent().GetNamespaceValue(), "script"));

            if (!isValid) {
                throw new SourceSyntaxException("mirorel:finally", "mirorel:finally is not allowed as a child of " + this.node.GetParent().GetDotNetVersionLabel() + ".", this.node);
            }
        }

        public  void ExecuteChildren(RequestContext c) {
            // The executor is notified and the depth is set from the node's flags before any child
            // runs.
            c.NotifyExecutor();

            c.SetDepth(this.node.flags);

            ArrayListEnumerator cursor = (ArrayListEnumerator)((ObjectStack2)this.node.GetDescendants()).CreateCursor();
            while (cursor.HasNext())
            {
                PathNode2 n = (PathNode2)cursor.Next();
                // Children without a handler are skipped.
                ElementBase mapperToRun = (ElementBase)n.tag;
                if (mapperToRun != null)
                    mapperToRun.Execute(c);
            }
        }

        /// <summary>
        /// Only DefaultCodeBuilder is supported; every other builder fails through
        /// ThrowUnsupported.
        /// </summary>
        public  void WriteChildren(CodeBuilder c) {
            if (c as DefaultCodeBuilder != null)
                this.WriteDefault((DefaultCodeBuilder)c);
            else
                c.ThrowUnsupported("mirorel:finally");
        }

        private void WriteDefault(DefaultCodeBuilder c) {
            c.WriteComment("mirorel:finally").NewLine();

            ArrayListEnumerator cursor = this.node.GetDescendants().CreateCursor();
            while (cursor.HasNext())
            {
                PathNode2 n = (PathNode2)cursor.Next();
                ElementBase mapperToRun = (ElementBase)n.tag;
                if (mapperToRun != null)
                    mapperToRun.Compile(c);
            }
        }
    }
}
