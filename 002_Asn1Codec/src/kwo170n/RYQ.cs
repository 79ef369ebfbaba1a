/*
 * Incremental markup scanner: text chunks are appended to the buffer t, and Scan walks them one
 * character at a time, switching on the state held in hF. It reports text, entities, tags,
 * comments, processing instructions, declarations and marked sections through the virtual hooks at
 * the end, which forward to an optional IXmlParseListener. Scanning may stop at any chunk boundary
 * and resume later, because every pending range is kept as offsets into t. With DOM building on,
 * tags open and close RaF nodes, and XD and XC resolve '/'-separated paths against that tree to
 * pick a selected node. Validation adds tracking of open elements and namespaces.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    internal class RYQ : ComponentCore
    {
        /// <summary>
        /// Public result codes. h, G and b are thrown below for bad indexes or element prefixes,
        /// invalid markup and unmatched paths. The literal codes 201, 203, 205, 206, 210 and 107
        /// thrown in this class have the same values as F, ibc, I, ibd, ibg and ibh.
        /// </summary>
        public const int R = 10000;
        public const int F = 201;
        public const int h = 202;
        public const int ibc = 203;
        public const int G = 204;
        public const int I = 205;
        public const int ibd = 206;
        public const int b = 207;
        public const int ibe = 208;
        public const int ibf = 209;
        public const int ibg = 210;
        public const int ibh = 107;
        public const int ibi = 10201;
        protected internal const int FZ = 0;
        protected internal const int hR = 1;

        /// <summary>
        /// Modes for FlushText. Plain sends the pending run as text. Ignorable sends it as
        /// ignorable whitespace. Before-markup splits trailing whitespace off as ignorable. Line
        /// sends text up to the last non-whitespace character and leaves the rest pending.
        /// </summary>
        private const int FlushPlainText = 0;
        private const int FlushIgnorable = 1;
        private const int FlushBeforeMarkup = 2;
        private const int FlushLine = 3;

        /// <summary>
        /// Scanner states stored in hF; the values are distinct but not contiguous. TextState,
        /// AfterMarkupState and TextEntityState are the states in which Fe and DZ close an open
        /// text run before flushing.
        /// </summary>
        private const int TextState = 0;
        private const int TagNameState = 1;
        private const int TagOpenState = 2;
        private const int InTagState = 3;
        private const int AttributeNameState = 4;
        private const int AfterAttributeNameState = 5;
        private const int BeforeAttributeValueState = 6;
        private const int UnquotedValueState = 7;
        private const int AfterMarkupState = 8;
        private const int SingleQuotedValueState = 11;
        private const int DoubleQuotedValueState = 12;
        private const int EndTagOpenState = 13;
        private const int EndTagNameState = 29;
        private const int TextEntityState = 14;
        private const int UnquotedValueEntityState = 15;
        private const int SingleQuotedValueEntityState = 16;
        private const int DoubleQuotedValueEntityState = 17;
        private const int AfterEndTagState = 18;
        private const int CommentOpenState = 19;
        private const int CommentState = 20;
        private const int CommentDashState = 30;
        private const int CommentEndState = 31;
        private const int ProcessingInstructionState = 21;
        private const int MarkupDeclarationState = 22;
        private const int DeclarationState = 23;
        private const int MarkedSectionContentState = 24;
        private const int MarkedSectionOpenState = 25;
        private const int DeclarationSingleQuoteState = 26;
        private const int DeclarationDoubleQuoteState = 27;
        private const int DeclarationSubsetState = 28;

        /// <summary>
        /// Bit flags of the character class table. A character can carry several: 'A' has
        /// NameStartFlag and NameCharFlag, '-' has only NameCharFlag, and a tab has only
        /// WhitespaceFlag.
        /// </summary>
        private const byte WhitespaceFlag = 1;
        private const byte NameStartFlag = 2;
        private const byte NameCharFlag = 4;

        private const string ScriptTag = "SCRIPT";
        private const string XmlnsPrefix = "xmlns";
        private const string UnbalancedTagMessage = "Unbalanced element tag: ";
        /// <summary>
        /// Matched against a marked section's keyword. Only a section with this keyword adds its
        /// content to the current DOM node's text.
        /// </summary>
        private const string CharacterDataKeyword = "CD" + "ATA";

        /// <summary>
        /// Reads name=value pairs from a processing instruction's text after its first space; see
        /// EmitProcessingInstruction and the static constructor.
        /// </summary>
        private static Rjd AttributePattern;
        /// <summary>
        /// Class table shared by instances. An instance switches to a private copy before it adds
        /// characters, so its additions do not reach this table.
        /// </summary>
        public static byte[] x;
        /// <summary>
        /// Starts as the shared table x and becomes a private copy on the first call to Dn, Dm or
        /// Dp(true). It is indexed directly by the char value, both in Scan and in the Xf, XH and
        /// XO tests.
        /// </summary>
        private byte[] charClasses;
        /// <summary>
        /// Turns name ranges of t into strings through nameTable.r for start tags, attributes and
        /// end tags. Reset replaces it with a new instance.
        /// </summary>
        private Rav nameTable;
        /// <summary>
        /// Name of the tag being read, set by EndTagName. EmptyElement reuses it for the end event,
        /// because a self-closing tag has no second name in t.
        /// </summary>
        private string elementName;
        /// <summary>
        /// Input buffer; every offset field in this class points into it. With CacheContent on,
        /// each chunk is appended whole. Otherwise AppendInput drops the consumed prefix and
        /// rebases the offsets before appending.
        /// </summary>
        protected internal StringBuilder t;
        /// <summary>
        /// Enables open-tag balancing, namespace scopes and xmlns handling. DK(true) turns it on;
        /// DK(false) leaves it as it was.
        /// </summary>
        private bool validate;
        /// <summary>
        /// Names of open elements. EndTagName pushes them and EndElement removes them, both only
        /// under validation. DZ throws code 206 if any remain when the input ends.
        /// </summary>
        protected internal ObjectVector openElementStack;
        /// <summary>
        /// Scope set used by the element and attribute prefix lookups. Under validation, EndTagName
        /// calls namespaceScopes.a(), EndAttribute adds declarations, and EndElement calls
        /// namespaceScopes.L() after reporting the popped prefixes.
        /// </summary>
        private RaS namespaceScopes;
        /// <summary>
        /// Namespace declarations listed for the current tag. XC repoints this field at the
        /// selected node's list, so DB, Yg and YO then describe that node.
        /// </summary>
        protected internal ObjectVector elementNamespaces;
        /// <summary>
        /// When false, declarations still enter namespaceScopes and still update stacked elements,
        /// but are not added to elementNamespaces.
        /// </summary>
        private bool collectNamespaces;
        /// <summary>
        /// When true, XC stores the path returned by the matched node's N() in state.m, instead of
        /// the path it was given.
        /// </summary>
        private bool resolveXPathOnSet;
        /// <summary>
        /// Attributes of the tag being read. When a DOM is built, StartElement hands this list to
        /// the new RaF; it then starts a fresh list unless attributes are streamed. XC repoints it
        /// at the selected node's list, so Z, T, K(int), v(int) and bm then read that node.
        /// </summary>
        protected internal ObjectVector elementAttributes;
        /// <summary>
        /// Innermost open DOM node while parsing. After a complete parse it is left on the root,
        /// because EndElement only moves to a parent that is not null.
        /// </summary>
        protected internal RaF currentDomNode;
        /// <summary>
        /// Node chosen by XC. Most node getters return an empty string or zero while it is null.
        /// </summary>
        protected internal RaF selectedDomNode;
        /// <summary>
        /// One-entry cache for XD. Every call that feeds input clears lastXPath, so paths are
        /// resolved again after new input arrives.
        /// </summary>
        private RaF lastXPathResult;
        private string lastXPath;
        /// <summary>
        /// Set by a SCRIPT start tag and cleared by its end tag. While it is set, a '&lt;' followed
        /// by a start tag name is scanned as text; end tags, comments, declarations and
        /// instructions are still recognized.
        /// </summary>
        private bool inScript;
        /// <summary>
        /// Has three effects. Whitespace-only runs between markup are kept as text. FlushText does
        /// not trim trailing whitespace before markup. EndElement may store whitespace-only element
        /// content.
        /// </summary>
        private bool preserveWhitespace;
        /// <summary>
        /// Index in t of the next character Scan reads. A scan that runs to completion leaves it
        /// equal to the end passed in; hU, K and DH rely on this when they compute the next end.
        /// </summary>
        private int position;
        /// <summary>
        /// End of the last finished token. Emitting that token copies this value to base.hG, which
        /// marks everything before it as consumed for AppendInput and J().
        /// </summary>
        private int tokenEnd;
        /// <summary>
        /// When set, Process and DH call B() after each scanned chunk.
        /// </summary>
        private bool checkPendingException;
        private bool allowLeadingDigit;
        /// <summary>
        /// Sends each ordinary attribute to g(name, value) as it ends, instead of collecting it.
        /// StartElement then keeps the current list rather than replacing it.
        /// </summary>
        private bool streamAttributes;
        /// <summary>
        /// A value of 1 makes ResolveEntity decode entities even when no DOM is built. With any
        /// other value, decoding depends on DOM building alone.
        /// </summary>
        private int entityMode;
        /// <summary>
        /// Set by DetectEncoding, and again by an encoding pair in a processing instruction.
        /// </summary>
        private string detectedEncoding;
        /// <summary>
        /// Holds further switches and offsets used here. Examples are state.v (start of the pending
        /// text run), state.O (end of an entity name), state.K (current attribute name), state.L
        /// (attribute value accumulator) and state.p (listener). The constructor and Reset set
        /// them.
        /// </summary>
        private CryptographyProviderEvents.t state;
        internal int ici;

        /// <summary>
        /// Builds the shared class table. Whitespace covers space, tab, LF, CR and form feed.
        /// Name-start characters follow the XML 1.0 NameStartChar ranges. Name characters add '-',
        /// '.', the digits, U+00B7 and the combining ranges. A code point with no flag ends a name
        /// and cannot open a tag.
        /// </summary>
        static RYQ()
        {
            int i;
            // Group 1 is a run of word characters before '='. Group 2 is an optional opening
            // quote. Group 3 is the value: everything up to the same quote when quoted, or a run
            // of word characters when not. The final \2? consumes the closing quote. Example:
            // encoding="UTF-8" gives the name encoding and the value UTF-8.
            AttributePattern = new Rjd("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
            x = new byte[ComponentCore.b];
            x[32] |= WhitespaceFlag;
            x[9] |= WhitespaceFlag;
            x[10] |= WhitespaceFlag;
            x[13] |= WhitespaceFlag;
            x[12] |= WhitespaceFlag;
            // ':' and '_' start names, as do the letters and the code-point ranges below.
            x[58] |= NameStartFlag | NameCharFlag;
            x[95] |= NameStartFlag | NameCharFlag;
            for (i = 65; i <= 90; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 97; i <= 122; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 192; i <= 214; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 216; i <= 246; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 248; i <= 767; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 880; i <= 893; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 895; i <= 8191; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 8204; i <= 8205; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 8304; i <= 8591; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 11264; i <= 12271; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 12289; i <= 55295; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 63744; i <= 64975; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            for (i = 65008; i <= 65533; i++)
            {
                x[i] |= NameStartFlag | NameCharFlag;
            }
            // Name-only characters can continue a name but cannot start one, unless Dp(true) later
            // gives the digits NameStartFlag.
            x[45] |= NameCharFlag;
            x[46] |= NameCharFlag;
            x[183] |= NameCharFlag;
            for (i = 48; i <= 57; i++)
            {
                x[i] |= NameCharFlag;
            }
            for (i = 768; i <= 879; i++)
            {
                x[i] |= NameCharFlag;
            }
            for (i = 8255; i <= 8256; i++)
            {
                x[i] |= NameCharFlag;
            }
        }

        /// <summary>
        /// Sets the defaults. CacheContent is on, newline flushing (state.S) is on, and both
        /// bad-prefix bits are set (hh = 3). Qualified names are reported (state.g), '&amp;' is
        /// active in text (state.i false), and DOM building and validation are off.
        /// </summary>
        public RYQ(object listener, object context) :
                base(context)
        {
            this.charClasses = x;
            this.hF = 0;
            this.nameTable = null;
            this.elementName = null;
            this.state.K = null;
            this.t = null;
            this.validate = false;
            this.state.x = false;
            this.state.q = true;
            this.state.h = false;
            this.openElementStack = null;
            this.elementNamespaces = null;
            this.collectNamespaces = true;
            this.state.m = "";
            this.resolveXPathOnSet = true;
            this.elementAttributes = null;
            this.currentDomNode = null;
            this.selectedDomNode = null;
            this.hh = 3;
            this.state.S = true;
            this.inScript = false;
            this.preserveWhitespace = false;
            this.state.R = false;
            this.position = 0;
            this.state.L = new Riw();
            this.state.n = false;
            this.state.p = null;
            this.checkPendingException = true;
            this.allowLeadingDigit = false;
            this.state.i = false;
            this.state.g = true;
            this.state.B = false;
            this.streamAttributes = false;
            this.entityMode = 0;
            this.detectedEncoding = "";
            this.state.u = new Stack<Rad>();
            // Only an IXmlParseListener is kept. Any other object leaves state.p null, and every
            // hook below then does nothing.
            if (listener is IXmlParseListener)
            {
                this.state.p = (IXmlParseListener)listener;
            }

            // Initialize creates the lists and the scope set, then calls Reset. Reset clears them
            // and allocates t and the name table; both are null until then.
            this.Initialize();
        }

        /// <summary>
        /// Drops the references to the buffer, the lists, the scopes and the DOM nodes, then lets
        /// the base class finish.
        /// </summary>
        public override void GV(bool disposing)
        {
            this.openElementStack = null;
            this.namespaceScopes = null;
            this.elementAttributes = null;
            this.elementNamespaces = null;
            this.nameTable = null;
            this.currentDomNode = null;
            this.selectedDomNode = null;
            this.t = null;
            base.GV(disposing);
        }

        /// <summary>
        /// Replaces the listener only when the argument implements IXmlParseListener. Null or any
        /// other value keeps the current listener.
        /// </summary>
        public void y(object listener)
        {
            if (listener is IXmlParseListener)
            {
                this.state.p = (IXmlParseListener)listener;
            }
        }

        /// <summary>
        /// Reads or writes named options. In each branch, option.a() selects the form that returns
        /// a string built from the current value. Otherwise option.B() or option.C() supplies the
        /// new value, and the method returns an empty string. Names not handled here go to base.dx.
        /// </summary>
        protected internal override string dx(RTZ option)
        {
            if (option.y("IgnoreBadAttributePrefixes"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.f(), 'Ι', 'Ϧ');
                }

                this.B(option.B());
            }
            else if (option.y("IgnoreBadElementPrefixes"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.X(), '̟', '͠');
                }

                this.a(option.B());
            }
            else if (option.y("CacheContent"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.bf(), 'ˠ', 'ʟ');
                }

                this.Du(option.B());
            }
            else if (option.y("HTMLComments"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.state.h, 'Τ', 'ϛ');
                }

                this.state.h = option.B();
            }
            else if (option.y("ResolveXPathOnSet"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.resolveXPathOnSet, '¿', 'À');
                }

                this.resolveXPathOnSet = option.B();
            }
            else if (option.y("CustomNamespace"))
            {
                if (option.a())
                {
                    return "";
                }

                this.u(option.C());
            }
            else if (option.y("PreserveWhitespace"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.preserveWhitespace, 'ǚ', 'ƥ');
                }

                this.preserveWhitespace = option.B();
            }
            else if (option.y("ErrorOnEmptyAttr"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.state.R, 'ʈ', '˷');
                }

                this.state.R = option.B();
            }
            else if (option.y("HasXPath") && !option.a())
            {
                // HasXPath is answered only when option.a() is false, by testing option.C() as a
                // path. With a() true, the name matches no later branch and reaches base.dx.
                return ConcatProxy.K<object, object>("", (object)this.Xy(option.C()), 'ʼ', '˃');
            }
            else if (option.y("CheckPendingException"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.checkPendingException, 'Ȟ', 'ɡ');
                }

                this.checkPendingException = option.B();
            }
            else if (option.y("AllowLeadingDigit"))
            {
                if (option.a())
                {
                    return ConcatProxy.K<object, object>("", (object)this.Ym(), '\u008F', 'ð');
                }

                this.Dp(option.B());
            }
            else
            {
                // XContents and RawText are answered only when option.a() is true; otherwise they
                // reach base.dx.
                if (option.y("XContents") && option.a())
                {
                    return this.pO();
                }

                if (option.y("RawText") && option.a())
                {
                    return this.J();
                }

                return base.dx(option);
            }

            // Reached after any branch that applied a value.
            return "";
        }

        protected internal bool E()
        {
            return this.preserveWhitespace;
        }

        protected internal void D(bool value)
        {
            this.preserveWhitespace = value;
        }

        protected internal bool g()
        {
            return this.state.i;
        }

        /// <summary>
        /// When state.i is true, '&amp;' in text and in quoted attribute values is kept as a plain
        /// character. '&amp;' in an unquoted value still starts an entity.
        /// </summary>
        protected internal void X(bool value)
        {
            this.state.i = value;
        }

        protected internal bool O()
        {
            return this.state.g;
        }

        /// <summary>
        /// true reports qualified names; false reports the part after the first ':' through
        /// LocalName. Under validation the element comes from ResolveElement, and this switch is
        /// not consulted.
        /// </summary>
        protected internal void C(bool value)
        {
            this.state.g = value;
        }

        protected internal bool r()
        {
            return this.state.B;
        }

        /// <summary>
        /// true skips the kR hook, so the listener cannot rewrite entity text.
        /// </summary>
        protected internal void f(bool value)
        {
            this.state.B = value;
        }

        protected internal bool w()
        {
            return this.streamAttributes;
        }

        protected internal void H(bool value)
        {
            this.streamAttributes = value;
        }

        protected internal int m()
        {
            return this.entityMode;
        }

        protected internal void O(int value)
        {
            this.entityMode = value;
        }

        /// <summary>
        /// Registers a namespace given as prefix, ':' and URI. When the colon search gives -1,
        /// nothing happens. Otherwise the pair is listed in elementNamespaces when collecting, then
        /// either written into stacked elements or added to the scope set.
        /// </summary>
        public void u(string declaration)
        {
            int colon = MelmeTro.OdataOps.DeleteTable.t<string, string>(declaration, ":", 266, 320);
            if (colon > -1)
            {
                string prefix = TextByteUtil.Sk(declaration, 0, colon);
                string uri = TextByteUtil.BI(declaration, colon + 1);
                Rag ns = new Rag(uri, prefix);
                if (this.collectNamespaces)
                {
                    ListAddProxy.R<object, ArrayList>(this.elementNamespaces, ns, 659, 752);
                }

                // While validation has elements on state.u, each stacked element whose d equals
                // the prefix and whose r is still empty gets this URI as r; the scope set is left
                // unchanged. With the stack empty, the pair goes into namespaceScopes instead.
                if (this.state.u.Count > 0)
                {
                    foreach (Rad element in this.state.u)
                    {
                        if (StringEqualsProxy.Q<string, string>(element.d, prefix, 619, 593) && StringEqualsProxy.Q<string, string>(element.r, "", 739, 729))
                        {
                            element.r = uri;
                        }
                    }
                }
                else
                {
                    this.namespaceScopes.y(ns);
                }
            }
        }

        public bool i()
        {
            return this.resolveXPathOnSet;
        }

        public void w(bool value)
        {
            this.resolveXPathOnSet = value;
        }

        public void J(string value)
        {
        }

        /// <summary>
        /// Bit 1 of hh. When it is set, an unknown attribute prefix is reported through YI and gets
        /// an empty URI, instead of throwing code 203. Example: with hh = 3, B(false) gives 3 &amp;
        /// -2 = 2.
        /// </summary>
        public void B(bool value)
        {
            this.hh = value ? this.hh | 1 : this.hh & -2;
        }

        public bool f()
        {
            return (this.hh & 1) != 0;
        }

        /// <summary>
        /// Bit 2 of hh makes the same choice for unknown element prefixes, whose error code is h.
        /// With hh = 3, a(false) gives 3 &amp; -3 = 1.
        /// </summary>
        public void a(bool value)
        {
            this.hh = value ? this.hh | 2 : this.hh & -3;
        }

        public bool X()
        {
            return (this.hh & 2) != 0;
        }

        public void m(bool value)
        {
            this.collectNamespaces = value;
        }

        /// <summary>
        /// Raw source of the most recent token: t from base.hG, the consumed mark, up to tokenEnd.
        /// The RawText option returns this.
        /// </summary>
        public string J()
        {
            return EFZ.v<StringBuilder>(this.t, base.hG, this.tokenEnd - base.hG, 996, 975);
        }

        /// <summary>
        /// Pending text run from state.v up to hb. FlushText sends this part in plain and ignorable
        /// modes.
        /// </summary>
        public string bE()
        {
            return EFZ.v<StringBuilder>(this.t, this.state.v, this.hb - this.state.v, 990, 1013);
        }

        /// <summary>
        /// Current token range from hQ up to hX. Depending on the state that set the two offsets,
        /// it is a tag or attribute name, a comment body, a declaration, or a marked-section
        /// keyword.
        /// </summary>
        public string bg()
        {
            return EFZ.v<StringBuilder>(this.t, this.hQ, this.hX - this.hQ, 368, 347);
        }

        /// <summary>
        /// Value for EndAttribute. If an entity occurred (state.n), the text before each entity and
        /// the entity's text are already in state.L, so only the tail hQ..hX is added here.
        /// Example: with decoding on, a="x&amp;amp;y" puts 'x' and '&amp;' into state.L during the
        /// scan, appends 'y' here and returns 'x&amp;y'.
        /// </summary>
        public string bO()
        {
            if (this.state.n)
            {
                if (this.hQ < this.hX)
                {
                    this.state.L.Fz(EFZ.v<StringBuilder>(this.t, this.hQ, this.hX - this.hQ, 212, 255));
                }

                return this.state.L.B();
            }

            return this.hX <= this.hQ ? "" : EFZ.v<StringBuilder>(this.t, this.hQ, this.hX - this.hQ, 773, 814);
        }

        public string Q(int start, int end)
        {
            return EFZ.v<StringBuilder>(this.t, start, end - start, 809, 770);
        }

        private void Initialize()
        {
            this.openElementStack = new ObjectVector();
            this.namespaceScopes = new RaS();
            this.elementAttributes = new ObjectVector();
            this.elementNamespaces = new ObjectVector();
            this.Reset();
        }

        /// <summary>
        /// Puts the scanner back in text state with every offset at zero. It clears the element and
        /// namespace stacks, the scopes, both lists and the DOM pointers, and allocates a new
        /// buffer and name table. Option switches and the listener are kept.
        /// </summary>
        private void Reset()
        {
            this.hF = 0;
            this.inScript = false;
            this.elementName = "";
            this.state.K = "";
            this.position = 0;
            this.hT = 0;
            base.hG = 0;
            this.tokenEnd = 0;
            this.state.v = 0;
            this.hb = 0;
            this.hQ = 0;
            this.hX = 0;
            this.ha = 0;
            this.state.O = 0;
            RXH.a<ArrayList>(this.openElementStack, 65, 61);
            this.state.u.Clear();
            this.namespaceScopes.P();
            this.currentDomNode = null;
            this.selectedDomNode = null;
            RXH.a<ArrayList>(this.elementAttributes, 541, 609);
            RXH.a<ArrayList>(this.elementNamespaces, 957, 961);
            this.nameTable = new Rav();
            this.t = new StringBuilder();
            this.L("utf-8");
        }

        internal int bm()
        {
            return this.elementAttributes.v();
        }

        internal string K(int index)
        {
            return ((Rak)this.elementAttributes.i(index)).y();
        }

        internal string v(int index)
        {
            return ((Rak)this.elementAttributes.i(index)).C();
        }

        /// <summary>
        /// Searches elementAttributes in order and returns the first matching entry, so a duplicate
        /// name yields its first value. After XC the list searched is the selected node's. A miss
        /// returns an empty string, or throws code 107 when ErrorOnEmptyAttr (state.R) is on.
        /// </summary>
        internal string Z(string name)
        {
            for (int i = 0; i < this.elementAttributes.v(); i++)
            {
                Rak attribute = (Rak)this.elementAttributes.i(i);
                if (StringEqualsProxy.Q<string, string>(attribute.y(), name, 284, 294))
                {
                    return attribute.C();
                }
            }

            if (this.state.R)
            {
                throw new CodedException(107, "Attribute does not exist.");
            }

            return "";
        }

        /// <summary>
        /// With ignoreCase false this is Z. Otherwise names are compared with TextByteUtil.Be,
        /// under the same first-match and miss rules.
        /// </summary>
        internal string T(string name, bool ignoreCase)
        {
            if (!ignoreCase)
            {
                return this.Z(name);
            }

            for (int i = 0; i < this.elementAttributes.v(); i++)
            {
                Rak attribute = (Rak)this.elementAttributes.i(i);
                if (TextByteUtil.Be(attribute.y(), name))
                {
                    return attribute.C();
                }
            }

            if (this.state.R)
            {
                throw new CodedException(107, "Attribute does not exist.");
            }

            return "";
        }

        public string Dy(string name)
        {
            return this.Z(name);
        }

        public void bi()
        {
            this.DZ(true);
        }

        public void DD(string text)
        {
            this.hU(text);
        }

        /// <summary>
        /// Looks up a prefix through the selected node, then through the current DOM node. With
        /// neither, it returns an empty string.
        /// </summary>
        public string DX(string prefix)
        {
            if (this.selectedDomNode != null)
            {
                return this.selectedDomNode.a(prefix);
            }

            if (this.currentDomNode != null)
            {
                return this.currentDomNode.a(prefix);
            }

            return "";
        }

        /// <summary>
        /// Chooses an encoding from the first bytes of input, then collects bytes up to the end of
        /// the first tag, decodes them and parses them as text. A byte-order mark sets the encoding
        /// directly. Without one, the first four bytes are compared with '&lt;?' in the UTF-16 byte
        /// orders, and anything else is taken as UTF-8.
        /// </summary>
        private void DetectEncoding(StreamWrapperBase input)
        {
            this.detectedEncoding = "";
            bool hasTwoByteMark = false;
            ByteArrayBuilder buffer = new ByteArrayBuilder();
            int first = input.bM() & 255;
            int second = input.bM() & 255;
            int third = input.bM() & 255;
            // A UTF-8 mark returns before a fourth byte is read. Its three bytes are skipped, and
            // nothing is parsed here.
            if (first == 239 && second == 187 && third == 191)
            {
                this.detectedEncoding = "UTF-8";
                return;
            }

            // UTF-32LE is tested before UTF-16LE because its mark FF FE 00 00 begins with the
            // UTF-16LE mark FF FE.
            int fourth = input.bM() & 255;
            if (first == 0 && second == 0 && third == 254 && fourth == 255)
            {
                this.detectedEncoding = "UTF-32BE";
            }
            else if (first == 255 && second == 254 && third == 0 && fourth == 0)
            {
                this.detectedEncoding = "UTF-32LE";
            }
            else if (first == 254 && second == 255)
            {
                this.detectedEncoding = "UTF-16BE";
                hasTwoByteMark = true;
            }
            else if (first == 255 && second == 254)
            {
                this.detectedEncoding = "UTF-16LE";
                hasTwoByteMark = true;
            }

            // In this branch a mark was matched. UTF-32 marks return with all four bytes consumed.
            // UTF-16 marks keep bytes three and four, which already belong to the text.
            if (!TextByteUtil.ca(this.detectedEncoding))
            {
                if (!hasTwoByteMark)
                {
                    return;
                }

                buffer.m(new byte[] { (byte)third, (byte)fourth });
            }
            else
            {
                // No mark was found. 00 3C 00 3F is '<?' in UTF-16BE and 3C 00 3F 00 is '<?' in
                // UTF-16LE; any other start is treated as UTF-8. All four bytes are kept for
                // decoding.
                if (first == 0 && second == 60 && third == 0 && fourth == 63)
                {
                    this.detectedEncoding = "UTF-16BE";
                }
                else if (first == 60 && second == 0 && third == 63 && fourth == 0)
                {
                    this.detectedEncoding = "UTF-16LE";
                }
                else
                {
                    this.detectedEncoding = "UTF-8";
                }

                buffer.m(new byte[] { (byte)first, (byte)second, (byte)third, (byte)fourth });
            }

            byte current;
            // Collects bytes up to and including the first byte 62 ('>'), or until the stream test
            // in the loop condition stops it.
            do
            {
                current = (byte)(input.bM() & 255);
                buffer.r(current);
            }
            while (current != 62 && input.bh() > 0);

            string declaration = TextByteUtil.Bp(buffer.D(), this.detectedEncoding);
            // In UTF-16LE, '>' is the byte pair 3E 00, so the first loop stops one byte short of
            // the character. This loop adds one byte at a time and decodes again until the decoded
            // text passes the '>' test or the stream test stops it.
            while (!FRC.F<string, string>(declaration, ">", 272, 298) && input.bh() > 0)
            {
                buffer.r((byte)(input.bM() & 255));
                declaration = TextByteUtil.Bp(buffer.D(), this.detectedEncoding);
            }

            // The collected prefix is parsed here, before the caller reads the remaining input
            // through a reader.
            this.hU(declaration);
        }

        /// <summary>
        /// Stream entry point. It detects the encoding, parses the bytes read while detecting, then
        /// feeds the rest in chunks of up to 4096 characters through K(char[], int, int).
        /// IOExceptions are rethrown as CodedException with code 305. Unlike DH, it does not select
        /// the root afterwards.
        /// </summary>
        public void Df(StreamWrapperBase input)
        {
            try
            {
                this.DetectEncoding(input);
                this.L(this.detectedEncoding);
                StreamReader reader = new StreamReader((Stream)input, FSn.t<string>(this.bl(), 391, 409));
                char[] buffer = new char[4096];
                int count;
                while ((count = TextReaderReadProxy.e<TextReader>(reader, buffer, 0, buffer.Length, '¼', 222)) > 0)
                {
                    this.K(buffer, 0, count);
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(ex, 305, CodedException.P(ex));
            }
        }

        /// <summary>
        /// File entry point. It works like Df but reads chunks of up to 10000 characters and runs
        /// the chunk steps inline. It selects the root when a DOM was built. The finally block
        /// passes the reader to FFv.k and ignores an IOException from that call.
        /// </summary>
        public void DH(string path)
        {
            TextReader reader = null;
            this.lastXPath = "";
            try
            {
                StreamWrapperBase file = new RiX(path);
                this.DetectEncoding(file);
                this.L(this.detectedEncoding);
                reader = HashtableProxy.y((StreamWrapperBase)(Stream)new RCg((Stream)file), this.bl());
                char[] buffer = new char[10000];
                int count;
                while ((count = TextReaderReadProxy.e<TextReader>(reader, buffer, 0, buffer.Length, 'ͯ', 781)) > 0)
                {
                    // With CacheContent on, the chunk is appended untrimmed, which keeps DOM node
                    // offsets valid for pg and pO. Otherwise AppendInput first drops the consumed
                    // text.
                    if (this.state.q)
                    {
                        EpY.j<StringBuilder, string>(this.t, new string(buffer, 0, count), 770, '̜');
                    }
                    else
                    {
                        this.AppendInput(new string(buffer, 0, count));
                    }

                    // Each chunk is scanned right away. position + count is the new end, because
                    // the previous scan left position at the old end.
                    this.Process(this.position + count);
                    if (this.checkPendingException)
                    {
                        this.B();
                    }
                }

                if (this.currentDomNode != null)
                {
                    this.XX("/");
                }
            }
            catch (IOException ex)
            {
                // Any IOException from opening or reading becomes a CodedException with code
                // ComponentCore.c and the original message appended.
                throw new CodedException(ex, ComponentCore.c, TwoPartConcatProxy.B<string, string>("Could not parse XML file: ", CodedException.P(ex), 'ǣ', 499));
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        FFv.k<TextReader>(reader, 660, 736);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        public virtual void Fx()
        {
            this.Fe();
        }

        public void DO(string text)
        {
            RaE writer = new RaE();
            writer.kk(this, text);
        }

        public void Dl(StreamWrapperBase output)
        {
            RaE writer = new RaE();
            writer.L(this, output, false);
        }

        public bool De(string xpath)
        {
            return this.Xy(xpath);
        }

        /// <summary>
        /// Same test and selection as XC, except that with no DOM it returns false instead of
        /// throwing.
        /// </summary>
        public bool DI(string xpath)
        {
            if (xpath == null || StringEqualsProxy.Q<string, string>(xpath, "", 506, 448) || StringEqualsProxy.Q<string, string>(xpath, ".", 675, 665))
            {
                return false;
            }

            if (this.currentDomNode == null)
            {
                return false;
            }

            return this.XC(xpath);
        }

        /// <summary>
        /// Editing needs a built DOM: DOM building must be on and a root node must exist, else code
        /// 210. The change itself is left to Ran.
        /// </summary>
        public void DR(string text)
        {
            if (!(this.state.x && this.currentDomNode != null))
            {
                throw new CodedException(210, "BuildDOM must have been enabled when parsing the file");
            }

            Ran updater = new Ran();
            updater.f(this, text);
        }

        /// <summary>
        /// The CacheContent switch. DK(true) forces it on and DK(false) turns it off.
        /// </summary>
        public void Du(bool value)
        {
            this.state.q = value;
        }

        public bool bf()
        {
            return this.state.q;
        }

        /// <summary>
        /// Attributes of the selected node, or the parser's current list when nothing is selected.
        /// </summary>
        public ObjectVector bX()
        {
            return this.selectedDomNode != null ? this.selectedDomNode.p : this.elementAttributes;
        }

        internal void K(string prefix, string name, string uri, string value)
        {
            ListAddProxy.R<object, ArrayList>(this.elementAttributes, new Rak(prefix, name, uri, value), 360, 267);
        }

        /// <summary>
        /// DJ checks the index against the selected node's T() count before FG(index) is read. An
        /// index out of range throws code h.
        /// </summary>
        public RaF Dw(int index)
        {
            this.DJ(index);
            return (RaF)this.selectedDomNode.FG(index);
        }

        internal void DJ(int index)
        {
            if (!(index >= 0 && index < this.selectedDomNode.T()))
            {
                throw new CodedException(h, "Invalid ElementIndex.");
            }
        }

        /// <summary>
        /// With nothing selected, a new empty vector is returned instead of null.
        /// </summary>
        public ObjectVector bJ()
        {
            if (this.selectedDomNode == null)
            {
                return new ObjectVector();
            }

            return (ObjectVector)this.selectedDomNode.Fh();
        }

        public int YE()
        {
            if (this.selectedDomNode == null)
            {
                return 0;
            }

            return this.selectedDomNode.T();
        }

        /// <summary>
        /// Bounds-checked access to elementNamespaces. An index outside 0 to YO() - 1 throws code
        /// h.
        /// </summary>
        public Rag DB(int index)
        {
            this.Da(index);
            return (Rag)this.elementNamespaces.i(index);
        }

        internal void Da(int index)
        {
            if (!(index >= 0 && index < this.elementNamespaces.v()))
            {
                throw new CodedException(h, "Invalid NamespaceIndex.");
            }
        }

        public ObjectVector Yg()
        {
            return this.elementNamespaces;
        }

        public int YO()
        {
            return this.elementNamespaces.v();
        }

        public string Yr()
        {
            return this.state.f == null ? "" : this.state.f;
        }

        /// <summary>
        /// Makes every character of the string both a name-start and a name character for this
        /// instance, and keeps the string for Yr. Null input is ignored. Calls only add flags; none
        /// removes a character added earlier.
        /// </summary>
        public void Dn(string characters)
        {
            if (characters != null && aR.h<string>(characters, 'ʐ', '˵') != 0)
            {
                this.EnsureOwnCharClasses();
                for (int i = 0; i < aR.h<string>(characters, 'ǟ', 'ƺ'); i++)
                {
                    this.charClasses[(int)RBg.m<string>(characters, i, 'Ά', 'Ί')] |= NameStartFlag | NameCharFlag;
                }

                this.state.f = characters;
            }
        }

        public string Yw()
        {
            return this.state.C == null ? "" : this.state.C;
        }

        /// <summary>
        /// Makes every character of the string whitespace for this instance and keeps the string
        /// for Yw; null input is ignored. The added characters then end names and are skipped
        /// between attributes.
        /// </summary>
        public void Dm(string characters)
        {
            if (characters != null && aR.h<string>(characters, 'Ȍ', 'ɩ') != 0)
            {
                this.EnsureOwnCharClasses();
                for (int i = 0; i < aR.h<string>(characters, 'ˑ', 'ʴ'); i++)
                {
                    this.charClasses[(int)RBg.m<string>(characters, i, 'Ƭ', 'Ơ')] |= WhitespaceFlag;
                }

                this.state.C = characters;
            }
        }

        public bool Ym()
        {
            return this.allowLeadingDigit;
        }

        /// <summary>
        /// true gives the digits 0 to 9 NameStartFlag in this instance's table, so '&lt;1a&gt;'
        /// opens a tag instead of being text. false only changes the stored switch; flags added
        /// earlier stay in the table.
        /// </summary>
        public void Dp(bool value)
        {
            if (value)
            {
                this.EnsureOwnCharClasses();
                for (int i = 48; i < 58; i++)
                {
                    this.charClasses[i] |= NameStartFlag;
                }
            }

            this.allowLeadingDigit = value;
        }

        public int Yi()
        {
            return this.hh;
        }

        public void Dq(int value)
        {
            this.hh = value;
        }

        public bool Yf()
        {
            return this.state.S;
        }

        public void DG(bool value)
        {
            this.state.S = value;
        }

        public bool YX()
        {
            return this.state.x;
        }

        /// <summary>
        /// Turning DOM building on forces validation and CacheContent on. Turning it off turns
        /// CacheContent off and leaves validation unchanged. Nodes record offsets into t, which pg
        /// and pO read only while CacheContent is on.
        /// </summary>
        public void DK(bool value)
        {
            this.state.x = value;
            if (value)
            {
                this.validate = true;
                this.state.q = true;
            }
            else
            {
                this.state.q = false;
            }
        }

        public bool YJ()
        {
            return this.validate;
        }

        public void Dv(bool value)
        {
            this.validate = value;
        }

        public int pE()
        {
            return this.position;
        }

        public void J(string text, bool requireDom)
        {
            this.f(text, requireDom, true);
        }

        /// <summary>
        /// One-shot parse of a complete string. It optionally calls Fe to reset, turns DOM building
        /// on and scans all the text. DZ then runs the end checks, with requireDom making a missing
        /// root an error, and the root is selected with '/'.
        /// </summary>
        public void f(string text, bool requireDom, bool reset)
        {
            if (reset)
            {
                this.Fe();
            }

            this.DK(true);
            this.hU(text);
            this.DZ(requireDom);
            this.XX("/");
        }

        /// <summary>
        /// String chunk entry point. It clears the path cache and appends the text; the buffer is
        /// trimmed first when CacheContent is off. It then scans from position to position plus the
        /// text's length, the new end of t.
        /// </summary>
        public virtual void hU(string text)
        {
            this.lastXPath = "";
            if (this.state.q)
            {
                EpY.j<StringBuilder, string>(this.t, text, 397, 'Ɠ');
            }
            else
            {
                this.AppendInput(text);
            }

            int length = aR.h<string>(text, 'ˆ', 'ʣ');
            this.Process(this.position + length);
        }

        /// <summary>
        /// Char-array chunk entry point. A null array or a negative offset is ignored. A count that
        /// runs past the array end is clipped: length 10, offset 8 and count 5 give a count of 2.
        /// </summary>
        public virtual void K(char[] buffer, int offset, int count)
        {
            if (buffer != null && offset >= 0)
            {
                this.lastXPath = "";
                if (offset + count > buffer.Length)
                {
                    count = buffer.Length - offset;
                }

                if (this.state.q)
                {
                    EpY.j<StringBuilder, string>(this.t, new string(buffer, offset, count), 629, 'ɫ');
                }
                else
                {
                    this.AppendInput(new string(buffer, offset, count));
                }

                this.lastXPath = "";
                this.Process(this.position + count);
            }
        }

        /// <summary>
        /// Optionally sends the pending run as plain text, without resetting.
        /// </summary>
        public void Ds(bool flush)
        {
            if (flush)
            {
                this.FlushText(FlushPlainText);
            }
        }

        /// <summary>
        /// Same as Ds, then Reset. Unlike Fe, it keeps state.m and the path cache.
        /// </summary>
        public void Dt(bool flush)
        {
            if (flush)
            {
                this.FlushText(FlushPlainText);
            }

            this.Reset();
        }

        /// <summary>
        /// Finishes and resets. An open text run is closed at position and sent as plain text,
        /// trailing whitespace included. Then Reset runs, the selection path and path cache are
        /// cleared, and dl(null) is called.
        /// </summary>
        public virtual void Fe()
        {
            // In a text state, v >= hb means the run that started at state.v has no end yet;
            // setting hb to position makes FlushText see it. Example: after '<a>hi', v and hb are
            // both 3, so hb becomes 5 and 'hi' is sent.
            if (this.state.v >= this.hb && (this.hF == AfterMarkupState || this.hF == TextState || this.hF == TextEntityState))
            {
                this.hb = this.position;
            }

            this.FlushText(FlushPlainText);
            this.Reset();
            this.state.m = "";
            this.lastXPath = "";
            this.lastXPathResult = null;
            this.dl(null);
        }

        /// <summary>
        /// End-of-input checks. The open text run is closed and flushed with its trailing
        /// whitespace split off as ignorable. Then, in order: open elements under validation throw
        /// 206, a missing root with DOM building and requireDom throws 210, and a scanner still
        /// inside markup throws 205. Example: '&lt;a' ends in TagNameState and fails with 205;
        /// '&lt;a&gt;' under validation fails with 206.
        /// </summary>
        internal void DZ(bool requireDom)
        {
            this.tokenEnd = this.position;
            if (this.state.v >= this.hb && (this.hF == AfterMarkupState || this.hF == TextState || this.hF == TextEntityState))
            {
                this.hb = this.position;
            }

            this.FlushText(FlushBeforeMarkup);
            if (this.validate && this.openElementStack.v() > 0)
            {
                throw new CodedException(206, "Document contains unbalanced elements.");
            }

            if (this.state.x && requireDom && this.currentDomNode == null)
            {
                throw new CodedException(210, "DOM tree unavailable: no XML markup was found in input text.");
            }

            if (!(this.hF == TextState || this.hF == AfterMarkupState))
            {
                throw new CodedException(205, "Invalid end state for parser.");
            }
        }

        /// <summary>
        /// Source of the whole selected element, from elementStartOffset to l; EndElement sets l
        /// just past the end tag. Empty unless a node is selected and CacheContent is on, because
        /// trimming would move the text these offsets point at.
        /// </summary>
        public string pg()
        {
            if (!(this.selectedDomNode != null && this.state.q))
            {
                return "";
            }

            return this.w(this.selectedDomNode.elementStartOffset, this.selectedDomNode.l);
        }

        /// <summary>
        /// Content of the selected element, from contentStartOffset to contentEndOffset. EndElement
        /// sets the end to the '&lt;' of the end tag, or to the start for a self-closing element.
        /// The same emptiness rules as pg apply.
        /// </summary>
        public string pO()
        {
            if (!(this.selectedDomNode != null && this.state.q))
            {
                return "";
            }

            return this.w(this.selectedDomNode.contentStartOffset, this.selectedDomNode.contentEndOffset);
        }

        public string w(int start, int end)
        {
            return EFZ.v<StringBuilder>(this.t, start, end - start, 259, 296);
        }

        /// <summary>
        /// The node getters below return an empty string, or 0 for pX, while nothing is selected.
        /// </summary>
        public string pr()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return this.selectedDomNode.X();
        }

        public string pw()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return this.selectedDomNode.J();
        }

        public string pm()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return this.selectedDomNode.a() as string;
        }

        public string pi()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return this.selectedDomNode.v();
        }

        /// <summary>
        /// Also returns empty when the selected node's Z() is null.
        /// </summary>
        public string pf()
        {
            if (!(this.selectedDomNode != null && this.selectedDomNode.Z() != null))
            {
                return "";
            }

            return this.selectedDomNode.Z().J();
        }

        public int pX()
        {
            if (this.selectedDomNode == null)
            {
                return 0;
            }

            return this.selectedDomNode.FF();
        }

        public string pJ()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return this.selectedDomNode.Q();
        }

        /// <summary>
        /// Text gathered in the node's j field: plain text, entity text and CDATA content appended
        /// while the node was current.
        /// </summary>
        public string UE()
        {
            if (this.selectedDomNode == null)
            {
                return "";
            }

            return nXk.Y<object>(this.selectedDomNode.j, 730, 'ʗ');
        }

        /// <summary>
        /// Path recorded by the last successful XC, either as given or as resolved by the node.
        /// </summary>
        public string Ug()
        {
            return this.state.m;
        }

        /// <summary>
        /// True when XD finds a node. Null, empty or '.' paths and a missing DOM give false without
        /// throwing. The selection is not changed, but XD's cache is updated.
        /// </summary>
        public bool Xy(string xpath)
        {
            if (xpath == null || StringEqualsProxy.Q<string, string>(xpath, "", 203, 241) || StringEqualsProxy.Q<string, string>(xpath, ".", ComponentCore.r, 644))
            {
                return false;
            }

            if (this.currentDomNode == null)
            {
                return false;
            }

            return this.XD(xpath) != null;
        }

        /// <summary>
        /// Resolves a path without selecting it. A path starting with '/' is absolute: the leading
        /// '/' is removed and the walk starts at currentDomNode, which is the root after a full
        /// parse. Otherwise the walk starts at the selected node, or at currentDomNode when nothing
        /// is selected.
        /// </summary>
        public RaF XD(string xpath)
        {
            // A repeated path is served from the cache only when it passes the same '/' test that
            // marks a path absolute. Relative paths, whose result depends on the selection, are
            // therefore resolved again each time.
            if (StringEqualsProxy.Q<string, string>(xpath, this.lastXPath, 711, 765) && Fwa.K<string, string>(this.lastXPath, "/", 'ǵ', 438))
            {
                return this.lastXPathResult;
            }

            this.lastXPath = xpath;
            bool absolute = false;
            if (Fwa.K<string, string>(xpath, "/", '̍', 846))
            {
                absolute = true;
                xpath = TextByteUtil.BI(xpath, 1);
            }

            RdE node;
            if (!absolute && this.selectedDomNode != null)
            {
                node = this.selectedDomNode;
            }
            else
            {
                node = this.currentDomNode;
            }

            // The rest of the path is split on '/' and walked by the start node's D(). With no
            // steps, as for '/', the start node itself is the result.
            Asn1Codec.StringTokenizer steps = new Asn1Codec.StringTokenizer(xpath, "/");
            if (steps.HasMoreTokens() && (RaF)node != null)
            {
                node = ((RaF)node).D(steps, absolute);
            }

            // Misses are cached too, so a repeated absolute path that failed returns null from the
            // cache.
            this.lastXPathResult = (RaF)node;
            return (RaF)node;
        }

        /// <summary>
        /// Selects a path or throws. Null, empty and '.' do nothing; any other path that XC cannot
        /// match throws code b.
        /// </summary>
        public void XX(string xpath)
        {
            if (xpath != null && !StringEqualsProxy.Q<string, string>(xpath, "", 568, 514) && !StringEqualsProxy.Q<string, string>(xpath, ".", 626, 584))
            {
                if (!this.XC(xpath))
                {
                    throw new CodedException(b, "Invalid XPath.");
                }
            }
        }

        /// <summary>
        /// Selects the node a path resolves to. Null, empty or '.' give false, and a missing DOM
        /// throws code 210.
        /// </summary>
        public bool XC(string xpath)
        {
            if (xpath == null || StringEqualsProxy.Q<string, string>(xpath, "", 634, 576) || StringEqualsProxy.Q<string, string>(xpath, ".", 174, 148))
            {
                return false;
            }

            if (this.currentDomNode == null)
            {
                throw new CodedException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
            }

            RaF match = this.XD(xpath);
            if (match != null)
            {
                // The selected node's own lists replace the parser's attribute and namespace
                // lists, so from now on Z, T, bm, DB and YO read this node.
                this.selectedDomNode = match;
                this.elementAttributes = this.selectedDomNode.p;
                this.elementNamespaces = this.selectedDomNode.i;
                if (this.resolveXPathOnSet)
                {
                    xpath = match.N();
                }

                this.state.m = xpath;
            }

            return match != null;
        }

        /// <summary>
        /// Convenience read. result.D() runs first, then the path is selected and the attribute
        /// value is written to result. Any exception, including code 107 for a missing attribute,
        /// is swallowed and leaves result as D() left it.
        /// </summary>
        public void E(string xpath, string attribute, GrowableByteBuffer result)
        {
            try
            {
                result.D();
                if (this.Xy(xpath))
                {
                    this.XX(xpath);
                    result.m(this.Z(attribute));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as E, but writes the selected node's text from UE().
        /// </summary>
        public void N(string xpath, GrowableByteBuffer result)
        {
            try
            {
                result.D();
                if (this.Xy(xpath))
                {
                    this.XX(xpath);
                    result.m(this.UE());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The three tests index the class table with the char value itself.
        /// </summary>
        protected internal bool Xf(char c)
        {
            return (this.charClasses[c] & WhitespaceFlag) != 0;
        }

        protected internal bool XH(char c)
        {
            return (this.charClasses[c] & NameCharFlag) != 0;
        }

        protected internal bool XO(char c)
        {
            return (this.charClasses[c] & NameStartFlag) != 0;
        }

        /// <summary>
        /// Sends entity text as character data and appends it to the current DOM node's text. It
        /// then marks the entity consumed: base.hG moves to tokenEnd, and the pending run restarts
        /// at hb, just past the entity.
        /// </summary>
        private void EmitEntityText(string text)
        {
            if (aR.h<string>(text, '4', 'Q') > 0)
            {
                this.hW(text);
                if (this.state.x && this.currentDomNode != null)
                {
                    RaF node = this.currentDomNode;
                    node.j = TwoPartConcatProxy.B<string, string>(node.j, text, 'Ŭ', 380);
                }

                base.hG = this.tokenEnd;
                this.state.v = this.hb;
            }
        }

        /// <summary>
        /// Sends the pending text run from state.v to hb, handled according to mode. Every mode
        /// except line then marks the run consumed.
        /// </summary>
        private void FlushText(int mode)
        {
            // With nothing pending, the run restarts at position. The exception is
            // AfterMarkupState without preserveWhitespace, where state.v stays where it is.
            if (this.state.v >= this.hb)
            {
                if (this.preserveWhitespace || this.hF != AfterMarkupState)
                {
                    this.state.v = this.position;
                }

                return;
            }

            string text;
            int end;
            switch (mode)
            {
                // The run goes to hW and is appended to the current DOM node's text.
                case FlushPlainText:
                    text = this.bE();
                    this.hW(text);
                    if (this.state.x && this.currentDomNode != null)
                    {
                        RaF node = this.currentDomNode;
                        node.j = TwoPartConcatProxy.B<string, string>(node.j, text, 'ͱ', 865);
                    }

                    break;
                case FlushIgnorable:
                    this.hn(this.bE());
                    break;
                // Example: pending 'abc \n' before '<' sends 'abc' as text and ' \n' as ignorable.
                // With preserveWhitespace, all of it is text.
                case FlushBeforeMarkup:
                    end = this.hb;
                    if (!this.preserveWhitespace)
                    {
                        while (end > this.state.v && (this.charClasses[nFQ.T<StringBuilder>(this.t, end - 1, 452, 400)] & WhitespaceFlag) != 0)
                        {
                            end--;
                        }
                    }

                    if (end > this.state.v)
                    {
                        text = EFZ.v<StringBuilder>(this.t, this.state.v, end - this.state.v, 634, 593);
                        this.hW(text);
                        if (this.state.x && this.currentDomNode != null)
                        {
                            RaF node = this.currentDomNode;
                            node.j = TwoPartConcatProxy.B<string, string>(node.j, text, '̶', 806);
                        }
                    }

                    if (end < this.hb)
                    {
                        this.hn(EFZ.v<StringBuilder>(this.t, end, this.hb - end, 285, 310));
                    }

                    break;
                // Example with newline flushing: for 'ab \ncd<', the newline sends 'ab' and leaves
                // ' \n' pending. Before '<', the run ' \ncd' has no trailing whitespace and is
                // sent whole, so the line break leads the next piece of text.
                case FlushLine:
                    end = this.hb;
                    while (end > this.state.v && (this.charClasses[nFQ.T<StringBuilder>(this.t, end - 1, 901, 977)] & WhitespaceFlag) != 0)
                    {
                        end--;
                    }

                    if (end > this.state.v)
                    {
                        text = EFZ.v<StringBuilder>(this.t, this.state.v, end - this.state.v, 844, 871);
                        this.hW(text);
                        base.hG = this.tokenEnd;
                        if (this.state.x && this.currentDomNode != null)
                        {
                            RaF node = this.currentDomNode;
                            node.j = TwoPartConcatProxy.B<string, string>(node.j, text, ':', 42);
                        }
                    }

                    // Unlike the other modes, the trailing whitespace stays pending, and base.hG
                    // moves only when text was sent.
                    this.state.v = end;
                    return;
            }

            // The run is consumed: base.hG moves to tokenEnd and the next run starts at hb.
            base.hG = this.tokenEnd;
            this.state.v = this.hb;
        }

        /// <summary>
        /// Writes the character for the entity name source[start, end) into output. It handles the
        /// five predefined names, decimal numbers after '#', and hex numbers after '#x', whose
        /// digits go to TextByteUtil.Hs. Any other name, and any number that fails to parse, writes
        /// nothing. Example: '#65' gives 'A'.
        /// </summary>
        private void DecodeEntity(StringBuilder source, int start, int end, Riw output)
        {
            int length = end - start;
            if (length == 2 && nFQ.T<StringBuilder>(source, start, 507, 431) == 'l' && nFQ.T<StringBuilder>(source, start + 1, 838, 786) == 't')
            {
                output.Fz('<');
            }
            else if (length == 2 && nFQ.T<StringBuilder>(source, start, 77, 25) == 'g' && nFQ.T<StringBuilder>(source, start + 1, 351, 267) == 't')
            {
                output.Fz('>');
            }
            else if (length == 3 && nFQ.T<StringBuilder>(source, start, 1006, 954) == 'a' && nFQ.T<StringBuilder>(source, start + 1, 93, 9) == 'm' && nFQ.T<StringBuilder>(source, start + 2, 548, 624) == 'p')
            {
                output.Fz('&');
            }
            else if (length == 4 && nFQ.T<StringBuilder>(source, start, 774, 850) == 'a' && nFQ.T<StringBuilder>(source, start + 1, 807, 883) == 'p' && nFQ.T<StringBuilder>(source, start + 2, 81, 5) == 'o' && nFQ.T<StringBuilder>(source, start + 3, 411, 463) == 's')
            {
                output.Fz('\'');
            }
            else if (length == 4 && nFQ.T<StringBuilder>(source, start, 414, 458) == 'q' && nFQ.T<StringBuilder>(source, start + 1, 936, 1020) == 'u' && nFQ.T<StringBuilder>(source, start + 2, 698, 750) == 'o' && nFQ.T<StringBuilder>(source, start + 3, 645, 721) == 't')
            {
                output.Fz('"');
            }
            else if (length > 0 && nFQ.T<StringBuilder>(source, start, 94, 10) == '#')
            {
                try
                {
                    if (nFQ.T<StringBuilder>(source, start + 1, 731, 655) == 'x')
                    {
                        output.Fz((char)TextByteUtil.Hs(source.ToString(start + 2, end - (start + 2))));
                    }
                    else
                    {
                        output.Fz((char)int.Parse(source.ToString(start + 1, end - (start + 1))));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the text for the entity name ha..state.O. The name is decoded when a DOM is
        /// built or entityMode is 1, and otherwise rebuilt as written. Unless state.B is set, kR
        /// may then rewrite the result.
        /// </summary>
        private string ResolveEntity(char terminator)
        {
            Riw buffer = new Riw(16);
            if (this.state.x || this.entityMode == 1)
            {
                this.DecodeEntity(this.t, this.ha, this.state.O, buffer);
            }

            // When the buffer's k_ is still 0, as when decoding was skipped or the name is
            // unknown, the entity is rebuilt as written: '&', the name, and ';' only if ';' ended
            // it. Example: '&foo;' stays '&foo;', while '&foo<' gives '&foo' and the '<' is
            // scanned again.
            if (buffer.k_ == 0)
            {
                string name = this.Q(this.ha, this.state.O);
                buffer.Fz('&');
                buffer.Fz(name);
                if (terminator == ';')
                {
                    buffer.Fz(terminator);
                }
            }

            // The listener sees the raw name and may replace the text.
            if (!this.state.B)
            {
                string name = this.Q(this.ha, this.state.O);
                this.kR(name, buffer);
            }

            return buffer.B();
        }

        /// <summary>
        /// Stores the tag name from hQ..hX as elementName and restarts the token range at position.
        /// Under validation it calls namespaceScopes.a() and pushes the name. This runs before any
        /// attribute of the tag, so the tag's xmlns attributes are added after that call.
        /// </summary>
        private void EndTagName()
        {
            this.elementName = this.nameTable.r(this.t, this.hQ, this.hX);
            this.hQ = this.position;
            this.state.K = "";
            if (this.validate)
            {
                this.namespaceScopes.a();
                this.openElementStack.u(this.elementName);
            }
        }

        /// <summary>
        /// Keeps the attribute name in state.K until EndAttribute; the value range restarts at
        /// position.
        /// </summary>
        private void EndAttributeName()
        {
            this.state.K = this.nameTable.r(this.t, this.hQ, this.hX);
            this.hQ = this.position;
        }

        /// <summary>
        /// Finishes an attribute along one of three paths. Under validation, a name passing the
        /// xmlns test is a namespace declaration. With streaming, the pair goes to g. Otherwise the
        /// attribute is resolved and stored.
        /// </summary>
        private void EndAttribute()
        {
            if (this.validate && Fwa.K<string, string>(this.state.K, XmlnsPrefix, 'Ʒ', 500))
            {
                string prefix = "";
                int colon = MelmeTro.OdataOps.DeleteTable.t<string, string>(this.state.K, ":", 262, 332);
                if (colon > 0)
                {
                    prefix = TextByteUtil.BI(this.state.K, colon + 1);
                }

                string uri = this.bg();
                Rag ns = new Rag(uri, prefix);
                if (this.collectNamespaces)
                {
                    ListAddProxy.R<object, ArrayList>(this.elementNamespaces, ns, 67, 32);
                }

                this.namespaceScopes.y(ns);
                // Attributes already read for this tag whose X() equals the declared prefix get
                // the URI through T. A declaration therefore also applies to attributes written
                // before it in the same tag.
                for (int i = 0; i < this.elementAttributes.v(); i++)
                {
                    Rak attribute = (Rak)this.elementAttributes.r(i);
                    if (attribute != null && StringEqualsProxy.Q<string, string>(prefix, attribute.X(), 955, 897))
                    {
                        attribute.T(uri);
                    }
                }

                // Reports the declaration. On this path the xmlns attribute itself is not added to
                // elementAttributes.
                this.kI(prefix, uri);
            }
            else if (this.streamAttributes)
            {
                this.g(this.state.K, this.bO());
            }
            else
            {
                // An unresolvable attribute prefix does not abort here. With bit 1 of hh set, the
                // lookup reports through YI and returns an empty URI. Without it, the thrown
                // CodedException is caught and a Rad built from the bare name is stored.
                Rad attribute;
                try
                {
                    attribute = this.CreateAttribute(this.state.K);
                }
                catch (CodedException)
                {
                    attribute = new Rad(this.state.K);
                }

                this.K(attribute.f, attribute.r, attribute.d, this.bO());
            }

            // Clears the name, restarts the token range at position and ends value accumulation,
            // so the next attribute starts clean.
            this.state.K = "";
            this.hQ = this.position;
            this.state.n = false;
        }

        /// <summary>
        /// A self-closing tag produces a start event and an end event with isEmpty set. With DOM
        /// building, the node is opened and closed at once.
        /// </summary>
        private void EmptyElement()
        {
            this.StartElement(true);
            this.EndElement(true);
        }

        /// <summary>
        /// Reports a start tag. Under validation the element comes from ResolveElement, which also
        /// stacks it for namespace updates. With DOM building alone, a Rad is built from the name
        /// chosen by state.g. With neither, only ld is called.
        /// </summary>
        private void StartElement(bool isEmpty)
        {
            // A SCRIPT start tag, as tested here, switches Scan into script mode until its end
            // tag.
            if (aR.h<string>(this.elementName, 'D', '!') == 6 && TextByteUtil.Be(ScriptTag, this.elementName))
            {
                this.inScript = true;
            }

            if (this.state.x || this.validate)
            {
                Rad element;
                if (this.validate)
                {
                    element = this.ResolveElement(this.elementName, true);
                }
                else
                {
                    element = new Rad(this.state.g ? this.elementName : this.LocalName(this.elementName));
                }

                // The start event is sent before the node is created. The node receives the
                // current attribute and namespace lists, hT (the '<' of this tag) and position
                // (just past its '>').
                this.ld(element.r, element.f, this.elementName, isEmpty);
                if (this.state.x)
                {
                    this.currentDomNode = new RaF(this.currentDomNode, element, this.elementAttributes, this.elementNamespaces, this.hT, this.position);
                }
            }
            else
            {
                this.ld("", this.state.g ? this.elementName : this.LocalName(this.elementName), this.elementName, isEmpty);
            }

            // The start tag is consumed. A fresh attribute list is needed because a new RaF may
            // now hold the old one. With streaming nothing is added to the list, so it is kept.
            base.hG = this.tokenEnd;
            if (!this.streamAttributes)
            {
                this.elementAttributes = new ObjectVector();
            }
        }

        /// <summary>
        /// Reports an end tag. Pending text is flushed first, so listeners and the node see it
        /// before the end event. The name is elementName for a self-closing tag, otherwise the end
        /// tag's own hQ..hX range.
        /// </summary>
        private void EndElement(bool isEmpty)
        {
            this.FlushText(FlushPlainText);
            string name = isEmpty ? this.elementName : this.nameTable.r(this.t, this.hQ, this.hX);
            if (this.inScript && TextByteUtil.Be(name, ScriptTag))
            {
                this.inScript = false;
            }

            if (this.state.x || this.validate)
            {
                Rad element;
                if (this.validate)
                {
                    element = this.ResolveElement(name, false);
                }
                else
                {
                    element = new Rad(this.state.g ? name : this.LocalName(name));
                }

                this.lj(element.r, element.f, name, isEmpty);
                // The node's end offsets are set before it is handed to its parent.
                if (this.state.x && this.currentDomNode != null)
                {
                    this.currentDomNode.l = this.position;
                    if (isEmpty)
                    {
                        this.currentDomNode.contentEndOffset = this.currentDomNode.contentStartOffset;
                    }
                    else
                    {
                        this.currentDomNode.contentEndOffset = this.hT;
                    }

                    // With preserveWhitespace, if the node's FJ() holds nothing yet, content made
                    // only of whitespace (per the class table) is passed to FI(). The scan stops
                    // at the first character that is not whitespace, and such content is left
                    // alone.
                    if (this.preserveWhitespace && aR.h<string>(this.currentDomNode.FJ(), '̚', 'Ϳ') == 0)
                    {
                        if (this.currentDomNode.contentEndOffset > this.currentDomNode.contentStartOffset)
                        {
                            bool onlyWhitespace = true;
                            for (int i = this.currentDomNode.contentStartOffset; onlyWhitespace && i < this.currentDomNode.contentEndOffset; i++)
                            {
                                if ((this.charClasses[nFQ.T<StringBuilder>(this.t, i, 500, 416)] & WhitespaceFlag) == 0)
                                {
                                    onlyWhitespace = false;
                                }
                            }

                            string content = this.w(this.currentDomNode.contentStartOffset, this.currentDomNode.contentEndOffset);
                            if (onlyWhitespace)
                            {
                                this.currentDomNode.FI(content);
                            }
                        }
                    }

                    // The finished node is passed to its parent through E(), and the parent
                    // becomes current. The root has no parent and stays current.
                    RaF parent = (RaF)this.currentDomNode.Z();
                    if (parent != null)
                    {
                        parent.E(this.currentDomNode);
                        this.currentDomNode = parent;
                    }
                }

                // Under validation the end tag must match the innermost open name, or code 201 is
                // thrown: '<a><b></a>' fails at '</a>'. On success that name is removed, each
                // namespace of the closing scope is reported through hp, and the scope is closed.
                if (this.validate)
                {
                    if (this.openElementStack.S() || !EwT.t<object, object>(name, this.openElementStack.g(), 186, 135))
                    {
                        throw new CodedException(201, TwoPartConcatProxy.B<string, string>(UnbalancedTagMessage, name, 'ũ', 377));
                    }

                    this.openElementStack.je(this.openElementStack.v() - 1);
                    List<Rag> scope = (List<Rag>)this.namespaceScopes.y();
                    if (scope != null)
                    {
                        for (int i = 0; i < scope.Count; i++)
                        {
                            this.hp(scope[i].f());
                        }
                    }

                    this.namespaceScopes.L();
                }
            }
            else
            {
                this.lj("", this.state.g ? name : this.LocalName(name), name, isEmpty);
            }

            this.hQ = this.position;
            base.hG = this.tokenEnd;
        }

        /// <summary>
        /// Sends text pending before the comment, then the body hQ..hX, which excludes '&lt;!--'
        /// and '--'.
        /// </summary>
        private void EmitComment()
        {
            this.FlushText(FlushPlainText);
            this.hq(this.bg());
            base.hG = this.tokenEnd;
        }

        /// <summary>
        /// Sends pending text, then the instruction text between '&lt;?' and '?&gt;'. Pairs after
        /// its first space are matched with AttributePattern and either streamed or added to
        /// elementAttributes. The list is cleared after ho, so they do not carry over to the next
        /// element. Example: '&lt;?xml version="1.0" encoding="UTF-8"?&gt;' yields pairs version
        /// and encoding.
        /// </summary>
        private void EmitProcessingInstruction()
        {
            this.FlushText(FlushPlainText);
            string text = this.hQ < this.hX ? this.Q(this.hQ, this.hX) : "";
            int space = MelmeTro.OdataOps.DeleteTable.t<string, string>(text, " ", 110, 36);
            if (space > -1)
            {
                string attributes = TextByteUtil.BI(text, space + 1);
                RjS match = (RjS)AttributePattern.D(attributes);
                if (match.i())
                {
                    do
                    {
                        string name = match.r(1);
                        string value = match.r(3);
                        // An encoding pair replaces the value that DetectEncoding set from the
                        // bytes.
                        if (TextByteUtil.Be(name, "encoding"))
                        {
                            this.detectedEncoding = value;
                        }

                        if (this.streamAttributes)
                        {
                            this.g(name, value);
                        }
                        else
                        {
                            ListAddProxy.R<object, ArrayList>(this.elementAttributes, new Rak(name, "", "", value), 917, 1014);
                        }
                    }
                    while (match.Q());
                }
            }

            this.ho(text);
            if (!this.streamAttributes)
            {
                RXH.a<ArrayList>(this.elementAttributes, 1007, 915);
            }

            base.hG = this.tokenEnd;
            this.hQ = this.position;
        }

        /// <summary>
        /// Sends pending text, then the declaration text after '&lt;!' up to its closing '&gt;',
        /// e.g. 'DOCTYPE a' for '&lt;!DOCTYPE a&gt;'. this.hG here is the hook method, not the
        /// inherited offset.
        /// </summary>
        private void EmitDeclaration()
        {
            this.FlushText(FlushPlainText);
            this.hG(this.bg());
            base.hG = this.tokenEnd;
        }

        /// <summary>
        /// Reports a marked section: the keyword between '&lt;![' and the second '[', and the
        /// verbatim content up to ']]&gt;'. Example: '&lt;![CDATA[a&lt;b]]&gt;' gives keyword CDATA
        /// and content 'a&lt;b'. Text before the section was already sent when '&lt;!' was read, so
        /// state.v and hb can hold the content range.
        /// </summary>
        private void EmitMarkedSection()
        {
            string keyword = this.bg();
            string content = "";
            if (this.hb > this.state.v)
            {
                content = this.bE();
            }

            this.kY(SE.V<string>(keyword, 694, 646), content);
            if (this.state.x && StringEqualsProxy.Q<string, string>(keyword, CharacterDataKeyword, 406, 428) && this.currentDomNode != null)
            {
                RaF node = this.currentDomNode;
                node.j = TwoPartConcatProxy.B<string, string>(node.j, content, 'Ș', 520);
            }

            base.hG = this.tokenEnd;
            // Everything up to the end of the section is consumed, and the next text run starts
            // after it.
            this.state.v = this.position;
            this.hQ = this.position;
        }

        /// <summary>
        /// For a start tag, builds the element and pushes it on state.u. For an end tag, the top of
        /// state.u is popped if its X matches the name; otherwise a new element is built and the
        /// stack is left alone. On an empty stack Stack.Peek throws, and this is reported as code
        /// 201.
        /// </summary>
        private Rad ResolveElement(string name, bool isStart)
        {
            Rad element = null;
            if (isStart)
            {
                element = this.CreateElement(name);
                this.state.u.Push(element);
            }
            else
            {
                try
                {
                    element = this.state.u.Peek();
                }
                catch (Exception)
                {
                    throw new CodedException(201, TwoPartConcatProxy.B<string, string>(UnbalancedTagMessage, name, '͆', 854));
                }

                if (StringEqualsProxy.Q<string, string>(element.X, name, 586, 624))
                {
                    this.state.u.Pop();
                }
                else
                {
                    element = this.CreateElement(name);
                }
            }

            return element;
        }

        /// <summary>
        /// Splits a qualified name at its first ':' when that colon is past the first character;
        /// ':a' keeps the whole name with an empty prefix. Unprefixed names are looked up too, with
        /// the empty prefix.
        /// </summary>
        private Rad CreateElement(string qualifiedName)
        {
            int colon = StringIndexOfProxy.V<string>(qualifiedName, ':', '̇', 842);
            string localName;
            string prefix;
            if (colon > 0)
            {
                localName = TextByteUtil.BI(qualifiedName, colon + 1);
                prefix = TextByteUtil.Sk(qualifiedName, 0, colon);
            }
            else
            {
                localName = qualifiedName;
                prefix = "";
            }

            string uri = this.LookupElementNamespace(prefix);
            return new Rad(prefix, localName, uri, qualifiedName);
        }

        /// <summary>
        /// An unknown prefix throws code h unless bit 2 of hh is set. In that case it is reported
        /// through YI and the URI is empty.
        /// </summary>
        private string LookupElementNamespace(string prefix)
        {
            object scope = this.namespaceScopes.P(prefix);
            if (scope is Rag)
            {
                return ((Rag)scope).f();
            }

            string message = "Unknown element prefix (can't find namespace).";
            if (!this.X())
            {
                throw new CodedException(h, message);
            }

            this.YI(h, message);
            return "";
        }

        /// <summary>
        /// Unlike elements, an attribute without a prefix gets an empty URI without any lookup. An
        /// unknown prefix throws 203 unless bit 1 of hh is set.
        /// </summary>
        private string LookupAttributeNamespace(string prefix)
        {
            if (!(prefix != null && aR.h<string>(prefix, '̵', '͐') != 0))
            {
                return "";
            }

            object scope = this.namespaceScopes.P(prefix);
            if (scope is Rag)
            {
                return ((Rag)scope).f();
            }

            string message = "Unknown attribute prefix (can't find namespace).";
            if (!this.f())
            {
                throw new CodedException(203, message);
            }

            this.YI(203, message);
            return "";
        }

        /// <summary>
        /// Drops everything up to the first ':' when that colon is past the first character; other
        /// names are returned unchanged.
        /// </summary>
        private string LocalName(string qualifiedName)
        {
            int colon = StringIndexOfProxy.V<string>(qualifiedName, ':', '~', 51);
            if (colon > 0)
            {
                return TextByteUtil.BI(qualifiedName, colon + 1);
            }

            return qualifiedName;
        }

        /// <summary>
        /// Used when CacheContent is off. It drops the consumed start of t before appending, then
        /// rebases every offset so each still points at the same character.
        /// </summary>
        private void AppendInput(string text)
        {
            // In text state, a pending run that begins before base.hG moves the cut back to
            // state.v so the unsent text survives; base.hG is lowered to match.
            if (this.hF == TextState && this.state.v < base.hG)
            {
                RLZ.K<StringBuilder>(this.t, 0, this.state.v, 'š', 'Ş');
                base.hG = this.state.v;
            }
            else if (base.hG > 0)
            {
                // Otherwise the cut is base.hG, capped at the buffer length.
                RLZ.K<StringBuilder>(this.t, 0, base.hG < Rgj.e<StringBuilder>(this.t, '˙', 685) ? base.hG : Rgj.e<StringBuilder>(this.t, 'Ř', 300), 'ĕ', 'Ī');
            }

            // Each offset drops by base.hG, clamped at 0, and base.hG returns to 0. Example:
            // base.hG 40, position 70, hQ 45 and hX 30 give 30, 5 and 0.
            if (base.hG > 0)
            {
                this.hQ = this.hQ < base.hG ? 0 : this.hQ - base.hG;
                this.hX = this.hX < base.hG ? 0 : this.hX - base.hG;
                this.state.v = this.state.v < base.hG ? 0 : this.state.v - base.hG;
                this.hb = this.hb < base.hG ? 0 : this.hb - base.hG;
                this.tokenEnd = this.tokenEnd < base.hG ? 0 : this.tokenEnd - base.hG;
                this.position = this.position < base.hG ? 0 : this.position - base.hG;
                this.ha = this.ha < base.hG ? 0 : this.ha - base.hG;
                this.state.O = this.state.O < base.hG ? 0 : this.state.O - base.hG;
                base.hG = 0;
            }

            this.t.Append(text);
        }

        /// <summary>
        /// Splits the name like CreateElement. The 'xml' prefix maps to the fixed XML namespace URI
        /// without a lookup; other prefixes go through LookupAttributeNamespace.
        /// </summary>
        private Rad CreateAttribute(string qualifiedName)
        {
            string localName = qualifiedName;
            string uri = "";
            string prefix = "";
            int colon = StringIndexOfProxy.V<string>(qualifiedName, ':', '̱', 892);
            if (colon > 0)
            {
                prefix = TextByteUtil.Sk(qualifiedName, 0, colon);
                if (StringEqualsProxy.Q<string, string>(prefix, "xml", 843, 881))
                {
                    uri = "http://www.w3.org/XML/1998/namespace";
                }

                localName = TextByteUtil.BI(qualifiedName, colon + 1);
            }

            if (uri.Length == 0)
            {
                uri = this.LookupAttributeNamespace(prefix);
            }

            return new Rad(prefix, localName, uri, qualifiedName);
        }

        /// <summary>
        /// Scans up to end, then calls B() when checkPendingException is on.
        /// </summary>
        private void Process(int end)
        {
            this.Scan(end);
            if (this.checkPendingException)
            {
                this.B();
            }
        }

        /// <summary>
        /// Core state machine. It consumes t from position up to end and dispatches on hF. States
        /// only move offsets; the Emit, Flush and End helpers slice t once a token is complete.
        /// </summary>
        private void Scan(int end)
        {
            bool isWhitespace;
            bool isClose;
            bool isEquals;
            bool isSlash;
            bool selfClosing;
            string text;
            // position is advanced before the switch, so inside a state position - 1 indexes c and
            // position - 2 the character before it. Inner loops fetch more characters themselves
            // and return when position reaches end. hF is left as it is, so the next chunk resumes
            // in the same state.
            while (this.position != end)
            {
                char c = nFQ.T<StringBuilder>(this.t, this.position, 553, 637);
                this.position++;
                switch (this.hF)
                {
                    case AfterMarkupState:
                    case TextState:
                        // Whitespace right after markup is skipped. The pending run that started
                        // at state.v then spans it.
                        if (this.hF == AfterMarkupState)
                        {
                            while ((this.charClasses[c] & WhitespaceFlag) != 0)
                            {
                                if (this.position == end)
                                {
                                    return;
                                }

                                c = nFQ.T<StringBuilder>(this.t, this.position++, 787, 839);
                            }

                            // If '<' follows, or whitespace is not preserved, the skipped run is
                            // sent as ignorable. With preserveWhitespace and ordinary text
                            // following, it stays in the run and becomes part of that text.
                            if (c == '<' || !this.preserveWhitespace)
                            {
                                this.tokenEnd = this.position - 1;
                                this.hb = this.position - 1;
                                this.hQ = this.position - 1;
                                this.FlushText(FlushIgnorable);
                            }

                            this.hF = TextState;
                        }

                        while (true)
                        {
                            // '&' ends the text before it (hb) and starts an entity name just
                            // after it (ha).
                            if (c == '&' && !this.state.i)
                            {
                                this.hb = this.position - 1;
                                this.ha = this.position;
                                this.hF = TextEntityState;
                                break;
                            }

                            // '<' ends the text run. FlushBeforeMarkup sends it with trailing
                            // whitespace split off, and hQ marks where a tag name would start.
                            if (c == '<')
                            {
                                this.tokenEnd = this.position - 1;
                                this.hb = this.position - 1;
                                this.hQ = this.position;
                                this.FlushText(FlushBeforeMarkup);
                                this.hF = TagOpenState;
                                break;
                            }

                            // With state.S on, each newline flushes the line so far; see the line
                            // mode of FlushText.
                            if (c == '\n' && this.state.S)
                            {
                                this.tokenEnd = this.position;
                                this.hb = this.position;
                                this.FlushText(FlushLine);
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 690, 742);
                        }

                        break;
                    case TextEntityState:
                        while (true)
                        {
                            // An entity name ends at the first character that is neither a name
                            // character nor '#'. Only ';' is consumed as the terminator. Any other
                            // character is stepped back so that the text state sees it again, for
                            // example the '<' in "&amp<".
                            if ((this.charClasses[c] & NameCharFlag) == 0 && c != '#')
                            {
                                // state.O is the terminator's index, so ha..state.O is the name
                                // without '&' or terminator. The text before '&' is sent first,
                                // because hb still points at the '&'.
                                this.tokenEnd = this.position;
                                this.state.O = this.position - 1;
                                this.FlushText(FlushPlainText);
                                text = this.ResolveEntity(c);
                                // hb moves past ';', or up to a terminator that will be scanned
                                // again, so EmitEntityText restarts the run right after the
                                // entity.
                                this.hb = c == ';' ? this.position : this.position - 1;
                                this.EmitEntityText(text);
                                this.hF = TextState;
                                if (c != ';')
                                {
                                    this.position--;
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 468, 384);
                        }

                        break;
                    case UnquotedValueEntityState:
                        while (true)
                        {
                            // Same end rule as in text. The value text before '&' and the resolved
                            // entity go into state.L. After ';' the value restarts past it;
                            // otherwise the terminator is scanned again in UnquotedValueState,
                            // where whitespace or '>' ends the attribute.
                            if ((this.charClasses[c] & NameCharFlag) == 0 && c != '#')
                            {
                                this.tokenEnd = this.position;
                                this.state.O = this.position - 1;
                                text = this.ResolveEntity(c);
                                if (this.hX > this.hQ)
                                {
                                    this.state.L.Fz(this.Q(this.hQ, this.hX));
                                }

                                this.state.L.Fz(text);
                                this.hF = UnquotedValueState;
                                if (c != ';')
                                {
                                    this.position--;
                                }
                                else
                                {
                                    this.hQ = this.position;
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 167, 243);
                        }

                        break;
                    case SingleQuotedValueEntityState:
                        while (true)
                        {
                            // As for unquoted values, but scanning returns to the quoted state,
                            // which ends only at the matching quote.
                            if ((this.charClasses[c] & NameCharFlag) == 0 && c != '#')
                            {
                                this.tokenEnd = this.position;
                                this.state.O = this.position - 1;
                                text = this.ResolveEntity(c);
                                this.state.L.Fz(this.Q(this.hQ, this.hX));
                                this.state.L.Fz(text);
                                this.hF = SingleQuotedValueState;
                                if (c != ';')
                                {
                                    this.position--;
                                }
                                else
                                {
                                    this.hQ = this.position;
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 831, 875);
                        }

                        break;
                    case DoubleQuotedValueEntityState:
                        while (true)
                        {
                            if ((this.charClasses[c] & NameCharFlag) == 0 && c != '#')
                            {
                                this.tokenEnd = this.position;
                                this.state.O = this.position - 1;
                                text = this.ResolveEntity(c);
                                this.state.L.Fz(this.Q(this.hQ, this.hX));
                                this.state.L.Fz(text);
                                this.hF = DoubleQuotedValueState;
                                if (c != ';')
                                {
                                    this.position--;
                                }
                                else
                                {
                                    this.hQ = this.position;
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 539, 591);
                        }

                        break;
                    case ProcessingInstructionState:
                        while (true)
                        {
                            // An instruction ends only at '?>'; a lone '>' stays inside it. hX is
                            // the '?', so the text excludes '?>'. In '<?>' the one '?' serves both
                            // ends, and the text is empty.
                            if (c == '>' && nFQ.T<StringBuilder>(this.t, this.position - 2, 75, 31) == '?')
                            {
                                this.tokenEnd = this.position;
                                this.hX = this.position - 2;
                                this.EmitProcessingInstruction();
                                this.hF = AfterMarkupState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 808, 892);
                        }

                        break;
                    case CommentOpenState:
                        // '<!-' opens a comment only when another '-' follows; any other character
                        // turns it into a declaration.
                        if (c == '-')
                        {
                            this.hQ = this.position;
                            this.hF = CommentState;
                        }
                        else
                        {
                            this.hF = DeclarationState;
                        }

                        break;
                    case CommentState:
                        while (true)
                        {
                            if (c == '-')
                            {
                                this.hF = CommentDashState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 569, 621);
                        }

                        break;
                    case CommentDashState:
                        // The second '-' ends the body: hX is the index of the first dash, and
                        // tokenEnd counts the expected '>'. The comment is sent here, before the
                        // '>' is checked. Example: '<!--hi-->' gives 'hi'.
                        if (c == '-')
                        {
                            this.tokenEnd = this.position + 1;
                            this.hX = this.position - 2;
                            this.EmitComment();
                            this.hF = CommentEndState;
                        }
                        else
                        {
                            this.hF = CommentState;
                        }

                        break;
                    case CommentEndState:
                        // With HTML-style comments allowed, extra dashes and one class of
                        // characters (tested by the helper) are skipped. Without it, anything
                        // other than '>' after "--" is an error.
                        if (this.state.h)
                        {
                            if (c == '-')
                            {
                                break;
                            }

                            if (nYQ.k(c, 812, 839))
                            {
                                break;
                            }
                        }

                        if (c != '>')
                        {
                            throw new CodedException(G, "Invalid XML: extra characters in comment declaration.");
                        }

                        // The text run restarts after '>'.
                        this.state.v = this.position;
                        this.hF = AfterMarkupState;
                        break;
                    case MarkedSectionOpenState:
                        while (true)
                        {
                            // The keyword runs from hQ, just after '<![', to the next '['. The
                            // content run then starts after that '['.
                            if (c == '[')
                            {
                                this.hF = MarkedSectionContentState;
                                this.state.v = this.position;
                                this.hX = this.position - 1;
                                break;
                            }

                            // A ']>' before any '[' ends the section here, and the keyword runs up
                            // to the ']'.
                            if (c == '>' && nFQ.T<StringBuilder>(this.t, this.position - 2, 110, 58) == ']')
                            {
                                this.tokenEnd = this.position;
                                this.hX = this.position - 2;
                                this.EmitMarkedSection();
                                this.hF = TextState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 473, 397);
                        }

                        break;
                    case MarkedSectionContentState:
                        while (true)
                        {
                            // Content ends only at ']]>'; '<' and '&' inside it are not special.
                            // hb is set to the first ']' so the content excludes ']]>'.
                            if (c == '>' && nFQ.T<StringBuilder>(this.t, this.position - 2, 966, 914) == ']' && nFQ.T<StringBuilder>(this.t, this.position - 3, 600, 524) == ']')
                            {
                                this.tokenEnd = this.position;
                                this.hb = this.position - 3;
                                this.EmitMarkedSection();
                                this.hF = TextState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 165, 241);
                        }

                        break;
                    case MarkupDeclarationState:
                        // Dispatch after '<!'. '[' opens a marked section and '-' a possible
                        // comment. '>' ends an empty '<!>' with nothing reported. Anything else
                        // starts a declaration.
                        switch (c)
                        {
                            case '[':
                                this.hQ = this.position;
                                this.hF = MarkedSectionOpenState;
                                break;
                            case '-':
                                this.hF = CommentOpenState;
                                break;
                            case '>':
                                this.state.v = this.position;
                                this.hF = AfterMarkupState;
                                break;
                            default:
                                this.hF = DeclarationState;
                                break;
                        }

                        break;
                    case DeclarationState:
                        // A declaration ends at the first '>' outside quotes and outside a [ ]
                        // subset. Example: '<!DOCTYPE a [<!ENTITY x ">">]>' ends at the last '>'.
                        while (this.hF == DeclarationState)
                        {
                            switch (c)
                            {
                                case '>':
                                    this.tokenEnd = this.position;
                                    this.hX = this.position - 1;
                                    this.EmitDeclaration();
                                    this.hF = AfterMarkupState;
                                    break;
                                case '[':
                                    this.hF = DeclarationSubsetState;
                                    break;
                                case '"':
                                    this.hF = DeclarationDoubleQuoteState;
                                    break;
                                case '\'':
                                    this.hF = DeclarationSingleQuoteState;
                                    break;
                                default:
                                    if (this.position == end)
                                    {
                                        return;
                                    }

                                    c = nFQ.T<StringBuilder>(this.t, this.position++, 629, 545);
                                    break;
                            }
                        }

                        break;
                    case DeclarationSubsetState:
                        while (this.hF == DeclarationSubsetState)
                        {
                            // Inside the subset only ']' matters; quotes there are not tracked.
                            if (c == ']')
                            {
                                this.hF = DeclarationState;
                            }
                            else
                            {
                                if (this.position == end)
                                {
                                    return;
                                }

                                c = nFQ.T<StringBuilder>(this.t, this.position++, 56, 108);
                            }
                        }

                        break;
                    case DeclarationSingleQuoteState:
                        while (this.hF == DeclarationSingleQuoteState)
                        {
                            if (c == '\'')
                            {
                                this.hF = DeclarationState;
                            }
                            else
                            {
                                if (this.position == end)
                                {
                                    return;
                                }

                                c = nFQ.T<StringBuilder>(this.t, this.position++, 557, 633);
                            }
                        }

                        break;
                    case DeclarationDoubleQuoteState:
                        while (this.hF == DeclarationDoubleQuoteState)
                        {
                            if (c == '"')
                            {
                                this.hF = DeclarationState;
                            }
                            else
                            {
                                if (this.position == end)
                                {
                                    return;
                                }

                                c = nFQ.T<StringBuilder>(this.t, this.position++, 790, 834);
                            }
                        }

                        break;
                    case TagOpenState:
                    case TagNameState:
                        // TagOpenState runs once per tag: hT gets the '<' index and the first
                        // character is checked. The state becomes TagNameState before the name
                        // loop, so a chunk ending inside the name resumes without repeating these
                        // checks.
                        if (this.hF == TagOpenState)
                        {
                            this.hT = this.position - 2;
                            // A '<' followed by anything other than a name-start character, '/',
                            // '?' or '!' is text: the run restarts at the '<' and c is scanned
                            // again. Example: in 'a < b', 'a' was already sent and '< b' becomes
                            // text.
                            if ((this.charClasses[c] & NameStartFlag) == 0 && c != '/' && c != '?' && c != '!')
                            {
                                this.state.v = this.position - 2;
                                this.hF = TextState;
                                this.position--;
                                break;
                            }

                            this.hF = TagNameState;
                        }

                        // '!', '?' and '/' are not name characters, so for them this loop ends at
                        // once.
                        while ((this.charClasses[c] & NameCharFlag) != 0)
                        {
                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 160, 244);
                        }

                        this.tokenEnd = this.position;
                        if (c == '!')
                        {
                            // Pending text is sent before a declaration, comment, marked section
                            // or instruction begins; hQ marks the start of its body.
                            this.hQ = this.position;
                            this.FlushText(FlushPlainText);
                            this.hF = MarkupDeclarationState;
                        }
                        else if (c == '?')
                        {
                            this.hQ = this.position;
                            this.FlushText(FlushPlainText);
                            this.hF = ProcessingInstructionState;
                        }
                        else if (c == '/' && nFQ.T<StringBuilder>(this.t, this.position - 2, 698, 750) == '<')
                        {
                            this.hF = EndTagOpenState;
                            this.hQ = this.position;
                        }
                        else if (this.inScript)
                        {
                            this.state.v = this.state.v - 1;
                            this.hF = TextState;
                            this.position--;
                        }
                        else
                        {
                            // For a start tag name, hX is the terminator's index. '>' closes the
                            // tag at once; anything else, whitespace or '/', continues in
                            // InTagState.
                            this.hX = this.position - 1;
                            this.EndTagName();
                            if (c == '>')
                            {
                                this.state.v = this.position;
                                if (nFQ.T<StringBuilder>(this.t, this.position - 2, 914, 966) == '/')
                                {
                                    this.EmptyElement();
                                }
                                else
                                {
                                    this.StartElement(false);
                                }

                                this.hF = AfterMarkupState;
                            }
                            else
                            {
                                this.hF = InTagState;
                            }
                        }

                        break;
                    case InTagState:
                        // Skips whitespace and '/' between attributes. '>' closes the tag as empty
                        // when the character before it is '/', as in '<a />'. Any other character
                        // starts an attribute name.
                        while ((this.charClasses[c] & WhitespaceFlag) != 0 || c == '/')
                        {
                            this.state.v = this.position;
                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 583, 531);
                        }

                        if (c == '>')
                        {
                            this.tokenEnd = this.position;
                            this.state.v = this.position;
                            if (nFQ.T<StringBuilder>(this.t, this.position - 2, 349, 265) == '/')
                            {
                                this.EmptyElement();
                            }
                            else
                            {
                                this.StartElement(false);
                            }

                            this.hF = AfterMarkupState;
                        }
                        else
                        {
                            this.hQ = this.position - 1;
                            this.hF = AttributeNameState;
                        }

                        break;
                    case AttributeNameState:
                        while (true)
                        {
                            // A name ends at whitespace, '>', '=' or '/'. With '>' or '/' the
                            // attribute has no value and is stored with an empty one: after
                            // EndAttributeName, hQ equals position, so hX = position - 1 lies
                            // before it. Example: '<a b>' gives b = ''.
                            isWhitespace = (this.charClasses[c] & WhitespaceFlag) != 0;
                            isClose = c == '>';
                            isEquals = c == '=';
                            isSlash = c == '/';
                            if (isWhitespace || isClose || isEquals || isSlash)
                            {
                                this.hX = this.position - 1;
                                this.EndAttributeName();
                                if (isWhitespace)
                                {
                                    this.hF = AfterAttributeNameState;
                                    this.hQ = this.position;
                                }
                                else if (isEquals)
                                {
                                    this.hF = BeforeAttributeValueState;
                                }
                                else
                                {
                                    this.hX = this.position - 1;
                                    this.EndAttribute();
                                    if (isClose)
                                    {
                                        this.state.v = this.position;
                                        if (nFQ.T<StringBuilder>(this.t, this.position - 2, 946, 998) == '/')
                                        {
                                            this.EmptyElement();
                                        }
                                        else
                                        {
                                            this.StartElement(false);
                                        }

                                        this.hF = AfterMarkupState;
                                    }
                                    else
                                    {
                                        this.hF = InTagState;
                                    }
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 820, 864);
                        }

                        break;
                    case AfterAttributeNameState:
                        // After whitespace, '=' still introduces a value and '>' closes the tag
                        // with the attribute empty. Any other character ends the attribute empty
                        // and starts the next name, as with c in '<a b c=1>'.
                        while ((this.charClasses[c] & WhitespaceFlag) != 0)
                        {
                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 992, 948);
                        }

                        this.hQ = this.position - 1;
                        switch (c)
                        {
                            case '>':
                                this.tokenEnd = this.position;
                                this.hX = this.position - 1;
                                this.EndAttribute();
                                if (nFQ.T<StringBuilder>(this.t, this.position - 2, 380, 296) == '/')
                                {
                                    this.EmptyElement();
                                }
                                else
                                {
                                    this.StartElement(false);
                                }

                                this.hF = AfterMarkupState;
                                break;
                            case '=':
                                this.hF = BeforeAttributeValueState;
                                break;
                            default:
                                this.hX = this.position - 1;
                                this.EndAttribute();
                                this.hQ = this.position - 1;
                                this.hF = AttributeNameState;
                                break;
                        }

                        break;
                    case BeforeAttributeValueState:
                        // Under validation, '=' followed directly by '>' throws G; otherwise it
                        // stores an empty value and closes the tag. A quote starts a quoted value
                        // just past it, and '&' starts an entity with the accumulator cleared. Any
                        // other character starts an unquoted value.
                        while ((this.charClasses[c] & WhitespaceFlag) != 0)
                        {
                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 795, 847);
                        }

                        switch (c)
                        {
                            case '>':
                                if (this.validate)
                                {
                                    throw new CodedException(G, "Invalid XML markup.");
                                }

                                this.tokenEnd = this.position;
                                this.hX = this.position - 1;
                                this.EndAttribute();
                                if (nFQ.T<StringBuilder>(this.t, this.position - 2, 1011, 935) == '/')
                                {
                                    this.EmptyElement();
                                }
                                else
                                {
                                    this.StartElement(false);
                                }

                                this.hF = AfterMarkupState;
                                break;
                            case '\'':
                                this.hF = SingleQuotedValueState;
                                this.hQ = this.position;
                                break;
                            case '"':
                                this.hF = DoubleQuotedValueState;
                                this.hQ = this.position;
                                break;
                            case '&':
                                this.hF = UnquotedValueEntityState;
                                this.ha = this.position;
                                this.state.n = true;
                                this.state.L.O(0);
                                break;
                            default:
                                this.hQ = this.position - 1;
                                this.hF = UnquotedValueState;
                                break;
                        }

                        break;
                    case UnquotedValueState:
                        // An unquoted value ends at whitespace or '>'. A '/>' right after it makes
                        // the element empty and keeps the '/' out of the value: '<a b=1/>' gives b
                        // = '1'. Here '&' starts an entity whatever state.i says.
                        while (true)
                        {
                            isClose = c == '>';
                            if (c == '&')
                            {
                                if (!this.state.n)
                                {
                                    this.state.n = true;
                                    this.state.L.O(0);
                                }

                                this.hX = this.position - 1;
                                this.hF = UnquotedValueEntityState;
                                this.ha = this.position;
                                break;
                            }

                            if ((this.charClasses[c] & WhitespaceFlag) != 0 || isClose)
                            {
                                this.hX = this.position - 1;
                                selfClosing = nFQ.T<StringBuilder>(this.t, this.position - 2, 758, 674) == '/';
                                if (isClose && selfClosing)
                                {
                                    this.hX = this.position - 2;
                                }

                                this.tokenEnd = this.position;
                                this.EndAttribute();
                                if (isClose)
                                {
                                    this.state.v = this.position;
                                    if (selfClosing)
                                    {
                                        this.EmptyElement();
                                    }
                                    else
                                    {
                                        this.StartElement(false);
                                    }

                                    this.hF = AfterMarkupState;
                                }
                                else
                                {
                                    this.hF = InTagState;
                                }

                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 138, 222);
                        }

                        break;
                    case SingleQuotedValueState:
                        while (true)
                        {
                            // A quoted value ends only at its own quote; the other quote character
                            // and '>' are ordinary. The first '&' switches value building to
                            // state.L, and hX marks the text before it.
                            if (c == '&' && !this.state.i)
                            {
                                if (!this.state.n)
                                {
                                    this.state.n = true;
                                    this.state.L.O(0);
                                }

                                this.hX = this.position - 1;
                                this.ha = this.position;
                                this.hF = SingleQuotedValueEntityState;
                                break;
                            }

                            if (c == '\'')
                            {
                                this.hX = this.position - 1;
                                this.EndAttribute();
                                this.hF = InTagState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 214, 130);
                        }

                        break;
                    case DoubleQuotedValueState:
                        while (true)
                        {
                            if (c == '&' && !this.state.i)
                            {
                                if (!this.state.n)
                                {
                                    this.state.n = true;
                                    this.state.L.O(0);
                                }

                                this.hX = this.position - 1;
                                this.ha = this.position;
                                this.hF = DoubleQuotedValueEntityState;
                                break;
                            }

                            if (c == '"')
                            {
                                this.hX = this.position - 1;
                                this.EndAttribute();
                                this.hF = InTagState;
                                break;
                            }

                            if (this.position == end)
                            {
                                return;
                            }

                            c = nFQ.T<StringBuilder>(this.t, this.position++, 341, 257);
                        }

                        break;
                    case EndTagOpenState:
                    case EndTagNameState:
                        // An end tag name starts right after '</'; '</' followed by a character
                        // that cannot start a name goes back to text, as in '</ a>'. If the name
                        // loop stops at a chunk end, this state resumes: the '/' test then fails
                        // because position - 2 is a name character, so the loop just continues.
                        if (this.hF == EndTagOpenState)
                        {
                            if (nFQ.T<StringBuilder>(this.t, this.position - 2, 737, 693) == '/' && (this.charClasses[c] & NameStartFlag) == 0)
                            {
                                this.state.v = this.state.v - 1;
                                this.hF = TextState;
                                this.position--;
                                break;
                            }

                            while ((this.charClasses[c] & NameCharFlag) != 0)
                            {
                                if (this.position == end)
                                {
                                    return;
                                }

                                c = this.t[this.position++];
                            }

                            this.hF = EndTagNameState;
                            this.hX = this.position - 1;
                        }

                        // Whitespace after the name is skipped here, and the first other character
                        // ends the tag. '>' returns to after-markup; anything else goes to
                        // AfterEndTagState to wait for '>'.
                        if ((this.charClasses[c] & WhitespaceFlag) == 0)
                        {
                            this.tokenEnd = this.position;
                            this.EndElement(false);
                            this.hF = c != '>' ? AfterEndTagState : AfterMarkupState;
                        }

                        break;
                    case AfterEndTagState:
                        // Other characters after an end tag's name, as in '</a b>', throw G under
                        // validation; otherwise they are skipped up to '>'. The end event has
                        // already been sent by this point, and scanning then resumes in plain text
                        // state.
                        if (this.validate)
                        {
                            throw new CodedException(G, "Invalid XML markup.");
                        }

                        if (c == '>')
                        {
                            this.hF = TextState;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Copy-on-write for the class table. While charClasses is still the shared array x, it is
        /// replaced by a same-length array filled from x through RMO.y. Once it is private, later
        /// changes reuse it.
        /// </summary>
        private void EnsureOwnCharClasses()
        {
            if (this.charClasses == x)
            {
                this.charClasses = new byte[x.Length];
                RMO.y(x, 0, this.charClasses, 0, x.Length);
            }
        }

        /// <summary>
        /// Event hooks. Each forwards to the listener when one is set, and each is virtual, so a
        /// subclass can receive the events without a listener. This one gets character data,
        /// including resolved entity text.
        /// </summary>
        public virtual void hW(string text)
        {
            if (this.state.p != null)
            {
                this.state.p.jo(text);
            }
        }

        /// <summary>
        /// Start of a namespace declaration's scope, sent from EndAttribute under validation.
        /// </summary>
        public virtual void kI(string prefix, string uri)
        {
            if (this.state.p != null)
            {
                this.state.p.Yj(prefix, uri);
            }
        }

        /// <summary>
        /// Sent from EndElement for each namespace of the closing scope.
        /// </summary>
        public virtual void hp(string prefix)
        {
            if (this.state.p != null)
            {
                this.state.p.jG(prefix);
            }
        }

        /// <summary>
        /// Whitespace that FlushText reports as ignorable.
        /// </summary>
        public virtual void hn(string text)
        {
            if (this.state.p != null)
            {
                this.state.p.jd(text);
            }
        }

        /// <summary>
        /// The listener receives the entity name and a one-element array holding the current text.
        /// The buffer is then rebuilt from whatever slot 0 holds after the call.
        /// </summary>
        public virtual void kR(string entity, Riw value)
        {
            if (this.state.p != null)
            {
                string[] values = new string[1];
                values[0] = value.B();
                this.state.p.YG(entity, values);
                value.O(0);
                value.Fz(values[0]);
            }
        }

        /// <summary>
        /// Start tag; uri is empty when neither DOM building nor validation is on.
        /// </summary>
        public virtual void ld(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            if (this.state.p != null)
            {
                this.state.p.lW(uri, localName, qualifiedName, isEmpty);
            }
        }

        /// <summary>
        /// End tag, with the same argument rules as ld.
        /// </summary>
        public virtual void lj(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            if (this.state.p != null)
            {
                this.state.p.lU(uri, localName, qualifiedName, isEmpty);
            }
        }

        /// <summary>
        /// Does nothing by default, so with streamAttributes on, attribute pairs reach only an
        /// override of this method.
        /// </summary>
        public virtual void g(string name, string value)
        {
        }

        /// <summary>
        /// Text of a processing instruction.
        /// </summary>
        public virtual void ho(string text)
        {
            if (this.state.p != null)
            {
                this.state.p.jb(text);
            }
        }

        /// <summary>
        /// Body of a comment.
        /// </summary>
        public virtual void hq(string text)
        {
            if (this.state.p != null)
            {
                this.state.p.jq(text);
            }
        }

        /// <summary>
        /// Keyword and content of a marked section.
        /// </summary>
        public virtual void kY(string keyword, string content)
        {
            if (this.state.p != null)
            {
                this.state.p.Yd(keyword, content);
            }
        }

        /// <summary>
        /// Declaration hook. Because this method hides the inherited member named hG, this class
        /// writes the offset as base.hG.
        /// </summary>
        public virtual void hG(string text)
        {
            if (this.state.p != null)
            {
                this.state.p.jj(text);
            }
        }

        /// <summary>
        /// Error report, used instead of throwing when a bad-prefix bit allows it.
        /// </summary>
        public override void YI(int code, string message)
        {
            if (this.state.p != null)
            {
                this.state.p.YI(code, message);
            }
        }
    }
}
