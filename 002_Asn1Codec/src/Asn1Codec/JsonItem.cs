/*
 * A concrete node type for JsonNodeBase that can deep-copy a tree and write it as JSON text.
 * CloneNode rebuilds a node from its type, name, raw value and value kind, then clones each child
 * recursively; the base constructor also calls it to copy a source list of children. WriteTo walks
 * the tree the same way as JsonElement.WriteTo, but it picks brackets from the node type (object
 * or array) rather than from names. It leaves out the key of an object or array that has no name
 * or whose attached node is an array.
 */
namespace Asn1Codec
{
    public partial class JsonItem : JsonNodeBase<JsonItem>
    {
        public JsonItem() : this(NodeNone, null, null, ValueNone)
        {
        }

        public JsonItem(int type) : this(type, null, null, ValueNone)
        {
        }

        public JsonItem(int type, string name) : this(type, name, null, ValueNone)
        {
        }

        public JsonItem(int type, string name, string value) : this(type, name, value, ValueNone)
        {
        }

        public JsonItem(int type, string name, string value, int kind) : this(type, name, value, kind, null)
        {
        }

        public JsonItem(int type, string name, string value, int kind, TypedStack<JsonItem> source) : base(type, name, value, kind, source)
        {
        }

        public override JsonItem CloneNode(JsonItem source)
        {
            // The copy has a fresh child list filled with cloned children; the attached node is
            // not carried over.
            JsonItem copy = new JsonItem(source.GetNodeType(), source.GetNodeName(), source.GetRawValueText(), source.GetValueKind());
            for (int i = 0; i < source.GetChildren().GetCount(); i++)
            {
                copy.AddChild(CloneNode(source.GetChild(i)));
            }
            return copy;
        }

        public void WriteTo(string indent, TextBuilder builder, bool pretty)
        {
            bool hasChildren = GetChildren().GetCount() > 0;
            string newLine = pretty ? "\r\n" : "";
            if (builder.Length > 0)
            {
                builder.Append(newLine);
            }
            // An unnamed plain node is written as its value text, which is "null" when there is no
            // value or the kind is ValueNull.
            if (GetNodeType() == JsonNodeBase<JsonItem>.NodeNone && StringUtil.aR(GetNodeName()))
            {
                builder.Append(indent);
                builder.Append(GetValueText());
            }
            else
            {
                if (builder.Length > 0)
                {
                    // Objects and arrays with an empty name, or whose attached node is an array,
                    // are written without a key, as array elements are. All other nodes get a
                    // quoted key, and "~empty~" gives "".
                    if ((GetNodeType() == JsonNodeBase<JsonItem>.NodeObject || GetNodeType() == JsonNodeBase<JsonItem>.NodeArray) && (ValueHelper.MeasureStringLength<string>(GetNodeName(), 118, 99) == 0 || (GetAttachedNode() != null && GetAttachedNode().GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)))
                    {
                        builder.Append(indent);
                    }
                    else
                    {
                        builder.Append(indent).Append("\"");
                        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(GetNodeName(), "~empty~", 882, 783))
                        {
                            builder.Append(GetNodeName());
                        }
                        builder.Append("\":");
                        if (pretty)
                        {
                            builder.Append(" ");
                        }
                    }
                }
                // The opening bracket depends only on the node type; plain nodes get none.
                if (GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)
                {
                    builder.Append("[");
                }
                else if (GetNodeType() == JsonNodeBase<JsonItem>.NodeObject)
                {
                    builder.Append("{");
                }
                if (!hasChildren)
                {
                    // A childless plain node always writes its value text; an object or array only
                    // writes its raw value when that value is not null.
                    if (GetNodeType() == JsonNodeBase<JsonItem>.NodeNone || GetRawValueText() != null)
                    {
                        builder.Append(GetValueText());
                    }
                    // An object whose raw value already ends in '}' is not closed again, so a raw
                    // "{...}" can stand in for its body.
                    if (GetNodeType() == JsonNodeBase<JsonItem>.NodeArray && StringUtil.aR(GetRawValueText()))
                    {
                        builder.Append("]");
                    }
                    else if (GetNodeType() == JsonNodeBase<JsonItem>.NodeObject && (StringUtil.aR(GetRawValueText()) || MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(GetRawValueText(), '}', 990, 994) != ValueHelper.MeasureStringLength<string>(GetRawValueText(), 19, 6) - 1))
                    {
                        builder.Append("}");
                    }
                    return;
                }
                for (int i = 0; i < GetChildren().GetCount(); i++)
                {
                    if (i > 0)
                    {
                        builder.Append(",");
                    }
                    if (pretty)
                    {
                        GetChild(i).WriteTo(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(indent, "  ", 390, '\u01BF'), builder, pretty);
                    }
                    else
                    {
                        GetChild(i).WriteTo("", builder, pretty);
                    }
                }
                // After children, an array closes with ']', and any other node with children
                // closes with '}'.
                if (GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)
                {
                    builder.Append(newLine).Append(indent).Append("]");
                }
                else if (GetNodeType() == JsonNodeBase<JsonItem>.NodeObject || hasChildren)
                {
                    builder.Append(newLine).Append(indent).Append("}");
                }
            }
        }
    }
}
