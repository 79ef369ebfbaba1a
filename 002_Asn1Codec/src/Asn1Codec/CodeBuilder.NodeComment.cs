namespace Asn1Codec
{
    internal abstract partial class CodeBuilder
    {
        /// <summary>
        /// Writes the source text of a script node as a comment (its twin in 005 is WriteExpression);
        /// the node's text is the parser's input from its start tag to the end of its end tag.
        /// </summary>
        public CodeBuilder WriteCommentFor(PathNode2 node)
        {
            return this.WriteComment(node.owner.GetNodeSubstring(node.depth, node.index));
        }
    }
}
