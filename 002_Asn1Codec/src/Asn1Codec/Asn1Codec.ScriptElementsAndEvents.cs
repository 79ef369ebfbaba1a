using System;

namespace Asn1Codec
{
internal sealed class JsonWriter4
    {
        public JsonWriter4 BeginObject()
        {
            // A comma is written only when a value already precedes this one in the current
            // container; opening a container clears the flag so its first member gets no comma.
            if (needsSeparator) this.builder.Append(',');
            this.builder.Append('{');
            needsSeparator = false;
            return this;
        }
        public JsonWriter4 EndObject()
        {
            this.builder.Append('}');
            // Closing a container marks it as a completed value, so the next sibling gets a
            // leading comma.
            needsSeparator = true;
            return this as JsonWriter4;
        }
        public JsonWriter4 BeginArray()
        {
            if (needsSeparator) this.builder.Append(',');
            this.builder.Append('[');
            needsSeparator = false;
            return this;
        }
        public JsonWriter4 EndArray()
        {
            this.builder.Append(']');
            needsSeparator = true;
            return this;
        }
        public JsonWriter4 WriteValue(string c)
        {
            return this.AppendValue(c, true);
        }
        public JsonWriter4 AppendValue(string c, bool d)
        {
            if (needsSeparator) this.builder.Append(',');
            this.builder.Append(d ? StringUtil.ae(c) : c);
            needsSeparator = true;
            return this;
        }
        public JsonWriter4 WriteProperty(string c, string d)
        {
            return this.WritePropertyValue(c, d, true);
        }
        public JsonWriter4 WritePropertyValue(string c, string d, bool f)
        {
            return this.WriteName(c).WriteString(d, f);
        }
        /// <summary>
        /// The name clears the separator flag so the value that follows is written right after the
        /// colon without a comma.
        /// </summary>
        public JsonWriter4 WriteName(string c)
        {
            if (needsSeparator) this.builder.Append(',');
            needsSeparator = false;
            this.builder.Append(StringUtil.ae(c));
            this.builder.Append(':');
            return this;
        }
        /// <summary>
        /// No comma logic here: this is meant to follow WriteName directly. A null value is written
        /// as the bare literal null, whether or not quoting was asked.
        /// </summary>
        public JsonWriter4 WriteString(string c, bool d)
        {
            if (c == null) {
                this.builder.Append("null");
            } else {
                this.builder.Append(d ? Quote(c) : c);
            }
            needsSeparator = true;
            return this;
        }
        public JsonWriter4 WriteRaw(string c)
        {
            if (needsSeparator) this.builder.Append(',');
            needsSeparator = false;
            // The separator is cleared and then set again, so the net effect is the same as
            // AppendValue with quoting turned off.
            this.builder.Append(c);                                // This value is unqouted and unencoded
            needsSeparator = true;
            return (JsonWriter4)this;
        }
        /// <summary>
        /// Reset clears both the text and the separator flag so the writer can be reused from an
        /// empty state.
        /// </summary>
        public JsonWriter4 Reset()
        {
            needsSeparator = false;
            this.builder.SetLength(0);
            return this;
        }
        public override string ToString()
        {
            return ValueHelper2.ConvertToString<object>(this.builder, 'ɥ', 582);
        }
        /// <summary>
        /// Null becomes the bare null literal and an empty string becomes two quote characters;
        /// anything else goes through the string encoder.
        /// </summary>
        private static string Quote(string c)
        {
            if (c == null) {
                return "null";
            } else if (ValueHelper.MeasureStringLength<string>(c, 763, 750) <= 0) {
                return "\"\"";
            } else {
                return StringUtil.ae(c);
            }
        }
        private bool needsSeparator = false;
        private TextBuilder builder = new TextBuilder();
    }
internal sealed class ThrowElement : ElementBase
    {
        void ElementBase.Compile(CodeBuilder c) { this.Accept(c); }
        private PathNode2 node;
        /// <summary>
        /// Auto layout lets the runtime order the three fields, so this struct must not be passed
        /// to native code that expects a fixed layout.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ZuTriple {
          internal FormatParser First;
          internal FormatParser Second;
          internal FormatParser Third;
        }

        // mirorel:throw is a simulation of the language keyword throw, however write in the context of a mirorel script, class MIRORELException would be thrown.
        //attr declaration for this keyword
        private ZuTriple parts;
        /// <summary>
        /// Attribute names are matched by exact name for code and by prefix for the others, so
        /// desc, description, mes and message all set the message; any other attribute is a syntax
        /// error.
        /// </summary>
        public ThrowElement(PathNode2 c)
        {
            node = c;
            int d = 0;
            // Find out the attributes and keep a reference.
            for(object e = node.conditions.CreateCursor(); (e as ArrayListEnumerator).HasNext(); d++) {
                SettingEntry f = (SettingEntry)(e as ArrayListEnumerator).Next();
                System.IConvertible h = f.GetKey() as System.IConvertible;
                System.Collections.IEnumerable j = f.GetValue() as System.Collections.IEnumerable;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)h, "code", 906, 1015)) {
                    this.parts.First = new FormatParser(j as string, this.node);
                } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(h as string, "desc", 766, 726) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((object)h as string, "mes", 509, 469)) {
                    this.parts.Second = new FormatParser(j as string, this.node);
                } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((object)h as string, "details", 796, 820)) {
                    this.parts.Third = new FormatParser(j as string , this.node);
                } else {
                    throw new SourceSyntaxException("mirorel:throw", MessageFormatter.y<string, string, string>("Unknown attribute ", (string)h, ".", '\u0013', 63), this.node);
                }
            }
            // handle missing attributes
            if (parts.First == null)
                throw new SourceSyntaxException("mirorel:throw", "Attribute code must be specified.", this.node);
            if (this.parts.Second == null) {
                this.parts.Second = new FormatParser("", this.node);
            }
            if (this.parts.Third == null) {
                this.parts.Third = new FormatParser("", this.node);
            }
        }
        /// <summary>
        ///  Execute the action.
        /// </summary>
        public void Execute(RequestContext c)
        {
            c.NotifyExecutor();
            c.SetDepth(this.node.flags);
            Throw(this, c);
        }
        public static void Throw(ThrowElement c, RequestContext d)
        {
            // The rendered code and message become the exception's code and message, and the
            // rendered details are attached before it is thrown.
            SourceSyntaxException e = new SourceSyntaxException(c.parts.First.Render(d), c.parts.Second.Render(d), c.node);
            AsnIntegerEncoder.a<MelmeTro.MIRORELException, string>(e, c.parts.Third.Render(d), 1010, 907);
            throw e;
        }
        /// <summary>
        /// Constructor used when deserialization is not needed but the action is still required.
        /// </summary>
        public ThrowElement(string c, string d, string e)
        {
            if (c != null)
            {
                this.parts.First = new FormatParser(c, null);
            }
            if (d != null)
            {
                this.parts.Second = new FormatParser(d, null);
            }
            if (e != null)
            {
                this.parts.Third = new FormatParser(e, null);
            }
        }
        /// <summary>
        /// Execute the transpiling for this keyword.
        /// </summary>
        public void Accept(CodeBuilder c)
        {
            if (c is DefaultCodeBuilder)
            {
                this.WriteCode((DefaultCodeBuilder)c);
            }
            else
            {
                c.ThrowUnsupported("mirorel:throw");
            }
        }
        private void WriteCode(DefaultCodeBuilder c)
        {
            if (this.node != null) c.WriteCommentFor(this.node).NewLine();
            c.Write("MIRORELThrowKeyWord.Exec(");
            c.WriteConstructorCall("MIRORELThrowKeyWord", new object[] {parts.First , parts.Second , parts.Third }).Write(", ");
            c.WriteContextVariable().Write(")").EndStatement();
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ThrowBuffer
        {
            internal TypedStack<MelmeTro.MIRORELItem> items;
        }
    }
    internal sealed partial class TryElement : ElementBase, IConditional
    {
        void IConditional.Apply(PathNode2 c) { this.AddChild(c); }
        void ElementBase.Compile(CodeBuilder c) { this.Accept(c); }
        private ObjectStack2 catches;
        private PathNode2 node;
        private FinallyStatement finallyBlock = null;
        /// <summary>
        /// Constructor
        /// </summary>
        public TryElement(PathNode2 c)
        {
            node = c;
            catches = new ObjectStack2();
            // mirorel:try accepts no attributes at all; any attribute is a syntax error.
            if (c.conditions != null && c.conditions.GetCount() != 0)
            {
                throw new SourceSyntaxException("mirorel:try", "mirorel:try should not have any attributes.", node);
            }
        }
        /// <summary>
        /// Execute the action.
        /// </summary>
        public void Execute(RequestContext c)
        {
            c.NotifyExecutor();
            c.SetDepth(node.flags);
            // execute block
            try
            {
                // Catch and finally children were removed from the node in AddChild, so this loop
                // runs only the try body.
                System.Collections.ArrayList d = node.GetDescendants();
                object e, f, h;
                for (e = (d as ObjectStack2).CreateCursor(); (e as ArrayListEnumerator).HasNext(); )
                {
                    f = (PathNode2)((ArrayListEnumerator)e).Next();
                    h = (ElementBase)(f as PathNode2).tag;
                    if ((ElementBase)h != null) {
                        (h as ElementBase).Execute(c);
                    }
                }
            }
            catch (MelmeTro.MIRORELException j)
            {
                HandleCatch(j, c);
            }
            catch (System.Exception k)
            {
                // Non-script exceptions are wrapped with the code system so catch blocks see every
                // failure as an MIRORELException.
                MelmeTro.MIRORELException l = new MelmeTro.MIRORELException("system", MimeCodecException.GetExceptionText(k as System.Exception));
                HandleCatch(l, c);
            }
            finally
            {
                // The finally block runs after catch handling, including when HandleCatch
                // rethrows.
                if (finallyBlock != null) finallyBlock.ExecuteChildren(c);
            }
        }
        /// <summary>
        /// handle any exception by going through all mirorel:catch sections.
        /// </summary>
        private void HandleCatch(MelmeTro.MIRORELException c, RequestContext d)
        {
            bool e = false;
            // Catch blocks are tried in the order they were added; the first one that reports the
            // exception as caught stops the search.
            for (int f = 0; f < catches.GetCount(); f++)
            {
                ElementBase h = (CatchStatement)catches.GetAt(f);
                (h as CatchStatement).SetException(c);
                ((CatchStatement)h).Execute(d);
                if (e = (h as CatchStatement).IsCaught()) {
                    break;
                }
            }
            // If no catch block takes the exception, the same exception object is rethrown to the
            // enclosing script.
            if (!e) throw c;
        }
        /// <summary>
        /// This function should immediatly fail on the following condition :
        /// The child block is mirorel:finally and the current block is already containing a mirorel:finally block.
        /// </summary>
        public void AddChild(PathNode2 c)
        {
            // Catch and finally children are detached from the node so they are not run as part of
            // the try body.
            if (c.tag is CatchStatement) {
                node.RemoveChild(c);
                catches.Push(c.tag);
            } else if (c.tag is FinallyStatement)
            {
                if (finallyBlock == null)
                {
                    finallyBlock = (FinallyStatement)c.tag;
                }
                else
                {
                    // A second mirorel:finally in the same try is a syntax error; only the first is
                    // kept.
                    throw new SourceSyntaxException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", node);
                }
                node.RemoveChild(c);
            }
        }
        /// <summary>
        /// Execute the block transpiling processing. First execute the try block then come the catch blocks and finally the 
        /// finally block. 
        /// </summary>
        public void Accept(CodeBuilder c)
        {
            if (c is DefaultCodeBuilder)
            {
                this.WriteCode((DefaultCodeBuilder)c);
            }
            else
            {
                c.ThrowUnsupported("mirorel:try");
            }
        }
        private void WriteCode(DefaultCodeBuilder c)
        {
            c.WriteComment("mirorel:try").NewLine();
            c.Write("try {").NewLine().Indent();
			System.Collections.ArrayList d = node.GetDescendants();
            for(object e = (d as ObjectStack2).CreateCursor(); (e as ArrayListEnumerator).HasNext(); ) {
                object f = (PathNode2)(e as ArrayListEnumerator).Next();
                object h = (ElementBase)(f as PathNode2).tag;
                if ((h as ElementBase) != null) {
                    (h as ElementBase).Compile(c);
                }
            }
            // The emitted Java mirrors Execute: a non-MIRORELException is wrapped with the code
            // system, and it is rethrown when no catch block sets caughtEx.
            c.Outdent().Write("} catch(Exception ex) {").NewLine().Indent();
            System.ICloneable j = c.DeclareVariable("exr");
            c.Write(MessageFormatter.y<string, string, string>("MIRORELException ", (object)j as string, " = null", 'ˤ', 712)).EndStatement();
            c.Write(MessageFormatter.y<string, string, string>("if (ex instanceof MIRORELException) ", (string)j, " = (MIRORELException) ex", '(', 4)).EndStatement();
            c.Write(MessageFormatter.y<string, string, string>("else ", (string)j, " = new MIRORELException(\"system\",CoreException.getExceptionMessage(ex))", '\u038B', 935)).EndStatement().NewLine();
            c.Write("boolean ").Write(c.DeclareVariable("caughtEx")).Write(" = false").EndStatement();
            if (catches.GetCount() > 0)
            {
                for (int k = 0; k < catches.GetCount(); k++)
                {
                    ElementBase l = (CatchStatement)catches.GetAt(k);
                    (l as CatchStatement).Compile(c);
                }
            }
            c.Write("if(!").Write(c.GetVariable("caughtEx")).Write(") throw ").Write(c.GetVariable("exr")).EndStatement();
            // The temporary names are released only after the rethrow line that uses them has been
            // written.
            c.ReleaseVariable("caughtEx");
            c.ReleaseVariable("exr");
            c.Outdent().Write("} finally {").NewLine().Indent();
            if (finallyBlock != null)
            {
                finallyBlock.WriteChildren(c);
            }
            c.Outdent().Write("}").NewLine();
        }
    }
internal sealed class UnsetElement : ElementBase
    {
        void ElementBase.Compile(CodeBuilder d) { this.Accept(d); }
        private FormatParser item;
        private FormatParser ns;
        private FeedWriterBase.ReaderContext context = new FeedWriterBase.ReaderContext();
        /// <summary>
        /// Constructor: check if the parameters are valid.
        /// </summary>
        public UnsetElement(PathNode2 d)
        {
            context.Target = d;
            int f = 0;
            for (object e = context.Target.conditions.CreateCursor(); (e as ArrayListEnumerator).HasNext(); f++) {
                SettingEntry h = (SettingEntry)(e as ArrayListEnumerator).Next();
                System.IComparable k = h.GetKey();
                System.IComparable j = h.GetValue();
                if (ByteConverter.EqualsOrdinalIgnoreCase((string)k, "item")) {
                    this.item = new FormatParser((string)j, this.context.Target);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(k as string, "attr")) {
                    context.Source = new FormatParser((string)j, this.context.Target);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(k as string, "ns")) {
                    ns = new FormatParser((string)j, this.context.Target);
                } else {
                    throw new SourceSyntaxException("mirorel:unset", MessageFormatter.y<string, string, string>("Unknown attribute \"", (string)k, "\".", '̄', 808), this.context.Target);
                }
            }
        }
        /// <summary>
        /// Execute the action.
        /// </summary>
        public void Execute(RequestContext d)
        {
            d.NotifyExecutor();
            d.SetDepth(this.context.Target.flags);
            ApplyUnset(this, d);
        }
        public static void ApplyUnset(UnsetElement d, RequestContext f)
        {
            object h = null;
            System.ICloneable j = null;
            if (d.item != null)
            {
                h = f.FindItem(d.item.Render(f));
            }
            else
            {
                // Without an item attribute, the unset applies to the current source item.
                h = f.PeekSource();
            }
            if (d.context.Source != null)
            {
                j = d.context.Source.Render(f);
                // An attr value of the form item.attr names both the item and the attribute; the
                // part before the first dot overrides the item chosen above. For example, a.b
                // targets attribute b of item a.
                int k = ResponseState.FindCharIndex<string>((string)j, '.', '͑', 'ͭ');
                if (k != -1)
                {
                    h = f.FindItem(ByteConverter.Substring(j as string, 0, k));
                    j = ByteConverter.SubstringFrom(j as string, k + 1);
                }
            }
            if (d.ns != null)
            {
                object l = new XmlNamespaceDeclaration(d.ns.Render(f));
                // A declaration that parsed removes the rendered namespace prefix and URI from the
                // target item, when there is one, before any attribute is removed.
                if ((l as XmlNamespaceDeclaration).Prefix != null)
                {
                    if (h as FeedElement != null)
                    {
                        (h as FeedElement).RemoveAttributeEntry((l as XmlNamespaceDeclaration).Prefix, (l as XmlNamespaceDeclaration).NamespaceUri);
                    }
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:unset", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Invalid namespace declaration: ", d.ns.Render(f), 415, 'Ʀ'), d.context.Target);
                }
            }
            if (h as FeedElement != null)
            {
                // When an attribute name is present, only that attribute is removed and the item
                // itself stays.
                if ((string)j != null)
                {
                    (h as FeedElement).RemoveAttribute(j as string);
                }
                else if (d.item != null)
                {
                    // Whole items whose names start with an underscore cannot be deleted; only
                    // their attributes can be removed through attr.
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(d.item.Render(f), "_", 352, 328))
                    {
                        throw new SourceSyntaxException("mirorel:unset", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("You cannot delete an item whose name start with _ :", d.item.Render(f), 103, '^'), d.context.Target);
                    } else {
                        f.DeleteItem(d.item.Render(f));
                    }
                }
            }
        }
        /// <summary>
        /// Constructor used when deserialization is not needed but the action is still required.
        /// </summary>
        public UnsetElement(string d, string f, string h)
        {
            if (d != null)
            {
                this.item = new FormatParser(d, null);
            }
            if (f != null)
            {
                context.Source = new FormatParser(f, null);
            }
            if (h != null)
            {
                ns = new FormatParser(h, null);
            }
        }
        /// <summary>
        /// Execute the transpiling for this keyword.
        /// </summary>
        public void Accept(CodeBuilder d)
        {
            if (d is DefaultCodeBuilder )
            {
                this.WriteCode((DefaultCodeBuilder)d);
            }
            else
            {
                d.ThrowUnsupported("mirorel:unset");
            }
        }
        private void WriteCode(DefaultCodeBuilder d)
        {
            if (context.Target != null) d.WriteCommentFor(context.Target).NewLine();
            d.Write("MIRORELUnsetKeyWord.Exec(");
            d.WriteConstructorCall("MIRORELUnsetKeyWord", new object[] {
            item , context.Source , ns
        }).Write(", ");
            d.WriteContextVariable().Write(")").EndStatement();
        }
    }
internal sealed class ValidateElement : ElementBase
    {
        void ElementBase.Compile(CodeBuilder c) { this.Accept(c); }
        protected internal PathNode2 context;
        protected internal FormatParser itemName = null;
        protected internal FormatParser attrName = null;
        protected internal FormatParser codeAttr = null;
        protected internal FormatParser messageAttr = null;
        /// <summary>
        /// Instantiates a ValidateElement.
        /// </summary>
        public ValidateElement(PathNode2 c)
        {
            this.context = c;
            for(object d = this.context.conditions.CreateCursor(); (d as ArrayListEnumerator).HasNext(); ) {
                SettingEntry e = (SettingEntry)((ArrayListEnumerator)d).Next();
                System.Collections.IEnumerable f = e.GetKey();
                System.ICloneable h = e.GetValue();
                // Only the path part of each attribute name is compared, and attr, desc and mes
                // match by prefix, so longer spellings are also accepted.
                f = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)f, 1003, 988);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)f, "item", 539, 614))
                {
                    this.itemName = new FormatParser((string)h, this.context);
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)f, "attr", 773, 813))
                {
                    attrName = new FormatParser((string)h, this.context);
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>((object)f as string, "code", 799, 866))
                {
                    this.codeAttr = new FormatParser((object)h as string, this.context);
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)f, "desc", 666, 690) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((object)f as string, "mes", 723, 763))
                {
                    messageAttr = new FormatParser((object)h as string, this.context);
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:validate", MessageFormatter.y<string, string, string>("Unknown attribute ", (object)f as string, ".", 'Ê', 230), this.context);
                }
            }
            // At least one of item or attr is required; code and message are optional.
            if (attrName == null && this.itemName == null)
            {
                throw new SourceSyntaxException("mirorel:validate", "Attribute 'item' or 'attr' must be specified for mirorel:validate.", this.context);
            }
        }
        /// <summary>
        /// Execute the action.
        /// </summary>
        public void Execute(RequestContext c)
        {
            c.NotifyExecutor();
            c.SetDepth(this.context.flags);
            Validate(this, c);
        }
        public static void Validate(ValidateElement c, RequestContext d)
        {
            bool e = true;
            System.Collections.IEnumerable f = "";
            System.IComparable h = "";
            object j = null;
            if (c.itemName != null)
            {
                h = c.itemName.Render(d);
                j = d.FindItem((string)h);
            }
            if (c.attrName != null)
            {
                f = c.attrName.Render(d);
                int k = ResponseState.FindCharIndex<string>((object)f as string, '.', '͇', 'ͻ');
                // As with mirorel:unset, item.attr in attr names both the item and the attribute and
                // overrides the item attribute.
                if (k >= 0)
                {
                    h = ByteConverter.Substring((object)f as string, 0, k);
                    j = d.FindItem((string)h);
                    f = ByteConverter.SubstringFrom((string)f, k + 1);
                }
                else if (c.itemName == null)
                {
                    // A plain attr name with no item falls back to the current result item.
                    j = d.PeekResultItem();
                }
            }
            // validate following rules where e determines if the whole thing failed
            if (e && !(j as FeedElement != null))
            { // if e is false stop here, AND if item is not a ZNode
                e = false;    // then fails
            }
            if (e && !Utilities2.IsEmpty((object)f as string))
            { // if e is false stop here, AND there was original an attr
                if (e && !((j as FeedElement).CountValues((string)f) > 0))
                { // if e is false stop here, AND attr does not exist
                    e = false; // then fails
                }
                if (e) { // if e is false stop here
                    e = !Utilities2.IsEmpty((j as FeedElement).GetValue((string)f)); // if there IS an original attr, then this becomes true and validation passed
                }
            }
            if (e == false) {
                System.IComparable k = "mirorel:validate", l;
                if (c.codeAttr != null) {
                    k = c.codeAttr.Render(d);
                }
                // The default message names the attribute when one was given, otherwise the item,
                // for example "The id setting is required."; the message attribute replaces this
                // whole text and code replaces the default code mirorel:validate.
                l = "The ";
                if (Utilities2.IsEmpty((object)f as string)) {
                    l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)l, (object)h as string, 953, '\u0380');
                } else {
                    l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)l, (object)f as string, 731, 'ˢ');
                }
                l = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)l, " setting is required.", 445, 'Ƅ');
                if (c.messageAttr != null) {
                    l = c.messageAttr.Render(d);
                }
                throw new SourceSyntaxException((string)k, (object)l as string, c.context);
            }
        }
        /// <summary>
        /// Constructor used when deserialization is not needed but the action is required (for scripts).
        /// </summary>
        public ValidateElement(string c, string d, string e, string f)
        {
            if (c != null)
            {
                this.itemName = new FormatParser(c, null);
            }
            if (d != null)
            {
                attrName = new FormatParser(d, null);
            }
            if (e != null)
            {
                this.codeAttr = new FormatParser(e, null);
            }
            if (f != null)
            {
                messageAttr = new FormatParser(f, null);
            }
        }
        /// <summary>
        /// Execute the transpiling for this keyword.
        /// </summary>
        public void Accept(CodeBuilder c)
        {
            if (c is DefaultCodeBuilder )
            {
                this.WriteCode((DefaultCodeBuilder)c);
            }
            else
            {
                c.ThrowUnsupported("mirorel:validate");
            }
        }
        private void WriteCode(DefaultCodeBuilder c)
        {
            if (context != null) c.WriteCommentFor(context).NewLine();
            c.Write("MIRORELValidateKeyWord.Exec(");
            c.WriteConstructorCall("MIRORELValidateKeyWord", new object[] {
            this.itemName , attrName , this.codeAttr , messageAttr
        }).Write(", ");
            c.WriteContextVariable().Write(")").EndStatement();
        }
    }
internal sealed class EventWorker
    {
        private MirorelRequestHandler handler;
        public bool stopRequested;
        private SmimeMessage.StateHolder state;
        public EventWorker(MirorelRequestHandler c, ObjectStack2 e)
        {
            state = new SmimeMessage.StateHolder();
            this.state.State = (ObjectStack2)(object)null;
            this.stopRequested = false;
            this.handler = c;
            this.state.State = (object)e as ObjectStack2;
        }
        /// <summary>
        /// Execute background task
        /// handle all queued events
        /// </summary>    
        public void ProcessQueue()
        {
            // The worker exits after 20 consecutive passes that find the queue empty; any dequeued
            // event resets the count to zero, so a busy queue keeps the thread alive until Stop
            // sets stopRequested.
            for(int e = 0; !this.stopRequested && e < 20; ) {
                object c = null;
                // While the handler has no request handle yet, the worker sleeps and retries
                // without touching the queue or the idle count, so events posted early wait rather
                // than being dropped.
                if (this.handler.GetRequestHandle() == null) {
                    try {
                        MelmeTro.Formatters.degrees.DelayWithState(500, 18, 'r');
                    } catch (System.Exception j) {
                        // A failure while sleeping ends the worker; Enqueue starts a new thread on
                        // the next post when this one is no longer running.
                        break;
                    }
                    continue;
                }
                // The queue list itself is the lock object, shared with EventDispatcher, which
                // locks the same list when adding events.
                lock (this.state.State) {
                    if (state.State.GetCount() > 0) {
                        // Events are taken from the front, so scripts run in the order they were
                        // posted.
                        c = state.State.ReadAt(0) as QueuedEvent;
                        state.State.DeleteAt(0);
                    } else {
                        e++;
                        ArrayCopyHelper.B(state.State, 100);
                    }
                    ArrayCopyHelper.N(state.State);
                }
                if (!(c as QueuedEvent != null)) {
                    continue;
                }
                // Each dispatched event resets the idle count, so the 20-pass limit only counts
                // consecutive empty passes.
                e = 0;
                // Each event runs in a fresh context created from the handler; null data,
                // arguments or options are passed as null rather than wrapped in an AttributeItem.
                try {
                    this.handler.CreateContext(null, null, null).Call((c as QueuedEvent).scriptName, (c as QueuedEvent).eventData == null ? null : new AttributeItem(((QueuedEvent)c).eventData), (c as QueuedEvent).callback, (c as QueuedEvent).arguments == null ? null : new AttributeItem((c as QueuedEvent).arguments), (c as QueuedEvent).options == null ? null : new AttributeItem((c as QueuedEvent).options));
                } catch (System.Exception n) {
                    // No error event is queued when no logging script is set, or when the failing
                    // script has the same path part as the logging script, so a failing logger
                    // cannot feed itself an endless stream of errors.
                    if (!(StringUtil.aR(MirorelRequestHandler.LogOperation) || MelmeTro.unauth_rst.StringsEqual<string , string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((c as QueuedEvent).scriptName, 565, 514), MelmeTro.includes.infoModal_rst.GetPathPart<string>(MirorelRequestHandler.LogOperation, 507, 460), 333, 304))) {
                        FeedElement o = new FeedElement();
                        o.SetAttributeValue("message", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Exception caused when trying to execute the event ", (c as QueuedEvent).scriptName, ".\n", MimeCodecException.GetExceptionText(n as System.Exception), 'X', 113));
                        o.SetAttributeValue("script", (c as QueuedEvent).scriptName);
                        o.SetAttributeValue("type", "error");
                        o.SetAttributeValue("timestamp", DiagnosticLogger.GetTimestamp());
                        // The error report goes back onto this same queue as an ordinary event for
                        // the logging script, with no callback, arguments or options.
                        object p = new QueuedEvent(MirorelRequestHandler.LogOperation, o, null, null, null);
                        lock (this.state.State) {
                            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.State, (QueuedEvent)p, 456, 'Ǟ');
                            ArrayCopyHelper.N(state.State);
                        }
                    }
                }
            }
        }
    }
internal sealed class QueuedEvent
    {
        public FeedElement eventData;
        public FeedElement arguments;
        public FeedElement options;
        public MelmeTro.MIRORELCallback callback;
        public string scriptName = "";
        public QueuedEvent(string d, FeedElement e, MelmeTro.MIRORELCallback f, FeedElement j, FeedElement k)
        {
            eventData = e;
            scriptName = d;
            callback = f;
            arguments = j;
            this.options = k;
        }
    }
internal sealed class EventDispatcher
    {
        private string name;
        public MirorelRequestHandler owner = null;
        private EventWorker worker = null;
        private ObjectStack2 queue = null;
        private System.Threading.Thread thread = null;
        public EventDispatcher(MirorelRequestHandler d)
        {
            owner = d;
            queue = new ObjectStack2();
            worker = new EventWorker(d, this.queue);
        }
        /// <summary>
        /// Stop only raises the flag; the worker finishes the event it is running and exits at the
        /// next loop check.
        /// </summary>
        public void Stop()
        {
            // Written without the queue's lock: Stop also runs from the request handler's finalizer
            // while the runtime shuts down, where waiting for that lock kept the console from
            // exiting after a failed request.
            System.Threading.Volatile.Write(ref this.worker.stopRequested, true);
        }
        public void Post(string d, FeedElement e, MelmeTro.MIRORELCallback f)
        {
            this.Enqueue(d, e, f, null, null);
        }
        public void Enqueue(string d, FeedElement e, MelmeTro.MIRORELCallback f, FeedElement h, FeedElement j)
        {
            // When disabled, events are dropped before any queue or thread work.
            if (Utilities2.IsDisabled()) {
                return;
            }
            try {
                // A null or empty script name, or a dispatcher without an owner, is ignored
                // silently before anything is queued.
                if(d == null || ValueHelper.MeasureStringLength<string>(d, 540, 521) < 1 || this.owner == null) { return; }
                QueuedEvent k = new QueuedEvent(d, e, f, h, j);
                lock (this.queue) {
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.queue, k, 169, '¿');
                    // Start a Background process.
                    if (this.thread == null || !ThreadState.a<System.Threading.Thread>(this.thread, 796, 'ͷ')) {
                        this.thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.worker.ProcessQueue));
                        SignatureInfoBuilder.R<System.Threading.Thread>(this.thread, 149, 196);
                    }
                    ArrayCopyHelper.N(this.queue);
                }
            } catch (System.Exception n) {
                // Failures while queuing are reported through Post to the logging script, with the
                // same guard as the worker so an error for the logging script itself is not
                // re-posted.
                if (!(StringUtil.aR(MirorelRequestHandler.LogOperation) || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 181, 130), MelmeTro.includes.infoModal_rst.GetPathPart<string>(MirorelRequestHandler.LogOperation, 610, 597), 244, 137))) {
                    FeedElement p = new FeedElement();
                    p.SetAttributeValue("message", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Exception caused when trying to execute the event ", d, ".\n", MimeCodecException.GetExceptionText((System.Exception)n), '˦', 719));
                    p.SetAttributeValue("script", d);
                    p.SetAttributeValue("type", "error");
                    p.SetAttributeValue("timestamp", DiagnosticLogger.GetTimestamp());
                    // This recursive Post is bounded: if it fails again, the script name is now
                    // the logging script and the guard above stops further reports.
                    this.Post(MirorelRequestHandler.LogOperation, p, f);
                }
            }
        }
    }
}
