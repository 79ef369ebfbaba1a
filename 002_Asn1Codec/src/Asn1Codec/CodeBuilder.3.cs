namespace Asn1Codec
{
    internal abstract partial class CodeBuilder
    {
        /// <summary>
        /// Writes the source text of a script node as a comment (its twin in 005 is WriteExpression);
        /// the node's text is the parser's input from its offset for its length.
        /// </summary>
        public CodeBuilder WriteCommentFor(PathNode2 node)
        {
            return this.WriteComment(node.owner.GetNodeSubstring(node.ordinal, node.cachedValue));
        }
    }
}
