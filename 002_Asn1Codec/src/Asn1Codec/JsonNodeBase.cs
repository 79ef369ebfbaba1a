/*
 * A generic base for JSON tree nodes. Each node holds a structural type, a name, a raw value with
 * a value kind, an owned list of children, and one attached node. The full constructor validates
 * and stores the fields through the setters, then fills a new child list with CloneNode copies of
 * any source list, so the new node never holds the source's items directly. GetValueText turns the
 * raw value into JSON text from the value kind and node type. The type and kind codes are copied
 * from JsonKinds.
 */
namespace Asn1Codec
{
    public abstract class JsonNodeBase<TNode>
    {
        private int nodeType;
        private string nodeName;
        private string rawValue;
        private int valueKind;
        /// <summary>
        /// Created new in every constructor, so it is never null and is not shared with a source
        /// list.
        /// </summary>
        private TypedStack<TNode> children;
        /// <summary>
        /// Set only through SetAttachedNode; JsonItem.WriteTo reads it to tell whether the node
        /// sits inside an array.
        /// </summary>
        private TNode attachedNode;

        public abstract TNode CloneNode(TNode node);

        public JsonNodeBase() : this(NodeNone, null, null, ValueNone)
        {
        }

        public JsonNodeBase(int type) : this(type, null, null, ValueNone)
        {
        }

        public JsonNodeBase(int type, string name) : this(type, name, null, ValueNone)
        {
        }

        public JsonNodeBase(int type, string name, string value) : this(type, name, value, ValueNone)
        {
        }

        public JsonNodeBase(int type, string name, string value, int kind) : this(type, name, value, kind, null)
        {
        }

        public JsonNodeBase(int type, string name, string value, int kind, TypedStack<TNode> source)
        {
            // The setters run first, so an invalid type or kind throws before any child is cloned.
            SetNodeType(type);
            SetNodeName(name);
            SetRawValue(value);
            SetValueKind(kind);
            children = new TypedStack<TNode>();
            if (source != null)
            {
                for (int i = 0; i < source.GetCount(); i++)
                {
                    // CloneNode is abstract, so this call runs the derived override before the
                    // derived constructor's body has run; JsonItem's override uses only its
                    // argument.
                    TNode copy = CloneNode(source.ReadAt(i));
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(children, copy, 601, (char)591);
                }
            }
        }

        public TypedStack<TNode> GetChildren()
        {
            return children;
        }

        public TNode GetChild(int index)
        {
            return children.ReadAt(index);
        }

        public void AddChild(TNode child)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetChildren(), child, 700, (char)682);
        }

        public void RemoveChildAt(int index)
        {
            GetChildren().PopAt(index);
        }

        public void ClearChildren()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(GetChildren(), 827, 796);
        }

        public void SetAttachedNode(TNode node)
        {
            attachedNode = node;
        }

        public TNode GetAttachedNode()
        {
            return attachedNode;
        }

        public int GetNodeType()
        {
            return nodeType;
        }

        public void SetNodeType(int type)
        {
            // Types from 0 up to, but not including, NodeKindCount (3) are accepted.
            if (type < 0 || type >= NodeKindCount)
            {
                throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement node type.");
            }
            nodeType = type;
        }

        public string GetNodeName()
        {
            return nodeName;
        }

        public void SetNodeName(string name)
        {
            // A name for which StringUtil.aR holds is stored as "", so GetNodeName never returns
            // null.
            if (StringUtil.aR(name))
            {
                nodeName = "";
            }
            else
            {
                nodeName = name;
            }
        }

        public string GetRawValueText()
        {
            return rawValue;
        }

        public string GetValueText()
        {
            // A null raw value or the ValueNull kind gives "null". Non-aR text goes through
            // StringUtil.ae. An empty text or plain value gives two quote characters, and any
            // other value is returned raw.
            if (valueKind == ValueNull || rawValue == null)
            {
                return "null";
            }
            if (valueKind == ValueText && !StringUtil.aR(rawValue))
            {
                return StringUtil.ae(rawValue);
            }
            if ((valueKind == ValueText || nodeType == NodeNone) && MelmeTro.unauth_rst.StringsEqual<string, string>("", rawValue, 889, 772))
            {
                return "\"\"";
            }
            return rawValue;
        }

        public void SetRawValue(string value)
        {
            rawValue = value;
        }

        public int GetValueKind()
        {
            return valueKind;
        }

        public void SetValueKind(int kind)
        {
            // Kinds from 0 up to, but not including, ValueKindCount (5) are accepted.
            if (kind < 0 || kind >= ValueKindCount)
            {
                throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement value type.");
            }
            valueKind = kind;
        }

        /// <summary>
        /// Static fields exist separately for each constructed generic type and take JsonKinds'
        /// values when that type is initialised.
        /// </summary>
        public static int NodeNone = JsonKinds.NodeNone;
        public static int NodeObject = JsonKinds.NodeObject;
        public static int NodeArray = JsonKinds.NodeArray;
        public static int NodeKindCount = JsonKinds.NodeKindCount;
        public static int ValueNone = JsonKinds.ValueNone;
        public static int ValueText = JsonKinds.ValueText;
        public static int ValueNumber = JsonKinds.ValueNumber;
        public static int ValueBoolean = JsonKinds.ValueBoolean;
        public static int ValueNull = JsonKinds.ValueNull;
        public static int ValueKindCount = JsonKinds.ValueKindCount;
    }

}
