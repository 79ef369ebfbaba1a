/*
 * Loads, edits and writes RSS feed documents. Raw feed bytes are kept in m_state.F: parseRSS
 * decodes them, using the encoding named in the XML prolog when there is one, then resets all
 * state and walks the parsed XML into the channel object m_state.x and the item list m_state.y.
 * Setters mark the flag m_state.s. When that flag or any item's hpy flag is set, v() rebuilds the
 * XML from the objects; otherwise it returns the stored bytes as text. Paths such as
 * "channel/title" or "item[1]/link@attr" pick a node, property and attribute to read or write.
 * Events from the base class are passed on to an optional sink given to the constructor.
 */
namespace kwo170n 
{
    using MelmeTro.OdataOps;
    using System;
    using System.Collections;
    using System.IO;
    
    /// <summary>
    /// Of the IXmlParseListener callbacks, jb is the only one that does any work; the rest are
    /// empty.
    /// </summary>
    internal sealed class Rju : Rdp, Rji, IXmlParseListener
    {
        /// <summary>
        /// The value 230 is also thrown as a literal for an out-of-range RSS version and for
        /// rejected Atom content.
        /// </summary>
        public const int hpf = 230;
        
        public const int F = 231;
        
        /// <summary>
        /// Error code thrown for any item or namespace index that is out of range.
        /// </summary>
        public const int R = 232;
        
        /// <summary>
        /// The value 233 is thrown as a literal for unknown property and attribute names in paths.
        /// </summary>
        public const int hpg = 233;
        
        private const int CRSSTATUS_OPERATIONINPROGRESS = 230;
        
        /// <summary>
        /// Removed from the start of the feed text before it is handed to the XML parser.
        /// </summary>
        private const string CRSS_LEADING_MARK = "ȹƇƑ";
        
        private const int CRSS_DEF_MAX_ITEMS = 0;
        
        private const int CRSS_ATOM_11 = 1;
        
        private const int CRSS_ATOM_10 = 2;
        
        /// <summary>
        /// These four constants equal the entries of m_arrValueFormats.
        /// </summary>
        public const int hpk = 0;
        
        public const int M = 1;
        
        public const int u = 2;
        
        public const int hpl = 4;
        
        private const int CRSS_VALUE_IMAGE_DESCRIPTION = 0;
        
        private const int CRSS_VALUE_IMAGE_TITLE = 1;
        
        private const int CRSS_VALUE_IMAGE_LINK = 2;
        
        private const int CRSS_VALUE_IMAGE_WIDTH = 3;
        
        public const int D = 0;
        
        public const int I = 1;
        
        /// <summary>
        /// Indexed by m_nRssVersion. Index 0 writes no version attribute, and r() accepts exactly
        /// the indexes 0 to 3.
        /// </summary>
        private static string[] m_arrRSSVersions;
        
        private static int[] m_arrValueFormats;
        
        /// <summary>
        /// Keys are property names. Children of image and textInput use "parent/child" keys such as
        /// "image/url", which is the form that i() and y() produce after adding the "channel/"
        /// prefix.
        /// </summary>
        private static Hashtable m_htChannelProps;
        
        private static Hashtable m_htCategoryProps;
        
        private static Hashtable m_htEnclosureProps;
        
        private static Hashtable m_htItemProps;
        
        /// <summary>
        /// Entries may be null until L fills them. After each parse the list is replaced by the one
        /// the XML parser returns.
        /// </summary>
        private ObjectVector m_arrNamespaces;
        
        /// <summary>
        /// Index into m_arrRSSVersions. bp() and parseRSS set it to 3 ("2.0"), and a matching
        /// version attribute then overrides it.
        /// </summary>
        private int m_nRssVersion;
        
        /// <summary>
        /// Text written before the root element. When it is empty, generateRSS writes a default
        /// UTF-8 XML declaration instead.
        /// </summary>
        private string m_sXMLProlog;
        
        private RYQ m_xmlRSS;
        
        private RQY m_pSink;
        
        /// <summary>
        /// Value format, 0 or 1. generateRSS passes it to each changed item before writing that
        /// item.
        /// </summary>
        public int hpv;
        
        /// <summary>
        /// Holds the channel (x), the item list (y), the maximum item count (k, where -1 means no
        /// limit), the raw bytes (F), the changed flag (s) and the helper P.
        /// </summary>
        private Yw.t m_state;
        
        /// <summary>
        /// Fills the lookup tables once per type. Each RjZ gets a required level first and a
        /// capability level second, and RjZ.i and RjZ.w test a level against them.
        /// </summary>
        static Rju()
        {
            m_arrRSSVersions = new string[] {
                    "",
                    "0.91",
                    "0.92",
                    "2.0"};
            m_arrValueFormats = new int[] {
                    0,
                    1,
                    2,
                    4};
            m_htChannelProps = new Hashtable();
            m_htCategoryProps = new Hashtable();
            m_htEnclosureProps = new Hashtable();
            m_htItemProps = new Hashtable();
            HashtableProxy.w(m_htChannelProps, "title", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "link", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "description", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "language", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "copyright", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "managingEditor", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "webMaster", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "pubDate", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "lastBuildDate", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "docs", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "ttl", new RjZ(4, 0));
            HashtableProxy.w(m_htChannelProps, "generator", new RjZ(4, 0));
            HashtableProxy.w(m_htChannelProps, "rating", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "skipHours", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "skipDays", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "category", new RjZ(4, 0));
            HashtableProxy.w(m_htChannelProps, "cloud", new RjZ(2, 0));
            HashtableProxy.w(m_htChannelProps, "image/description", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "image/url", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "image/title", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "image/link", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "image/width", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "image/height", new RjZ(1, 0));
            HashtableProxy.w(m_htChannelProps, "textInput/title", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "textInput/description", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "textInput/name", new RjZ(1, 1));
            HashtableProxy.w(m_htChannelProps, "textInput/link", new RjZ(1, 1));
            HashtableProxy.w(m_htItemProps, "title", new RjZ(1, 1));
            HashtableProxy.w(m_htItemProps, "description", new RjZ(1, 1));
            HashtableProxy.w(m_htItemProps, "link", new RjZ(1, 0));
            HashtableProxy.w(m_htItemProps, "author", new RjZ(4, 0));
            HashtableProxy.w(m_htItemProps, "comments", new RjZ(4, 0));
            HashtableProxy.w(m_htItemProps, "pubDate", new RjZ(4, 0));
            HashtableProxy.w(m_htItemProps, "source", new RjZ(2, 0));
            HashtableProxy.w(m_htItemProps, "category", new RjZ(2, 0));
            HashtableProxy.w(m_htItemProps, "guid", new RjZ(4, 0));
            HashtableProxy.w(m_htItemProps, "enclosure", new RjZ(2, 0));
        }
        
        /// <summary>
        /// The sink is captured only when pOr is an RQY; otherwise every event forwarder drops its
        /// event.
        /// </summary>
        public Rju(object pOr, object pOt) : 
                base(pOr, pOt)
        {
            m_state = new Yw.t();
            m_state.x = new Rwn();
            m_arrNamespaces = new ObjectVector();
            m_state.y = new ObjectVector();
            m_state.k = -1;
            m_nRssVersion = 0;
            m_sXMLProlog = "";
            m_state.F = ComponentCore.gfr;
            m_state.s = false;
            m_xmlRSS = null;
            m_state.P = null;
            gli = true;
            m_pSink = null;
            hpv = 0;
            if ((pOr is RQY))
            {
                m_pSink = ((RQY)(pOr));
            }
            // gfz starts out with UTF-8. parseRSS switches it to any encoding named in a parsed
            // prolog.
            UE(0L);
            m_xmlRSS = new RYQ(this, pOt);
            gfz.P("UTF-8");
            m_state.P = new RjE(this, pOt);
            // bp() has to run after m_xmlRSS and m_state.P exist, because it calls methods on
            // both. A CodedException from the reset is swallowed so construction still succeeds.
            try
            {
                bp();
            }
            catch (CodedException)
            {
            }
        }
        
        /// <summary>
        /// Releases the XML parser and the helper P before the base class disposes itself.
        /// </summary>
        public override void GV(bool x)
        {
            if ((m_xmlRSS != null))
            {
                m_xmlRSS.Dispose();
            }
            if ((m_state.P != null))
            {
                m_state.P.Dispose();
            }
            base.GV(x);
        }
        
        /// <summary>
        /// Replaces the whole document. parseRSS resets all state before it loads the new text.
        /// </summary>
        public void f(string pVal)
        {
            m_state.F = TextByteUtil.HP(pVal);
            this.parseRSS();
        }
        
        /// <summary>
        /// Rebuilds the XML only when something changed. A CodedException raised while generating
        /// is not rethrown: its B() text becomes the stored content, so the caller gets that text
        /// instead of the feed.
        /// </summary>
        public string v()
        {
            if ((this.needGenerateRSS() == true))
            {
                try 
                {
                    this.generateRSS();
                }
                catch (CodedException e)
                {
                    m_state.F = TextByteUtil.HP(e.B());
                }
            }
            string ret = gfz.K(m_state.F);
            return ret;
        }
        
        /// <summary>
        /// Returns true when the global flag is set or any one item's hpy flag is set. With no
        /// items and a clear flag it returns false, and the bytes last parsed are returned
        /// untouched.
        /// </summary>
        private bool needGenerateRSS()
        {
            if ((m_state.s == true))
            {
                return true;
            }
            int i;
            i = 0;
            while ((i < m_state.y.v()))
            {
                if ((this.getItem(i).hpy == true))
                {
                    return true;
                }
                i = (i + 1);
            }
            return false;
        }
        
        /// <summary>
        /// For example, 2 makes the next output carry version="0.92", and 0 leaves the version
        /// attribute out. Setting the version marks the feed as changed.
        /// </summary>
        public void r(int pVal)
        {
            if (((pVal < 0) 
                        || (pVal > 3)))
            {
                throw new CodedException(230, "Invalid RSS version.");
            }
            m_nRssVersion = pVal;
            m_state.s = true;
        }
        
        public int w()
        {
            int ret = m_nRssVersion;
            return ret;
        }
        
        /// <summary>
        /// L validates the index first and puts an empty Rag into a null slot, so the value
        /// returned is never null.
        /// </summary>
        public Rag X(int Index)
        {
            this.L(Index);
            return ((Rag)(m_arrNamespaces.i(Index)));
        }
        
        /// <summary>
        /// Throws R when Index is below 0 or at or past the namespace count. Null slots are filled
        /// lazily.
        /// </summary>
        internal void L(int Index)
        {
            if (((Index < 0)
                        || (Index >= m_arrNamespaces.v())))
            {
                throw new CodedException(R, "Invalid array index.");
            }
            if ((m_arrNamespaces.i(Index) == null))
            {
                m_arrNamespaces.f(new Rag(), Index);
            }
        }
        
        public ObjectVector Q()
        {
            ObjectVector ret = m_arrNamespaces;
            return ret;
        }
        
        public Rwn N()
        {
            Rwn ret = m_state.x;
            return ret;
        }
        
        /// <summary>
        /// Replaces the channel object without setting the changed flag.
        /// </summary>
        public void m(Rwn pVal)
        {
            m_state.x = pVal;
        }
        
        public ObjectVector i()
        {
            ObjectVector ret = m_state.y;
            return ret;
        }
        
        public int f()
        {
            int ret = m_state.y.v();
            return ret;
        }
        
        private void checkItemIndex(int Index)
        {
            if (((Index < 0)
                        || (Index >= m_state.y.v())))
            {
                throw new CodedException(R, "Invalid array index.");
            }
        }
        
        private RwE getItem(int Index)
        {
            checkItemIndex(Index);
            return ((RwE)(m_state.y.r(Index)));
        }
        
        /// <summary>
        /// Any value other than 0 or 1 throws code 202.
        /// </summary>
        public void g(int pVal)
        {
            if (((pVal == 0) 
                        || (pVal == 1)))
            {
                hpv = pVal;
            }
            else
            {
                throw new CodedException(202, "Invalid value for ValueFormat.");
            }
        }
        
        public int K()
        {
            int ret = hpv;
            return ret;
        }
        
        /// <summary>
        /// Handles named settings. When tcfgV.a() is true the current value is returned as text;
        /// otherwise the value from tcfgV is stored and an empty string is returned. Names not
        /// handled here go to the base class.
        /// </summary>
        protected internal override string dx(RTZ tcfgV)
        {
            int n;
            if (tcfgV.y("ValueFormat"))
            {
                if (tcfgV.a())
                {
                    return ConcatProxy.K<object, object>("", K(), 'ļ', 'Ń');
                }
                this.g(tcfgV.yx());
            }
            else if (tcfgV.y("GetPropertyCount"))
            {
                return this.getPropertyValue(tcfgV.m());
            }
            else if (tcfgV.y("MaxItems"))
            {
                if (tcfgV.a())
                {
                    return ConcatProxy.K<object, object>("", m_state.k, 'Đ', 'ů');
                }
                // MaxItems does not set the changed flag. It only limits how many items the next
                // parse keeps.
                m_state.k = tcfgV.yx();
            }
            else if (tcfgV.y("XMLProlog"))
            {
                if (tcfgV.a())
                {
                    return m_sXMLProlog;
                }
                m_sXMLProlog = tcfgV.C();
                // A new prolog sets the changed flag so that the next v() writes it.
                m_state.s = true;
            }
            else if ((tcfgV.y("ItemAdditionalData") 
                        && (tcfgV.a() == false)))
            {
                // An index outside the item list is ignored without any error.
                n = tcfgV.y();
                if (((n >= 0) 
                            && (n < m_state.y.v())))
                {
                    ((RwE)(m_state.y.i(n))).fQ(tcfgV.C());
                }
            }
            else if (tcfgV.y("CheckContentType"))
            {
                if (tcfgV.a())
                {
                    return ConcatProxy.K<object, object>("", gli, 'Ǚ', 'Ʀ');
                }
                // gli decides whether w() rejects Atom content.
                gli = tcfgV.B();
            }
            else
            {
                return base.dx(tcfgV);
            }
            return "";
        }
        
        /// <summary>
        /// Reads only the node and property parts of the path. Any attribute after "@" is ignored
        /// here.
        /// </summary>
        private string getPropertyValue(string sAccessPath)
        {
            string[] arrNames = this.splitPath(sAccessPath);
            Rwk m_obj = this.getNode(arrNames[0]);
            return ((string)(m_obj.g(arrNames[1])));
        }
        
        /// <summary>
        /// Splits a path into node, property and attribute. "item[2]/title@lang" gives ["item[2]",
        /// "title", "lang"]. "title" has no '/', so it gives ["channel", "title", ""].
        /// </summary>
        private string[] splitPath(string sPath)
        {
            string[] ret = new string[3];
            int nPos = DeleteTable.t<string, string>(sPath, "/", 241, 187);
            if ((nPos <= 0))
            {
                ret[0] = "channel";
                nPos = 0;
            }
            else
            {
                ret[0] = TextByteUtil.Sk(sPath, 0, nPos);
                sPath = TextByteUtil.BI(sPath, (nPos + 1));
            }
            nPos = DeleteTable.t<string, string>(sPath, "@", 154, 208);
            if ((nPos < 0))
            {
                ret[1] = sPath;
                ret[2] = "";
            }
            else
            {
                ret[1] = TextByteUtil.Sk(sPath, 0, nPos);
                ret[2] = TextByteUtil.BI(sPath, (nPos + 1));
            }
            return ret;
        }
        
        /// <summary>
        /// Reads a property, or one of its attributes when the path has an "@" part. Unknown
        /// property or attribute names throw 233.
        /// </summary>
        public string i(string sAccessPath)
        {
            // Paths that begin with image or textinput are sent to the channel. "image/url"
            // becomes "channel/image/url", which splitPath turns into node "channel" and property
            // "image/url".
            if (Fwa.K<string, string>(Http2ConnectionState.T<string>(sAccessPath, 88, '\u007F'), "image", 'ö', 181)
                        || Fwa.K<string, string>(Http2ConnectionState.T<string>(sAccessPath, 589, 'ɪ'), "textinput", 'Ȳ', 625))
            {
                sAccessPath = TwoPartConcatProxy.B<string, string>("channel/", sAccessPath, 'ɫ', 635);
            }
            string[] arrNames = this.splitPath(sAccessPath);
            Rwk m_obj = this.getNode(arrNames[0]);
            Rwk oNode = m_obj.w(arrNames[1]);
            if ((oNode == null))
            {
                throw new CodedException(233, RvB.J<string, string, string>("Invalid property name (", sAccessPath, ").", '˟', 745));
            }
            // A non-empty attribute part reads that attribute. Otherwise the node's own value is
            // returned.
            if ((aR.h<string>(arrNames[2], '̫', '͎') > 0))
            {
                string o = oNode.T(arrNames[2]);
                if ((o == null))
                {
                    throw new CodedException(233, "Invalid attribute name (" + sAccessPath + ").");
                }
                return o;
            }
            else
            {
                return oNode.P();
            }
        }
        
        /// <summary>
        /// Writes a property or attribute through the same path handling as i(string), and sets the
        /// changed flag. Unknown property names throw 233.
        /// </summary>
        public void y(string sAccessPath, string sValue)
        {
            if (Fwa.K<string, string>(Http2ConnectionState.T<string>(sAccessPath, 513, 'Ȧ'), "image", 'ɸ', 571)
                        || Fwa.K<string, string>(Http2ConnectionState.T<string>(sAccessPath, 75, 'l'), "textinput", 'Ȱ', 627))
            {
                sAccessPath = TwoPartConcatProxy.B<string, string>("channel/", sAccessPath, 'ʥ', 693);
            }
            string[] arrNames = this.splitPath(sAccessPath);
            Rwk trS = this.getNode(arrNames[0]);
            Rwk oNode = trS.w(arrNames[1]);
            if ((oNode == null))
            {
                throw new CodedException(233, RvB.J<string, string, string>("Invalid property name (", sAccessPath, ").", 'Ϳ', 841));
            }
            if ((aR.h<string>(arrNames[2], '˾', 'ʛ') > 0))
            {
                oNode.E(arrNames[2], sValue);
            }
            else
            {
                oNode.u(sValue);
            }
            m_state.s = true;
        }
        
        /// <summary>
        /// Stores the bytes from EI() as the raw content without parsing them. Properties keep
        /// their old values until a parse runs.
        /// </summary>
        public void B(string sRSS)
        {
            this.dF(sRSS);
            m_state.F = TextByteUtil.J(EI());
        }
        
        /// <summary>
        /// The current output of v() goes to bc before base.jA runs. The result from EI() then
        /// replaces the raw content, again without parsing it.
        /// </summary>
        public void H(string sValue)
        {
            bc(gfz.S(v()));
            base.jA(sValue);
            m_state.F = TextByteUtil.J(EI());
        }
        
        /// <summary>
        /// Checks the content type after loading but before parsing. When gli is set and KR()
        /// matches the Atom media type, code 230 is thrown and nothing is parsed.
        /// </summary>
        public void w(string sAtom)
        {
            this.B(sAtom);
            if ((gli && TextByteUtil.Be(KR(), "application/atom+xml")))
            {
                throw new CodedException(230, "Cannot parse Atom data.");
            }
            this.parseRSS();
        }
        
        /// <summary>
        /// Z and the three-argument y both insert the new item at index 0, at the front of the
        /// list.
        /// </summary>
        public void Z(string sTitle)
        {
            this.O(0, sTitle, "", "");
        }
        
        public void y(string sTitle, string sLink, string sDescription)
        {
            this.O(0, sTitle, sLink, sDescription);
        }
        
        /// <summary>
        /// With three items, indexes 0 to 2 are accepted and 3 throws code 202. With no items, only
        /// index 0 is accepted. The item is inserted at nIndex and the changed flag is set.
        /// </summary>
        public void O(int nIndex, string sTitle, string sLink, string sDescription)
        {
            if (((nIndex < 0) 
                        || ((this.f() > 0) 
                        && (nIndex >= this.f()))))
            {
                throw new CodedException(202, "Index must be between 0 and ItemCount.");
            }
            m_state.y.Yo(new RwE(sTitle, sLink, sDescription), nIndex);
            m_state.s = true;
        }
        
        /// <summary>
        /// Removes the item after checking its index, but does not set the changed flag.
        /// </summary>
        public void df(int Index)
        {
            this.checkItemIndex(Index);
            m_state.y.je(Index);
        }
        
        /// <summary>
        /// Appends a namespace entry without checking for a duplicate name, and sets the changed
        /// flag.
        /// </summary>
        public void N(string Name, string URL)
        {
            ListAddProxy.R<object, ArrayList>(m_arrNamespaces, new Rag(URL, Name), 664, 763);
            m_state.s = true;
        }
        
        /// <summary>
        /// Linear search by name. Returns the first matching index, or -1 when no name matches.
        /// </summary>
        internal int dr(string sName)
        {
            int i;
            i = 0;
            while ((i < m_arrNamespaces.v()))
            {
                if (StringEqualsProxy.Q<string, string>(this.X(i).K(), sName, 413, 423))
                {
                    return i;
                }
                i = (i + 1);
            }
            return -1;
        }
        
        /// <summary>
        /// An empty Name updates the URL of entry 0, and X(0) throws R if there are no namespaces.
        /// Any other name updates the matching entry, or appends a new one when none matches.
        /// </summary>
        public void a(string Name, string URL)
        {
            int nIndex;
            if ((aR.h<string>(Name, 'ˋ', 'ʮ') == 0))
            {
                this.X(0).T(URL);
            }
            else
            {
                nIndex = this.dr(Name);
                if ((nIndex >= 0))
                {
                    this.X(nIndex).T(URL);
                }
                else
                {
                    this.N(Name, URL);
                }
            }
            m_state.s = true;
        }
        
        /// <summary>
        /// Clears the channel, items, raw bytes and namespaces. It sets the version back to 3 and
        /// the value format to 0, resets the XML parser and helper, and clears the changed flag.
        /// </summary>
        public override void bp()
        {
            m_state.x.Mq();
            RXH.a<ArrayList>(m_state.y, 967, 955);
            m_state.F = ComponentCore.gfr;
            m_nRssVersion = 3;
            RXH.a<ArrayList>(m_arrNamespaces, 26, 102);
            m_xmlRSS.Fx();
            m_xmlRSS.DK(true);
            m_sXMLProlog = "";
            m_state.s = false;
            this.g(0);
            m_state.P.f();
        }
        
        public string dX(string sName)
        {
            string ret = ((string)(m_state.P.u(sName)));
            return ret;
        }
        
        public void dL(string sEntityName)
        {
            m_state.P.N(sEntityName);
        }
        
        /// <summary>
        /// Reads the file in 16384-byte blocks into a buffer. A read IOException becomes code 305,
        /// and errors on close are ignored. The stored content is replaced and parsed only after
        /// the whole file has been read.
        /// </summary>
        public void dm(string sFileName)
        {
            StreamWrapperBase fs = null;
            ByteArrayBuilder m_oMemStream;
            m_oMemStream = new ByteArrayBuilder();
            try 
            {
                fs = new RCg(new RiX(sFileName));
                byte[] data = new byte[16384];
                int bytesRead;
                bytesRead = 0;
                while ((
                            (bytesRead 
                            = fs.cY(data, 0, data.Length)) > 0))
                {
                    m_oMemStream.B(data, 0, bytesRead);
                }
            }
            catch (IOException)
            {
                throw new CodedException(305, RvB.J<string, string, string>("Can't read file \"", sFileName, "\".", '͖', 864));
            }
            finally
            {
                if ((fs != null))
                {
                    try 
                    {
                        fs.bF();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            m_state.F = m_oMemStream.D();
            this.parseRSS();
        }
        
        /// <summary>
        /// Writes the current output of v(), encoded through gfz. An IOException becomes code 304,
        /// and errors on close are ignored.
        /// </summary>
        public void dS(string sFileName)
        {
            StreamWrapperBase m_fsStream = null;
            try 
            {
                m_fsStream = new RCd(new RiM(sFileName));
                m_fsStream.jY(gfz.S(v()));
            }
            catch (IOException)
            {
                throw new CodedException(304, RvB.J<string, string, string>("Can't write to file \"", sFileName, "\".", 'ȁ', 567));
            }
            finally
            {
                if ((m_fsStream != null))
                {
                    try 
                    {
                        m_fsStream.bF();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        
        /// <summary>
        /// "channel" returns the channel object. Any other name must start with "item" and carry a
        /// bracketed index, so a bare "item" throws R, and a fifth character other than '[' throws
        /// 233.
        /// </summary>
        private Rwk getNode(string sName)
        {
            if (TextByteUtil.Be(sName, "channel"))
            {
                return m_state.x;
            }
            if ((Fwa.K<string, string>(Http2ConnectionState.T<string>(sName, 290, 'ą'), "item", 'ʭ', 750) == false))
            {
                throw new CodedException(233, RvB.J<string, string, string>("Invalid property name (", sName, ").", 'ʲ', 644));
            }
            int nIndex;
            nIndex = -1;
            if ((aR.h<string>(sName, 'ʰ', '˕') > 4))
            {
                if ((RBg.m<string>(sName, 4, 'ǿ', 'ǳ') != '['))
                {
                    throw new CodedException(233, RvB.J<string, string, string>("Invalid property name (", sName, ").", '*', 28));
                }
                nIndex = EZn.y<string, string>(sName, "]", 4, 517, 630);
            }
            if ((nIndex > -1))
            {
                nIndex = (aR.h<string>(TextByteUtil.Sk(sName, 5, nIndex), '̀', '̦') 
                            - 1);
            }
            else
            {
                throw new CodedException(R, "Invalid array index.");
            }
            return ((Rwk)(m_state.y.i(nIndex)));
        }
        
        /// <summary>
        /// Writes the prolog, then the rss start tag with its version and namespace attributes.
        /// Next come the channel parts, then the items, and last the channel closing through P. The
        /// result is stored as bytes and the changed flag is cleared; item hpy flags are not reset
        /// here.
        /// </summary>
        private void generateRSS()
        {
            // With m_nRssVersion 3 this gives version="2.0". With 0 the start tag gets no version
            // attribute.
            string sVersion = ((m_nRssVersion != 0) 
                        ? RvB.J<string, string, string>("version=\"", m_arrRSSVersions[m_nRssVersion], "\"", 'ɖ', 608) 
                        : "");
            int i;
            // An empty generator value is filled with a default text before writing.
            if (StringEqualsProxy.Q<string, string>(m_state.x.S(), "", 545, 539))
            {
                m_state.x.y("IP*Works! Version 7.0 RSS Component");
            }
            Riw sb = new Riw();
            if (((m_sXMLProlog != null) 
                        && (aR.h<string>(m_sXMLProlog, '±', 'Ô') > 0)))
            {
                sb.Fz(m_sXMLProlog);
                // A CRLF follows the prolog when the check on it returns false.
                if ((FRC.F<string, string>(m_sXMLProlog, "\r\n", 497, 459) == false))
                {
                    sb.Fz("\r\n");
                }
            }
            else
            {
                sb.Fz("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            }
            sb.Fz(TwoPartConcatProxy.B<string, string>("<rss ", sVersion, 'Ģ', ComponentCore.s));
            i = 0;
            while ((i < m_arrNamespaces.v()))
            {
                Rag oNamespace = this.X(i);
                sb.Fz("");
                if ((aR.h<string>(oNamespace.K(), 'ď', 'Ū') > 0))
                {
                    sb.Fz(":");
                    sb.Fz(oNamespace.K());
                }
                sb.Fz("=\"");
                sb.Fz(oNamespace.f());
                sb.Fz("\"");
                i = (i + 1);
            }
            sb.Fz(">\r\n");
            m_state.x.C(sb);
            m_state.x.sp(sb);
            m_state.x.WB(sb);
            m_state.x.WK(sb);
            i = 0;
            // Changed items are rendered again from their properties in the current value format.
            // Unchanged items are written from the text that r() returns.
            while ((i < m_state.y.v()))
            {
                if (this.getItem(i).hpy)
                {
                    ((Rwk)(m_state.y.i(i))).L(K());
                    ((Rwk)(m_state.y.i(i))).K(sb);
                }
                else
                {
                    sb.Fz(this.getItem(i).r());
                }
                i = (i + 1);
            }
            m_state.x.P(sb);
            sb.Fz("");
            m_state.F = TextByteUtil.HP(sb.B());
            m_state.s = false;
        }
        
        /// <summary>
        /// Decodes the raw bytes, re-decoding them when the prolog names an encoding, and resets
        /// all state. It then loads the text into the XML parser and rebuilds the version,
        /// namespaces, channel and items.
        /// </summary>
        private void parseRSS()
        {
            string sRSS = gfz.K(m_state.F);
            int nProlog = DeleteTable.t<string, string>(sRSS, "<?xml", 733, 663);
            int nEncoding = DeleteTable.t<string, string>(sRSS, "encoding=\"", 872, 802);
            // Adding 10 skips the text encoding=" so that the index points at the first character
            // of the value.
            nEncoding = ((nEncoding > 0) 
                        ? (nEncoding + 10) 
                        : nEncoding);
            // The encoding is used only when it appears before the first '>' after "<?xml", that
            // is, inside the declaration. For encoding="ISO-8859-1" the value runs up to the next
            // quote.
            if (((nProlog >= 0) 
                        && (nEncoding > 0) 
                        && (nEncoding < EZn.y<string, string>(sRSS, ">", nProlog, 596, 551))))
            {
                string sEncoding = TextByteUtil.Sk(sRSS, nEncoding, EZn.y<string, string>(sRSS, "\"", nEncoding, 201, 186));
                gfz.P(sEncoding);
                sRSS = gfz.K(m_state.F);
            }
            // The bytes are copied before bp(), because bp() clears m_state.F, and put back
            // afterwards. For empty text the reset still happens, but nothing is parsed.
            byte[] data = TextByteUtil.J(m_state.F);
            bp();
            m_state.F = data;
            if (((sRSS != null) 
                        && (aR.h<string>(sRSS, 'ʮ', 'ˋ') > 0)))
            {
                if (Fwa.K<string, string>(sRSS, CRSS_LEADING_MARK, 'ƙ', 474))
                {
                    sRSS = TextByteUtil.BI(sRSS, aR.h<string>(CRSS_LEADING_MARK, 'M', '('));
                }
                m_xmlRSS.DD(sRSS);
                // Stays at 3 unless the version attribute equals one of the entries in
                // m_arrRSSVersions.
                m_nRssVersion = 3;
                m_xmlRSS.XX("/");
                m_arrNamespaces = m_xmlRSS.Yg();
                string sVersion = ((string)(m_xmlRSS.Dy("version")));
                int i;
                i = 0;
                while ((i < m_arrRSSVersions.Length))
                {
                    if (StringEqualsProxy.Q<string, string>(m_arrRSSVersions[i], sVersion, 271, 309))
                    {
                        m_nRssVersion = i;
                    }
                    i = (i + 1);
                }
                this.parseNode(null, m_xmlRSS.currentDomNode);
            }
            m_state.s = false;
        }
        
        /// <summary>
        /// Walks the children of oParent through m() for the first child and S() for the next
        /// sibling. Only channel, image, textInput and item elements are walked further down.
        /// </summary>
        private void parseNode(Rwk oOwner, RaF oParent)
        {
            RaF oNode = oParent.m() as RaF;
            while ((oNode != null))
            {
                string sName = oNode.J() as string;
                if (TextByteUtil.Be(sName, "channel"))
                {
                    m_state.x.D(m_xmlRSS, oNode, false);
                    this.parseNode(m_state.x, oNode);
                }
                else if (TextByteUtil.Be(sName, "image"))
                {
                    // The children of image and textInput are added to the channel itself, not to
                    // a separate image or textInput object.
                    this.parseNode(m_state.x, oNode);
                }
                else if (TextByteUtil.Be(sName, "textInput"))
                {
                    this.parseNode(m_state.x, oNode);
                }
                else if (TextByteUtil.Be(sName, "item"))
                {
                    RwE oItem = new RwE(m_xmlRSS, oNode, false);
                    // Items past the MaxItems limit are not added to the list. They are still
                    // walked, but their children end up on an item that is not kept.
                    if (((m_state.k == -1) 
                                || (m_state.y.v() < m_state.k)))
                    {
                        ListAddProxy.R<object, ArrayList>(m_state.y, oItem, 266, 361);
                    }
                    this.parseNode(oItem, oNode);
                }
                else
                {
                    // Any other element becomes a child of its owner. At the top level there is no
                    // owner, so the element is dropped.
                    Rwk oChild = new Rwk(m_xmlRSS, oNode, true);
                    if ((oOwner != null))
                    {
                        ListAddProxy.R<object, ArrayList>(oOwner, oChild, 416, 451);
                    }
                }
                oNode = oNode.S() as RaF;
            }
        }
        
        /// <summary>
        /// This and the following overrides pass each event to the sink when one was given, and do
        /// nothing otherwise.
        /// </summary>
        public override void YY(int nCode, string sDescription)
        {
            if ((m_pSink != null))
            {
                m_pSink.UY(nCode, sDescription);
            }
        }
        
        /// <summary>
        /// sExtra is not passed on to the sink.
        /// </summary>
        public override void lY(string sName, int nCode, string sText, string sExtra)
        {
            if ((m_pSink != null))
            {
                m_pSink.IM(sName, nCode, sText);
            }
        }
        
        public override void YU(int nCode, string sDescription)
        {
            if ((m_pSink != null))
            {
                m_pSink.Uk(nCode, sDescription);
            }
        }
        
        public override void ds(int nDirection)
        {
            if ((m_pSink != null))
            {
                m_pSink.Mj(nDirection);
            }
        }
        
        /// <summary>
        /// Also passes the sink the value that gja[nDirection] gives for lBytes.
        /// </summary>
        public override void cc(int nDirection, long lBytes, byte[] data)
        {
            if ((m_pSink != null))
            {
                m_pSink.xk(nDirection, lBytes, gja[nDirection].u(lBytes), data);
            }
        }
        
        public override void dh(int nDirection)
        {
            if ((m_pSink != null))
            {
                m_pSink.Mb(nDirection);
            }
        }
        
        public override void YI(int nLevel, string sMessage)
        {
            if ((m_pSink != null))
            {
                m_pSink.UW(nLevel, sMessage);
            }
        }
        
        public override void Yp(string sField, string sValue)
        {
            if ((m_pSink != null))
            {
                m_pSink.Ut(sField, sValue);
            }
        }
        
        public override void Yn(string sHost, bool[] arrFlags)
        {
            if ((m_pSink != null))
            {
                m_pSink.UU(sHost, arrFlags);
            }
        }
        
        public override void Y(string s1, string s2, string s3, string s4, string s5, bool bFlag)
        {
            if ((m_pSink != null))
            {
                m_pSink.q(s1, s2, s3, s4, s5, bFlag);
            }
        }
        
        public override void cI(string sName, int nCode, string sText)
        {
            if ((m_pSink != null))
            {
                m_pSink.IF(sName, nCode, sText);
            }
        }
        
        public override void cR(int nCode, string sName, string sText)
        {
            if ((m_pSink != null))
            {
                m_pSink.IV(nCode, sName, sText);
            }
        }
        
        public void YV(string sName, string sValue)
        {
            if ((m_pSink != null))
            {
                m_pSink.Up(sName, sValue);
            }
        }
        
        public void c(int nIndex, string s1, string s2, string s3, string s4, string s5, string s6, string s7, string s8, string s9)
        {
            if ((m_pSink != null))
            {
                m_pSink.Y(nIndex, s1, s2, s3, s4, s5, s6, s7, s8, s9);
            }
        }
        
        public void jo(string sText)
        {
        }
        
        public void jq(string sText)
        {
        }
        
        public void lU(string s1, string s2, string s3, bool bFlag)
        {
        }
        
        public void jG(string sText)
        {
        }
        
        public void YG(string sName, string[] arrValues)
        {
        }
        
        public void jd(string sText)
        {
        }
        
        public void jj(string sText)
        {
        }
        
        /// <summary>
        /// Adds the processing instruction as "&lt;?text?&gt;" plus CRLF to the prolog, without
        /// setting the changed flag.
        /// </summary>
        public void jb(string sText)
        {
            m_sXMLProlog = kwo170n.FL.t<string, string, string, string>(m_sXMLProlog, "<?", sText, "?>\r\n", 145, 'Å');
        }
        
        public void Yd(string sName, string sValue)
        {
        }
        
        public void lW(string s1, string s2, string s3, bool bFlag)
        {
        }
        
        public void Yj(string sName, string sValue)
        {
        }
    }
    
    /// <summary>
    /// Holds a required level and a capability level that callers test a level against.
    /// </summary>
    internal sealed class RjZ
    {
        private int m_nRequired;
        
        private JsonWriterState.q m_capability;
        
        internal RjZ(int nRequired, int nCapability)
        {
            this.m_capability = new JsonWriterState.q();
            m_nRequired = 0;
            this.m_capability.A = 0;
            m_nRequired = nRequired;
            this.m_capability.A = nCapability;
        }
        
        /// <summary>
        /// True when nLevel is at most the required level. For RjZ(1, 0), i(1) is true and i(2) is
        /// false.
        /// </summary>
        public bool i(int nLevel)
        {
            return (nLevel <= m_nRequired);
        }
        
        /// <summary>
        /// True when nLevel is at least the capability level. For RjZ(1, 1), w(0) is false and w(1)
        /// is true.
        /// </summary>
        public bool w(int nLevel)
        {
            return (nLevel >= this.m_capability.A);
        }
    }
}
