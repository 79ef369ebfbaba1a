/*
 * Holds one named JSON value, made of a kind code, a raw text value and a list of child elements,
 * and writes a tree of these values as JSON text. The name, kind and children are kept in a
 * FormNode; the raw value is a separate field. WriteTo is recursive: a node writes its key and
 * opening bracket, then each child writes itself after a comma with a deeper indent, then the node
 * writes the bracket that matches its opening. The name "Row" is special. A Row whose first child
 * is also a Row becomes an array, a Row of kind Object becomes an object, and any other Row adds
 * no brackets, so its children appear at the enclosing level.
 */
namespace Asn1Codec
{
    public class JsonElement
    {
        /// <summary>
        /// The raw value is stored apart from the FormNode and is written exactly as given unless
        /// GetQuotedValue changes it.
        /// </summary>
        private string rawValue;

        /// <summary>
        /// The constructors that take no kind use Boolean as the default kind.
        /// </summary>
        public JsonElement() : this(null, null, Boolean, null)
        {
        }

        public JsonElement(string name) : this(name, null, Boolean, null)
        {
        }

        public JsonElement(string name, string value) : this(name, value, Boolean, null)
        {
        }

        public JsonElement(string name, string value, int kind) : this(name, value, kind, null)
        {
        }

        public JsonElement(string name, int kind, ObjectStack2 children) : this(name, null, kind, children)
        {
        }

        /// <summary>
        /// Holds the element's name (Name), kind code (Index) and list of children (Node).
        /// </summary>
        private MelmeTro.includes.uiSaveChanges_rst.FormNode node = new MelmeTro.includes.uiSaveChanges_rst.FormNode();
        public JsonElement(string name, string value, int kind, ObjectStack2 children)
        {
            SetName(name);
            SetRawValue(value);
            SetKind(kind);
            // A null children argument gets a new empty list, so GetChildren never returns null
            // after construction.
            if (children == null)
            {
                node.Node = new ObjectStack2();
            }
            else
            {
                // A non-empty list of children needs a name; an empty list is accepted without
                // one.
                if (StringUtil.aR(name) && children.GetCount() > 0)
                {
                    throw new MelmeTro.MIRORELException("JsonElement Error", "You must specify an element name.");
                }
                node.Node = children;
            }
        }

        public string GetName()
        {
            return node.Name;
        }

        public void SetName(string name)
        {
            // Every constructor sets a children list, so after construction a name for which
            // StringUtil.aR holds is refused even when the list is empty. Without a list, such a
            // name is stored as "".
            if (node.Node != null && StringUtil.aR(name))
            {
                throw new MelmeTro.MIRORELException("JsonElement Error", "You must specify an element name.");
            }
            if (StringUtil.aR(name))
            {
                node.Name = "";
            }
            else
            {
                node.Name = name;
            }
        }

        public string GetRawValue()
        {
            return rawValue;
        }

        public string GetQuotedValue()
        {
            // Kind Empty values for which StringUtil.aR is false go through StringUtil.ae. An
            // Empty or Boolean value equal to "" is returned as two quote characters, and any
            // other value is returned raw.
            if (node.Index == Empty && !StringUtil.aR(rawValue))
            {
                return StringUtil.ae(rawValue);
            }
            if ((node.Index == Empty || node.Index == Boolean) && MelmeTro.unauth_rst.StringsEqual<string, string>("", rawValue, 669, 736))
            {
                return "\"\"";
            }
            return rawValue;
        }

        public void SetRawValue(string value)
        {
            rawValue = value;
        }

        public int GetKind()
        {
            return node.Index;
        }

        public void SetKind(int kind)
        {
            // Only the six kind codes, 0 (Empty) to 5 (Array), are accepted.
            if (kind < 0 || kind > 5)
            {
                throw new MelmeTro.MIRORELException("JsonElement Error", "Invalid JsonElement type.");
            }
            node.Index = kind;
        }

        public ObjectStack2 GetChildren()
        {
            return node.Node;
        }

        public JsonElement GetChild(int index)
        {
            // The list item is cast to JsonElement, so a child of another type throws
            // InvalidCastException.
            return (JsonElement)node.Node.ReadAt(index);
        }

        public void AddChild(JsonElement child)
        {
            // Children can only be added to a named element, because WriteTo needs a key to write
            // them under.
            if (StringUtil.aR(node.Name))
            {
                throw new MelmeTro.MIRORELException("JsonElement Error", "You must specify an element name when adding children.");
            }
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetChildren(), child, 502, (char)480);
        }

        public void RemoveChildAt(int index)
        {
            CountResetter.RemoveFromList<object, System.Collections.ArrayList>(GetChildren(), index, 0, 7);
        }

        public void ClearChildren()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(GetChildren(), 247, 208);
        }

        public void WriteTo(string indent, TextBuilder builder, bool pretty)
        {
            bool hasChildren = GetChildren().GetCount() > 0;
            // Line breaks are "\r\n" only in pretty mode; compact output has none.
            string newLine = pretty ? "\r\n" : "";
            // Nothing goes before the first output, so the root does not start with a line break.
            if (builder.Length > 0)
            {
                builder.Append(newLine);
            }
            // An unnamed element without children is written as a bare value, wrapped in quotes
            // only when its kind is Empty.
            if (!hasChildren && StringUtil.aR(GetName()))
            {
                builder.Append(indent);
                if (GetKind() == Empty)
                {
                    builder.Append("\"");
                }
                builder.Append(GetRawValue());
                if (GetKind() == Empty)
                {
                    builder.Append("\"");
                }
            }
            else
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetName(), "Row", 145, 236))
                {
                    // For a Row, the opening bracket depends on its first child: another Row means
                    // an array; otherwise kind Object means an object.
                    if (hasChildren && MelmeTro.unauth_rst.StringsEqual<string, string>(GetChild(0).GetName(), "Row", 437, 456))
                    {
                        builder.Append(indent).Append("[");
                    }
                    else if (GetKind() == Object)
                    {
                        builder.Append(indent).Append("{");
                    }
                    else if (pretty)
                    {
                        // In pretty mode a Row without brackets removes the last two characters,
                        // which are the "\r\n" appended above when the builder had text. It also
                        // shortens its indent by two so its children line up one level higher.
                        indent = ByteConverter.SubstringFrom(indent, 2);
                        builder.SetLength(builder.Length - 2);
                    }
                }
                else
                {
                    // A key is only written when the builder already has text, so the root element
                    // gets no key; the name "~empty~" gives an empty key "".
                    if (builder.Length > 0)
                    {
                        builder.Append(indent).Append("\"");
                        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(GetName(), "~empty~", 501, 392))
                        {
                            builder.Append(GetName());
                        }
                        builder.Append("\":");
                        if (pretty)
                        {
                            builder.Append(" ");
                        }
                    }
                    // An array is opened when the element is an Array for whose raw value
                    // StringUtil.aR holds, or when it is not an Object and its first child is a
                    // Row. An object is opened when the element is an Object whose raw value is aR
                    // or does not start with '{', or when it has children.
                    if (GetKind() == Array && StringUtil.aR(rawValue) || (GetKind() != Object && hasChildren && MelmeTro.unauth_rst.StringsEqual<string, string>(GetChild(0).GetName(), "Row", 199, 186)))
                    {
                        builder.Append("[");
                    }
                    else if (GetKind() == Object && (StringUtil.aR(GetRawValue()) || ResponseState.FindCharIndex<string>(GetRawValue(), '{', '\u0141', '\u017D') != 0) || hasChildren)
                    {
                        builder.Append("{");
                    }
                }
                // A leaf writes its value if the value is not null, then closes a bracket it
                // opened. An Object raw value that already ends in '}' supplies its own brace. For
                // example, the raw value {"a":1} gets neither an extra '{' nor an extra '}'.
                if (!hasChildren)
                {
                    if (rawValue != null)
                    {
                        builder.Append(GetQuotedValue());
                    }
                    if (GetKind() == Array && StringUtil.aR(rawValue))
                    {
                        builder.Append("]");
                    }
                    else if (GetKind() == Object && (StringUtil.aR(GetRawValue()) || MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(GetRawValue(), '}', 184, 132) != ValueHelper.MeasureStringLength<string>(GetRawValue(), 115, 102) - 1))
                    {
                        builder.Append("}");
                    }
                    return;
                }
                // Children are separated by commas; in pretty mode each child is indented two
                // spaces deeper than its parent.
                for (int i = 0; i < GetChildren().GetCount(); i++)
                {
                    if (i > 0)
                    {
                        builder.Append(",");
                    }
                    if (pretty)
                    {
                        GetChild(i).WriteTo(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(indent, "  ", 874, '\u0353'), builder, pretty);
                    }
                    else
                    {
                        GetChild(i).WriteTo("", builder, pretty);
                    }
                }
                // The closing brackets use the same tests as the opening ones, so every bracket
                // written above is matched here.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetName(), "Row", 929, 988))
                {
                    if (hasChildren && MelmeTro.unauth_rst.StringsEqual<string, string>(GetChild(0).GetName(), "Row", 204, 177))
                    {
                        builder.Append(newLine).Append(indent).Append("]");
                    }
                    else if (GetKind() == Object)
                    {
                        builder.Append(newLine).Append(indent).Append("}");
                    }
                }
                else if (GetKind() == Array && StringUtil.aR(rawValue) || (GetKind() != Object && hasChildren && MelmeTro.unauth_rst.StringsEqual<string, string>(GetChild(0).GetName(), "Row", 189, 192)))
                {
                    builder.Append(newLine).Append(indent).Append("]");
                }
                else if (GetKind() == Object || hasChildren)
                {
                    builder.Append(newLine).Append(indent).Append("}");
                }
            }
        }

        public static int Empty = 0;
        public static int Text = 1;
        public static int Number = 2;
        public static int Boolean = 3;
        public static int Object = 4;
        public static int Array = 5;
    }

}
