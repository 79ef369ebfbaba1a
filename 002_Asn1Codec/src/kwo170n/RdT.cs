/*
 * Keeps an Atom feed, or a single entry, in two forms: a document (state.R) with an Rdw list of
 * AtomFeedEntry objects (state.S), and raw bytes (state.A). Received bytes go through wb, which
 * resets everything with bp and fills both forms via ParseXml. S() returns the bytes and rebuilds
 * them from the document only when something is flagged stale. ww and wU serialize the selected
 * entry state.D, or use a named file, pass it to the base, and reparse the result with
 * entryXmlParser. Base callbacks reach the owner only when the parent is an RaB.
 */
using System;
using System.IO;

namespace kwo170n
{
    /// <summary>
    /// This class represents an Atom Feed. It can be used to iterate through
    /// all items of the given feed. Alternatively, you can request 
    /// properties of the entire feed, such as the author and title.
    /// </summary>
    internal sealed class RdT : Rdp 
    {
		public const int e = 501;
        private const String EntryElement = "entry";
        private const String AtomNamespace = "http://www.w3.org/2005/Atom";
        private static byte[] Utf8Bom = new byte[] { 239, 187, 191 };
        private static String XmlnsPrefix = "xmlns";

        private ObjectVector namespaces;
        
		protected internal RYQ feedXmlParser;
        protected internal RYQ entryXmlParser;
        private String fileName;
        private String slug;
        private RaB owner;
        private RpY.aik state;

		public RdT(object pparent, object pcbOfSource) : base(pparent, pcbOfSource) {
			namespaces = new ObjectVector();
			state.R = new AtomDocument();
			state.S = null;
			state.D = new AtomFeedEntry();
			state.A = ComponentCore.gfr;
			feedXmlParser = null;
			entryXmlParser = null;
			fileName = "";
			slug = "";
			state.k = "";
			state.c = "";
			// A cap of -1 means ParseXml and wP keep every entry they find.
			state.j = -1;

			owner = null;
			if (pparent is RaB) {
				owner = (RaB)pparent;
			}

            UE(0L);

			// Both parsers must exist before bp runs, because bp resets and configures each of
			// them. bp also replaces the null state.S with an Rdw bound to the new document.
			feedXmlParser = new RYQ(this, pcbOfSource);
			entryXmlParser = new RYQ(this, pcbOfSource);
			
			gfz.P("UTF-8");

            try
            {

                bp();

            } catch (CodedException) {
                // Can't happen, but we need to catch it.
            } 
		}

        public override void GV(Boolean disposing) {
            if (feedXmlParser != null) {
		        feedXmlParser.Dispose();
			}
            if (feedXmlParser != null) {
		        entryXmlParser.Dispose();
			}
			base.GV(disposing);
        }


        // These methods are implemented from the base class.
        //

        // You must call this method before reusing the object.
        //

        public override void bp() {
            state.R = new AtomDocument();
            state.S = new Rdw(state.R.P());
            state.D = new AtomFeedEntry();
            state.A = ComponentCore.gfr;
            namespaces.Clear();
			feedXmlParser.Fx();
			feedXmlParser.DK(true);
			
			entryXmlParser.Fx();
			entryXmlParser.DK(true);

			feedXmlParser.J(AtomNamespace);
			entryXmlParser.J(AtomNamespace);
		}

		public void w(byte[] buffer) {
			wb(TextByteUtil.J(buffer));
		}

		public byte[] S() {
            // Regenerates state.A only when IsModified reports a change. If regeneration throws,
            // the buffer is replaced by the value gfz.S builds from the exception's B(), and the
            // caller receives that instead of feed XML.
            if (IsModified()) {
                try {
			        RebuildBuffer();
                } catch (CodedException e) {
                    // Should not happen, but we need to catch it.
					state.A = gfz.S(e.B());
                }
            }
			
			return state.A;
		}

        // Tells whether one of the entries has been modified.
        // This would mean that we have to recreate the whole thing
        // next time Get is called.
        //
        private bool IsModified()
        {
            // The document flag decides at once. Otherwise the first stale entry in state.S ends
            // the scan, and bp keeps state.S non-null.
            if (state.R.glv) {
                return true;
            }
            int i=0;
            for (; i<state.S.v(); i++) {
                if (((AtomFeedEntry)state.S.r(i)).XmlStale) {
                    return true;
                }
            }

            return false;
        }

        private void SetModified(bool b)
        {
            // Applies one flag to the document and to every entry currently in state.S. Entries
            // added later are not touched.
            state.R.glv = b;
            for (int i=0; i< state.S.v(); i++) {
                ((AtomFeedEntry)state.S.r(i)).XmlStale = b;
            }
        }

        ////////////////////////////////////////////
        // Public methods.
        //

        public ObjectVector v() 
        {
            return namespaces;
        }

        public int T() 
        {
            return namespaces.v();
        }

        public AtomDocument X() 
        {
            return state.R;
        }

        public void T(AtomDocument feed) {
            state.R = feed;
            state.R.glv = true;
        }

		public void C(String contentType) {
			state.c = contentType;
		}

		public String y() {
			return state.c;
		}

		protected internal void D(String body) {
			bz(body);
		}
		
		protected internal String N() {
			return Kt();
		}

        public ObjectVector L() {
            return state.S;
        }

        public int u() {
            return state.S.v();
        }

		public void L(String title) {
			state.k = TextByteUtil.i(title);
		}
		
		public String m() {
			return state.k;
		}

		protected internal void K(String summary) {
			pm(summary);
		}
		
		protected internal String SR() {
			return KY();
		}
		
        public String SS() {
            return slug;
        }
		
        public void r(String pSlug) {
            slug = pSlug;
        }
        
        public AtomFeedEntry SD() {
            return state.D;
        }
        
        public void y(AtomFeedEntry pSelected) {
            state.D = pSelected;
        }
        
        public String SA() {
            return fileName;
        }
		
        public void X(String pfname) {
            fileName = pfname;
        }
        
        protected internal override String dx(RTZ request) 
        {
			// MaxEntries
			//
			if (request.y("MaxEntries")) {
				// When request.a() is true, the current cap is returned. Otherwise the cap is read
				// from request.yx() and applies to later parses: with 2, a feed of 5 entries
				// yields 2 in state.S.
				if (request.a()) {
					return ConcatProxy.K<object, object>("", state.j, 'ː', 'ʯ') as String;
				}
				state.j = request.yx();
				return "";
			}
            return base.dx(request);
		}

        // Adds a namespace declaration: the prefix and the namespace URI.
        //
        public void L(string composedPath, String value) 
        {
			// composedPath is stored as the prefix (read back with K()) and value as the URI
			// (f()), matching the argument order in EnsureAtomNamespace.
			namespaces.Add(new Rag(value, composedPath));
		}

		public void J(String title) {
			SetName();
			bz(state.c);
			bc(ComponentCore.gfr);
			dM(title);
		}

		private void SetName() {
			Riw headers = new Riw(state.k);
			// The Slug line, built from "Slug: ", the slug and CRLF, is added only when the slug
			// passes this check. The headers, seeded from the title in state.k, are then handed to
			// pm.
			if (aR.h<string>(slug, 'þ', '\u009B') > 0) {
				headers.Fz(RvB.J<string, string, string>("Slug: ", slug, "\r\n", '~', 72));
			}
			pm(headers.B());
		}

        public String Z(String pProp) 
        {
			// On first use the parser starts at the document's P() node.
			if (feedXmlParser.currentDomNode == null) {
				feedXmlParser.currentDomNode = state.R.P();
			}
			
			String ns = "";
			// A path that passes the "/" check must also pass the "/feed/" or "/entry/" check, or
			// error e (501) is raised.
			if (Fwa.K<string, string>(pProp, "/", '\u0003', 64))
			{
				if (!(Fwa.K<string, string>(pProp, "/feed/", 'Ų', 305) || 
					Fwa.K<string, string>(pProp, "/entry/", '˭', 686))) 
				{

					throw new CodedException(e, "Invalid property name");
				}
			}
			
			// An '@' splits the element path from an attribute name, as in "/feed/link@href". An
			// '@' right after '[' counts as part of a predicate, so only a later '@' splits. If
			// there is no later '@', the whole text stays the element path.
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(pProp, "@", 556, 614) > 0) 
			{
				int nsi = MelmeTro.OdataOps.DeleteTable.t<string, string>(pProp, "@", 819, 889);
				if (FRC.F<string, string>(TextByteUtil.Sk(pProp, nsi-1, nsi), "[", 463, 502)) {
					if (EZn.y<string, string>(pProp, "@", nsi+1, 264, 379) > nsi) 
					{	
                        nsi = EZn.y<string, string>(pProp, "@", nsi+1, 974, 957);

						ns = TextByteUtil.BI(pProp, nsi+1);
						pProp = TextByteUtil.Sk(pProp, 0, nsi);
					}
				} else {
					ns = TextByteUtil.BI(pProp, nsi+1);
					pProp = TextByteUtil.Sk(pProp, 0, nsi);
				}
			} 
			
			try {
				// element from the root
				feedXmlParser.XX(pProp);
			} catch (Exception) {
					throw new CodedException(e, "Invalid property name");
			}

			Object val = "";
			if (aR.h<string>(ns, 'Ǵ', 'Ƒ') > 0) 
			{
				// attribute in this element.
				//
				Rak attr = FindAttribute(feedXmlParser.elementAttributes, ns);
				// A missing attribute raises the same 501 error as a bad path.
				if (attr == null) {
					throw new CodedException(e, "Invalid property name");
				}

				val = attr.C();
			} else {
				val = feedXmlParser.UE();
			}
			// Calling XX with "/" after the read lets the next lookup start from the same
			// position.
			feedXmlParser.XX("/");

			return (val as String);
		}

		private Rak FindAttribute(ObjectVector a, String path) {
			// Performs a linear scan and returns the first Rak whose y() matches the name, or null
			// when none does.
			for (int i = 0; i < a.v(); i++) {
				if (StringEqualsProxy.Q<string, string>(((Rak)a.r(i)).y(), path, 941, 919)) {
					return (Rak)a.r(i);
				}
			}
			return null;
		}


		public void wF(String buffer) {
			SetName();
			bz(state.c);
			dF(buffer);
            // state.A keeps the EI() result even when the response is not Atom.
            state.A = EI();

			// If feed, do roll up
			//
			for (int i = 0; i < base.y.v(); i++) {
				RLj header = (RLj)base.y.r(i);
				if (header != null && TextByteUtil.Be(header.T(), "content-type")) {
					if (TextByteUtil.Be(header.v(), "application/atom+xml")) {
						wb(EI());
					}
				}
			}
		}
		
		private void WriteContentType() {
			// An explicit content type in state.c takes precedence. Otherwise an existing file is
			// typed by its extension, so "photo.png" sets "image/png" and an unlisted extension
			// sets nothing. With no file name, the Atom type is used.
			if (aR.h<string>(state.c, '\u0081', 'ä') > 0) 
			{
				bz(state.c);
			} else {
				if (aR.h<string>(fileName, 'ɮ', 'ȋ') > 0 && new RMM(fileName).i()) 
				{
		    		// Get filename extension
		    		//
		    		String ext = Http2ConnectionState.T<string>(TextByteUtil.BI(fileName, CharIndexOfProxy.o<string>(fileName, '.', 590, 635) + 1), 780, '̫');
		    		if (StringEqualsProxy.Q<string, string>(ext, "htm", 953, 899)) {
						bz("text/html");
					} else if (StringEqualsProxy.Q<string, string>(ext, "txt", 616, 594)) {
						bz("text/plain");
					} else if (StringEqualsProxy.Q<string, string>(ext, "jpg", ComponentCore.o, 641)) {
						bz("image/jpg");
					} else if (StringEqualsProxy.Q<string, string>(ext, "gif", 463, e)) {
						bz("image/gif");
					} else if (StringEqualsProxy.Q<string, string>(ext, "bmp", 106, 80)) {
						bz("image/bmp");
					} else if (StringEqualsProxy.Q<string, string>(ext, "png", 665, 675)) {
						bz("image/png");
					} else if (StringEqualsProxy.Q<string, string>(ext, "exe", 60, 6)) {
						bz("application/stream");
					}
				} else if (fileName.Length > 0) {
						bz(state.c);
				} else {
                    bz("application/atom+xml");
				}
			}
		}
		
        public void ww(String  buffer) 
        {
			SetName();
			WriteContentType();
            // In the file branch the file must exist, or error ComponentCore.c is raised. base.L
            // holds the file name around the dz call and is cleared afterwards.
            if (aR.h<string>(fileName, 'ǥ', 'ƀ') > 0) 
			{
				// Content comes from a file
				//
                if (! new RMM(fileName).i()) {
					throw new CodedException(ComponentCore.c, RvB.J<string, string, string>("Cannot find file \"", fileName, "\".", 'ç', 209));
				}

				base.L(fileName);
				bc(ComponentCore.gfr);
				dz(buffer);
				base.L("");
			} else {
                // The entry gets a clone of the declarations, so later edits to namespaces do not
                // reach it. The entry's rV output then goes to bc.
                EnsureAtomNamespace();
				state.D.D((ObjectVector)namespaces.Clone());
			
				ByteArrayBuilder qx = new ByteArrayBuilder();
				state.D.rV(qx);
				bc(qx.D());
				dz(buffer);
				
				// The EI() result is parsed with entryXmlParser. state.D and the single entry in
				// state.S are built separately from the same node, so they are distinct objects.
				// Clear and Add on the Rdw also call into the node it is bound to.
				entryXmlParser.DD(gfz.K(EI()));
				state.D = new AtomFeedEntry(entryXmlParser.currentDomNode, entryXmlParser.currentDomNode.Z(), -1, entryXmlParser.pO());
				
				state.S.Clear();
				state.S.Add(new AtomFeedEntry(entryXmlParser.currentDomNode, entryXmlParser.currentDomNode.Z(), -1, entryXmlParser.pO()));
			}
			
			state.A = EI();
		}

        public void wU(String  buffer) 
        {
			// Follows the same flow as ww, with jA called where ww calls dz.
			SetName();
			WriteContentType();
    		if (aR.h<string>(fileName, 'ƨ', 'Ǎ') > 0) 
			{
				// Content comes from a file
				//
                if (! new RMM(fileName).i()) {
					throw new CodedException(ComponentCore.c, RvB.J<string, string, string>("Cannot find file \"", fileName, "\".", 'n', 88));
				}

				base.L(fileName);
				bc(ComponentCore.gfr);
				jA(buffer);
				base.L("");
			} else {
				EnsureAtomNamespace();
				state.D.D((ObjectVector)namespaces.Clone());
			
				ByteArrayBuilder qx = new ByteArrayBuilder();
				state.D.rV(qx);
				bc(qx.D());

				jA(buffer);

                entryXmlParser.DD(gfz.K(EI()));
				state.D = new AtomFeedEntry(entryXmlParser.currentDomNode, entryXmlParser.currentDomNode.Z(), -1, entryXmlParser.pO());
				
				state.S.Clear();
				state.S.Add(new AtomFeedEntry(entryXmlParser.currentDomNode, entryXmlParser.currentDomNode.Z(), -1, entryXmlParser.pO()));
            }
			
			state.A = EI();
		}

	    public void K(string composedPath, String value) 
        {
			// A path that passes the "/" check must also pass the "/feed/" check, or error 501 is
			// raised. It is then cut past that prefix before state.R.L stores the value.
			if (Fwa.K<string, string>(composedPath, "/", 'Ȋ', 585)) 
			{
				if (Fwa.K<string, string>(composedPath, "/feed/", 'Č', 335) == false) {
					throw new CodedException(e, "Invalid property name");
				}
				composedPath = TextByteUtil.BI(composedPath, aR.h<string>("/feed/", 'Ʋ', 'Ǘ'));
			} 
			state.R.L(composedPath, value);
        }

        // Creates a complete file.
		//
        public void wI(String s) 
        {
			RebuildBuffer();
            try {
                RCd os = new RCd(new RiM(s));
                os.jY(S());
                // RebuildBuffer has already cleared the stale flags, so S() returns the fresh
                // bytes without rebuilding. Only an IOException becomes error 304.
                os.bF();
            } catch (IOException) {
                throw new CodedException(304, RvB.J<string, string, string>("Can't write to file \"", s, "\".", 'Ƶ', 387));
            }
		}

        public void wP(String xml) 
        {
            // Unlike ParseXml, this method hands the text to DH and always expects a feed element.
            // A single-entry root is not handled separately.
            bp();
            SetModified(false);
            
			// Get the feed element.
			//
			feedXmlParser.DH(xml);
			feedXmlParser.XX("/");
			namespaces = feedXmlParser.Yg();

			feedXmlParser.XX("/feed");
			state.R.v(feedXmlParser.currentDomNode);

			
            state.S = new Rdw(feedXmlParser.currentDomNode);
            Object item = feedXmlParser.currentDomNode.m();
            // i counts every child of the feed node, not only entries. With children title, entry,
            // entry, the entries record positions 1 and 2.
            for (int i=0; item != null; i++) {
                
                if (TextByteUtil.Be(EntryElement, ((RaF)item).J())) {
                    // Each entry is saved, to speed up the process.
                    //
                    if (state.j == -1 || state.S.v() < state.j) {
                        state.S.X(new AtomFeedEntry((RaF)item, feedXmlParser.currentDomNode, i, ""));
                    }
                }
                item = ((RaF)item).S();
            }
            // The Synchronized buffer is in sync with the resource again.
            //
            SetModified(false);
        }

        public void wn(String xml) 
        {
			// This method parses the text first to get all properties.
			//
	        SetName();
			bz(state.c);
			dF(xml);
            state.A = EI();
			// A null or empty result is stored but not parsed, so the previous document and
			// entries remain.
			if (state.A != null && state.A.Length > 0) {
				wb(state.A);
			}
        }

        protected internal void wb(byte[] buffer) 
        {
            // bp runs first, so earlier content is gone even if parsing then fails. state.A keeps
            // the raw buffer, BOM included.
            bp();
            state.A = buffer;
            // Maybe the sender forgot to take the Document Signature out.
			//
			if (ByteArrayBuilder.D(buffer, Utf8Bom)) {
				ParseXml(gfz.B(buffer, Utf8Bom.Length, buffer.Length - Utf8Bom.Length));
			} else {
				ParseXml(gfz.K(buffer));
			}
        }

        private void ParseXml(String xml) 
		{
			SetModified(false);
			
			feedXmlParser.DD(xml);
			feedXmlParser.XX("/");
			namespaces = feedXmlParser.Yg();
			
            // Determine if input contains entry or feed element.
            //
            if (StringEqualsProxy.Q<string, string>(feedXmlParser.pw(), EntryElement, 985, 995)) {
				// Get the entry element.
				//
				feedXmlParser.XX("/entry");
				state.S = new Rdw(feedXmlParser.currentDomNode);
				state.S.X(new AtomFeedEntry(feedXmlParser.currentDomNode, feedXmlParser.currentDomNode, 0, ""));
			} else {
				try {
					feedXmlParser.XX("/feed");
				} catch (Exception) {
					throw new CodedException("Invalid feed: feed element not found.");
				}
				state.R.v(feedXmlParser.currentDomNode);

				state.S = new Rdw(feedXmlParser.currentDomNode);
				Object item = feedXmlParser.currentDomNode.m();
				for (int i=0; item != null; i++) {
					if (TextByteUtil.Be(EntryElement, ((RaF)item).J())) {
						// Each entry is saved, to speed up the process.
						//
						if (state.j == -1 || state.S.v() < state.j) {
							state.S.X(new AtomFeedEntry((RaF)item, feedXmlParser.currentDomNode, i, ""));
						}
					}
					item = ((RaF)item).S();
				}
			}
            // The Synchronized buffer is in sync with the resource again.
            //
			SetModified(false);
        }

		private void EnsureAtomNamespace() 
        {
			// Is it Atom?
			//
			int i=0;
			// The scan stops at the first declaration whose URI is the Atom one or whose prefix is
			// "xmlns". Only when none matches is the Atom URI added under "xmlns", so a list
			// already using "xmlns" for another URI gets no Atom declaration.
			for (; i<namespaces.v(); i++) {
				Rag a = (Rag)namespaces.r(i);
				if (StringEqualsProxy.Q<string, string>(AtomNamespace, a.f(), 903, 957) ||
						StringEqualsProxy.Q<string, string>(XmlnsPrefix, a.K(), 400, 426)) {
					break;
				}
			}
			if (i == namespaces.v()) {
				namespaces.Add(new Rag(AtomNamespace, XmlnsPrefix));
			}
        }

        // Regenerates the buffer, using the elements.
		//
        private void RebuildBuffer() 
        {
			// Writes the XML declaration, a feed start tag carrying the namespace declarations,
			// the document body from state.R.vE, and the closing tag. The result replaces state.A,
			// and the stale flags are cleared.
			ByteArrayBuilder os1 = new ByteArrayBuilder();
			os1.w("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
			
			EnsureAtomNamespace(); // Atom is the default.
			for (int i=0; i<namespaces.v(); i++) 
            {
                Rag item = (Rag)namespaces.r(i);
				os1.g(" ");
                if (StringEqualsProxy.Q<string, string>(item.K(), XmlnsPrefix, 76, 118) == false) {
					os1.g(":");
					os1.g(item.K());
                }
				os1.g("=\"");
				os1.g(item.f());
				os1.g("\"");
            }
            os1.g(">");
            state.R.vE(os1);
            os1.g("\r\n</feed>");

            state.A = os1.D();

            SetModified(false);
        }

		/// <summary>
		/// The callbacks from here on forward to the owner only when the constructor's parent was
		/// an RaB. Otherwise they are dropped.
		/// </summary>
		public override void YY(int a, String txt) {
			if (owner != null) {
				owner.kk(a, txt);
			}
		}

		public override void lY(String a, int lineNo, String b, String str) {
			if (owner != null) {
				owner.cM(a, lineNo, b);
			}
		}

		public override void YU(int a, String str) {
			// The base handler runs first, whether or not an owner exists.
			base.YU(a, str);
			if (owner != null) {
				owner.kt(a, str);
			}
		}

		public override void ds(int idx) {
			if (owner != null) {
				owner.hj(idx);
			}
		}

		public override void cc(int idx, long offset, byte[] data) {
			if (owner != null) {
				owner.lb(idx, offset, gja[idx].u(offset), data);
			}
		}

		public override void dh(int idx) {
			if (owner != null) {
				owner.hd(idx);
			}
		}

		public override void YI(int a, String filename) {
			if (owner != null) {
				owner.kU(a, filename);
			}
		}

		public override void Yp(String str, String str1) {
			if (owner != null) {
				owner.kW(str, str1);
			}
		}

		public override void Yn(String a, bool[] x) {
			if (owner != null) {
				owner.kp(a, x);
			}
		}

		public override void Y(String a, String b, String str, String str1,
				String str2, bool flag) {
			if (owner != null) {
				owner.k(a, b, str, str1, str2, flag);
			}
		}

		public override void cI(String a, int lineNo, String str) {
			if (owner != null) {
				owner.cV(a, lineNo, str);
			}
		}

		public override void cR(int a, String b, String str) {
			if (owner != null) {
				owner.cF(a, b, str);
			}
		}
}

}
