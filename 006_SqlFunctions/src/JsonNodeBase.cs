namespace SqlFunctions
{
    /// <summary>
    /// Base of the nodes of the parsed XML and JSON documents (elements, attributes, namespace
    /// declarations, JSON values): each node copies itself.
    /// </summary>
    internal abstract class JsonNodeBase : System.ICloneable
    {
        public abstract object Clone();
    }
}
