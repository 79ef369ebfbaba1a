/*
 * Implements the mirorel:default element, whose constructor throws SourceSyntaxException unless
 * the parent node is labeled "mirorel:select". At run time, Execute calls WriteChildren, which
 * notifies the context, sets its depth from the node's flags and executes the element attached to
 * each descendant. Compile calls Accept, which accepts only a DefaultCodeBuilder; it writes a
 * marker comment and then compiles each descendant's element in the same order.
 */
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// The mirorel:default element, which holds the default branch of an mirorel:select.
    /// </summary>
    internal sealed partial class SelectElement2 : ElementBase
    {
        /// <summary>
        /// Both interface members just forward to the public methods below.
        /// </summary>
        void ElementBase.Execute(RequestContext context) { this.WriteChildren(context); }
        void ElementBase.Compile(CodeBuilder builder) { this.Accept(builder); }
        private PathNode2 node;

        /// <summary>
        /// Constructs the element from its node.
        /// <para/>
        /// The mirorel:default element must be a child of an mirorel:select element.
        /// </summary>
        /// <param name="node">The node that holds the element.</param>
        public SelectElement2(PathNode2 node)
        {
            this.node = node;
            SessionHelper.CreateKeyword(this.node.GetParent());
            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.node.GetParent().GetDotNetVersionLabel(), "mirorel:select", 675, 734))
            {
                throw new SourceSyntaxException("mirorel:default", MessageFormatter.y<string, string, string>("mirorel:default cannot be a child of ", this.node.GetParent().GetDotNetVersionLabel(), ".", 'ʭ', 641), this.node);
            }
        }

        /// <summary>
        /// Runs the child elements.
        /// </summary>
        public void WriteChildren(RequestContext context)
        {
            context.NotifyExecutor();
            context.SetDepth(this.node.flags);
            // Descendants with no attached element in their tag are skipped.
            ArrayList children = this.node.GetDescendants();
            foreach (var child in children)
            {
                var childNode = (PathNode2)child;
                var element = (ElementBase)childNode.tag;
                if (element != null)
                {
                    element.Execute(context);
                }
            }
        }

        public void Accept(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
                return;
            }

            // Any builder other than DefaultCodeBuilder is rejected through ThrowUnsupported.
            builder.ThrowUnsupported("mirorel:default");
        }

        private void WriteCode(DefaultCodeBuilder builder)
        {
            builder.WriteComment("mirorel:default").NewLine();

            ArrayList children = this.node.GetDescendants();
            foreach (var child in children)
            {
                var childNode = (PathNode2)child;
                var element = (ElementBase)childNode.tag;
                if (element != null)
                {
                    element.Compile(builder);
                }
            }
        }

        /// <summary>
        /// Auto layout lets the runtime arrange these fields in memory in any order, so the struct
        /// has no fixed binary layout for interop.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct BufferedRow
        {
            internal string name;
            internal byte[] data;
            internal byte[] chunk;
            internal int index;
            internal byte[] tail;
        }
    }
}
