/*
 * Wraps an Rpg parser behind the base component. Text reaches the parser three ways: directly as a
 * string, as a whole file's bytes, or through Process with a mode number. The parser's
 * notifications are relayed to an optional RQn handler. The constructor builds the parser against
 * this object and then calls bp, which calls parser.i(). Named settings are read and written
 * through dx, which maps each property name to a parser or option accessor. Parse hands the whole
 * text to the parser and may end with a CodedException carrying parser.iE() when options.F is set
 * and parser.ys accepts it.
 */
using System.Collections;
using System.IO;

namespace kwo170n
{
/// <summary>
/// JSON reader.
/// </summary>
internal sealed class RpF : Rdp, RHZ
{
		/// <summary>
		/// Created once in the constructor against this reader. GV disposes it, and most accessors
		/// below forward to it.
		/// </summary>
		private Rpg parser;
		/// <summary>
		/// Set only when the constructor's sendProperties argument is an RQn. Each notification
		/// override below checks it for null and does nothing when it is unset.
		/// </summary>
		private RQn handler;
		/// <summary>
		/// Holds the flag read by f and written by E, and the string F that Parse checks after each
		/// parse. bp sets F back to an empty string.
		/// </summary>
		private REQ.h options;

		#region Public Methods (Overrides)
		public RpF(object sendProperties, object receiveProperties) : base(sendProperties, receiveProperties)
		{
			options = new REQ.h();
			// The flag starts false, so Process skips the content-type check until E or the
			// RequireJSONContentType property turns it on.
			options.g = false;

			// Any other kind of sendProperties leaves handler null, so parser notifications are
			// dropped.
			if (sendProperties is RQn) 
			{
				handler = ((RQn) sendProperties);
			}

			// this reader
			parser = new Rpg(this, ((ComponentCore) this).A);
			// bp runs only after the parser exists because it calls parser.i(). A CodedException
			// it raises is ignored, so construction still completes.
			try
			{
                            bp();
                        }
                        catch (CodedException)
                        {
                        }
		}

		public override void GV(bool v)
		{
			// The null check lets disposal run even when parser was never assigned; the parser is
			// disposed before the base call.
			if (parser != null)
			{
				parser.Dispose();
			}
			base.GV(v);
		}

        public bool f()
        {
            return options.g;
        }

        public void E(bool on)
        {
            options.g = on;
        }

        protected internal override string dx(RTZ property)
		{
			// Each branch tests the property name with y. When a() is true, the current value is
			// returned as text; otherwise the new value from B, C or yx is written and control
			// falls through to the empty-string return. Names not listed go to the base
			// implementation.
			if(property.y("CacheContent")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.S(), 'ź', 'ą') as string;
				} 
				else
				{
					parser.P(property.B());
				}
			}
			else if(property.y("RequireJSONContentType")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", f(), 'Π', 'ϟ') as string;
				} 
				else
				{
					this.E(property.B());
				}
			}
			else if(property.y("ReturnRawString")) 
			{ 
				if (property.a()) 
				{
					// ReturnRawString is stored inverted. Reading negates parser.H(), and writing
					// passes the negated B() to parser.a, so setting it true calls
					// parser.a(false).
					return ConcatProxy.K<object, object>("", !parser.H(), 'Ē', 'ŭ') as string;
				} 
				else
				{
					parser.a(!property.B());
				}
			}
			else if(property.y("AttachedFile")) 
			{ 
				if (property.a()) 
				{
					// AttachedFile reads through the RdH view of this object and writes through
					// base.L, not through the parser.
					return ((RdH) this).J();
				} 
				else
				{
					base.L(property.C());
				}
			}
			else if(property.y("IgnoreExtraChars")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.X(), 'Έ', 'Ϸ') as string;
				} 
				else
				{
					parser.m(property.B());
				}
			}
			else if(property.y("FireEventsOnBrackets")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.D(), 'Κ', 'ϥ') as string;
				} 
				else
				{
					parser.B(property.B());
				}
			}
			else if(property.y("XPathZeroBased")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.u(), '\u008F', 'ð') as string;
				} 
				else
				{
					parser.yy(property.B());
				}
			}
			else if(property.y("TrackNameStackIndexes")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.a(), 'y', '\u0006') as string;
				} 
				else
				{
					parser.yx(property.B());
				}
			}
			else if(property.y("FireEndElementBeforeStackUpdate")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.v(), 'ƣ', 'ǜ') as string;
				} 
				else
				{
					parser.yk(property.B());
				}
			}
			else if(property.y("StringProcessingOptions")) 
			{ 
				if (property.a()) 
				{
					return ConcatProxy.K<object, object>("", parser.E(), 'ƞ', 'ǡ') as string;
				} 
				else
				{
					parser.L(property.yx());
				}
			}
			else if(property.y("XpathNotation")) 
			{ 
				if (property.a()) 
				{
					// XpathNotation is the one value turned to text by plain string concatenation.
					return "" + parser.g();
				} 
				else
				{
					parser.C(property.yx());
				}
			}
			else
			{
				return base.dx(property);
			}
			// Reached after any write branch, so writes report an empty string.
			return "";
		}

		public override void bp()
		{
			base.UE(-1L);
                        this.options.F = "";
			bc(ComponentCore.gfr);
			bq(4);
			bz("text/xml");
			// The parser call comes last, after the base settings and options.F have been set.
			parser.i();
		}
		#endregion

		#region Public Methods

		public void g(string feed)
		{
			// Passes false, so parser.i() is skipped, unlike the file and Process paths, which
			// pass true.
			Parse(feed, false);
		}

		/// <summary>
		/// Directs to the Event-Base parser.
		/// </summary>
		/// <param name="filePath">Input JSON file</param>
		public void S(string filePath)
		{
			// The whole file is buffered in ms before any parsing, reading 16384-byte chunks until
			// cY returns zero or less.
			ByteArrayBuilder ms = new ByteArrayBuilder();
			RiX reader = null;
			try
			{
				try
				{
                                        reader = new RiX(filePath);
                                        var XY = new byte[16384];
                                        int TQ;

                                        while ((TQ = reader.cY(XY, 0, XY.Length)) > 0) {
                                                ms.B(XY, 0, TQ);
                                        }
				}
				catch (System.IO.IOException)
				{
                                    // Only IOException is turned into CodedException 305 naming
                                    // the path; the finally block still runs first.
                                    throw new CodedException(305, RvB.J<string, string, string>("Can't read file \"", filePath, "\".", 'Ɔ', 432));
				}
			}
			finally 
			{
				if (reader != null) 
				{
					// Errors while closing are swallowed, so they cannot replace the read failure
					// thrown above or stop the parse that follows.
					try
					{
						reader.bF();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}

			byte[] contents = ms.D();
			// If the buffered bytes start with the three ByteOrderMark bytes, those bytes are
			// skipped before decoding with bl(). For example, a 10-byte file with the prefix
			// decodes 7 bytes starting at offset 3.
			if (ByteArrayBuilder.D(contents, ByteOrderMark))
			{
				Parse(TextByteUtil.S(contents, ByteOrderMark.Length, contents.Length - ByteOrderMark.Length, bl()), true);
			}
			else
			{
				Parse(TextByteUtil.BO(contents, bl()), true);
			}
        }

        public override void dF(string s)
		{
                    // dF, dz and jA differ only in the mode number, 1, 2 or 5, that Process passes
                    // to bq.
                    Process(1, s);
                }
	
        public override void dz(string s)
		{
                    Process(2, s);
                }

        public override void jA(string s)
		{
                    Process(5, s);
                }

		public bool v(string enable)
		{
			return parser.ys(enable);
		}

		public bool L(string enable)
		{
			return parser.yn(enable);
		}

		public int H(int pathIndex)
		{
			// H, T and P all read from the object returned by parser.ig(); pathIndex is passed
			// through unchanged.
			return parser.ig().C(pathIndex);
		}

		public string T(int pathIndex)
		{
			return (string) (object) parser.ig().a(pathIndex);
		}

		public int P()
		{
			return parser.ig().B();
		}

        public bool D()
        {
            return this.parser.C();
        }

        public void w(bool enable)
        {
            parser.y(enable);
        }

        public ObjectVector E()
        {
            object tempCast = this.parser.iJ();
            return (ObjectVector) tempCast;
        }

        public string r()
        {
            return (string) (object) this.parser.ii();
        }

        public int a()
        {
            return this.parser.Z();
        }

        public string K()
        {
            return (string) (object) this.parser.iP();
        }

        public string u()
        {
            return (object) parser.iH() as string;
        }

		public void a(string currentContent)
        {
            parser.yP(currentContent);
        }

        public string Q()
        {
            System.Collections.IEnumerable tempCast = parser.it();
            return (object) tempCast as string;
        }

        public string g()
        {
            return (string) (object) parser.iE();
        }

		public string ft()
		{
			object tempCast = options.F;
			return (string) tempCast;
		}

		public void Q(string enable)
		{
                    // The value set here is what Parse tests after every parse, and bp clears it
                    // again.
                    options.F = enable;
		}

		#endregion

		#region Private Methods
        /// <summary>
        /// Reads the response content and parses it.
        /// </summary>
        /// <param name="type">Processing mode.</param>
        /// <param name="inputFeed">Input to process.</param>
        private void Process(int type, string inputFeed)
		{
			// The input and mode are stored on the base component first. The text actually parsed
			// comes from gfz.K(EI()), not from inputFeed directly.
			bs(inputFeed);
			bq(type);

			// With f() true, the check fails when DeleteTable.t returns a negative value for KR()
			// and "json". CodedException 10232 is then thrown before anything is parsed.
			if (f())
			{
                            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(KR(), "json", 433, 507) < 0) {
                                throw new CodedException(10232, RvB.J<string, string, string>("Server returned unexpected content type \"", KR(), "\".", '*', 28) as string);
                            }
			}
            Parse(gfz.K(EI()), true);
        }

		/// <summary>
		/// Directs to the Event-Base parser.
		/// </summary>
		/// <param name="content">Input JSON content</param>
                /// <param name="data">
                /// True to reset the parser before parsing.
                /// </param>
        private void Parse(string content, bool data)
		{
			// Only the file and Process paths pass true here, so only they call parser.i() before
			// feeding content.
			if (data)
			{
                            parser.i();
			}

                        this.parser.yt(content);
			
			// When aR.h reports options.F above zero and parser.ys accepts it, the value goes to
			// parser.yP. A CodedException with code 0 carrying parser.iE() then ends the call, so
			// this exception also signals a match, not only an error.
			if (aR.h<string>(options.F, 'ȸ', 'ɝ') > 0 && parser.ys(options.F))
			{
				parser.yP(options.F);
                                throw new CodedException(0, parser.iE());
			}
        }

		#endregion

        #region SAX Notification Receipt

		/// <summary>
		/// Each override below relays one parser notification to handler under a different method
		/// name. lY passes only its first three arguments.
		/// </summary>
		public override void YY(int data, string length) {
			if (handler != null) {
				handler.f(data, length);
			}
		}

		public override void lY(string data, int start, string end, string length) {
			if (handler != null) {
				handler.A(data, start, end);
			}
		}

		public override void YU(int data, string length) {
			if (handler != null) {
				handler.Q(data, length);
			}
		}

		public override void ds(int data) {
			if (handler != null) {
				handler.F(data);
			}
		}

		public override void lk(int data, long start, int end, byte[] length) {
			if (handler != null) {
				handler.G(data, start, end, length);
			}
		}

		public override void dh(int data) {
			if (handler != null) {
				handler.i(data);
			}
		}

		public override void YI(int data, string length) {
			if (handler != null) {
				handler.v(data, length);
			}
		}

		public override void Yp(string info, string data)
		{
			// Yp and Y also stay silent while gga is set, unlike the other relays.
			if (handler != null && gga == null)
			{
				handler.p(info, data);
			}
		}

		public override void Yn(string info, bool[] data)
		{
			if (handler != null)
			{
				handler.x(info, data);
			}
		}

		public override void Y(string data, string prefix, string localName, string qName, string namespaceName, bool atts)
		{
			if (handler != null && gga == null)
			{
				handler.v(data, prefix, localName, qName, namespaceName, atts);
			}
		}

        public override void cI(string data, int start, string length)
		{
			if (handler != null)
			{
				handler.l(data, start, length);
			}
		}

		/// <summary>
		/// jo, sU, jd and sW are public relays rather than overrides, with the same null check on
		/// handler.
		/// </summary>
		public void jo(string data) {
			if (handler != null) {
				handler.p(data);
			}
		}

        public void sU(string data) {
            if (handler != null)
            {
                handler.Q(data);
            }
        }

		public void jd(string data) {
			if (handler != null) {
				handler.u(data);
			}
		}

        public void sW(string data) {
            if (handler != null)
            {
                handler.t(data);
            }
        }

		/// <summary>
		/// The prefix that S looks for at the start of a file and skips before decoding.
		/// </summary>
		private static byte[] ByteOrderMark = new byte[] { 239, 187, 191 };
                #endregion
}
}
