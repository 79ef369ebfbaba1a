namespace Asn1Codec
{
    internal abstract partial class CodeBuilder
    {
        /// <summary>The node's source text as a comment.</summary>
        public CodeBuilder WriteCommentFor(PathNode2 node)
        {
            return this.WriteComment(node.owner.GetNodeSubstring(node.ordinal, node.depth));
        }
    }
}
