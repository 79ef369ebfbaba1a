/*
 * Exposes request-scoped values as attribute items (_response, _session, _profile, _log, _context
 * and _mirorel). Script code can read, write and list their keys through the same four
 * ComputedItem overrides. The session, profile and context providers match listed names against
 * both the pattern argument and the pattern stored by CreateFiltered. ElseTag checks where a
 * mirorel:else element sits, then runs its children at request time or emits code for them.
 * Formatter evaluates format expressions against an item, picks a formatter by name or a built-in
 * default, and rethrows any failure with the expression and the parameter values in the message.
 */
namespace SqlFunctions
{
	using System;

	using System.Data.Common;
	using System.Data.CData.MySQL;
	using CData.MySQL;

	/// <summary>
	/// Serves the _response item. Every read or write goes through host, which the constructor sets
	/// from NullContextFactory.CreateEmptyContext. Each branch does nothing when host is null, so
	/// reads then return null and writes are dropped.
	/// </summary>
	internal sealed class ResponseProvider  : ComputedItem {
		public string KeyPattern = "*";
		private RequestContext context = null;
		private CacheManager host = null;

		public ResponseProvider ( RequestContext c ) {
			context = c;
			this.host = NullContextFactory.CreateEmptyContext();
			this.ItemName = "_response";
		}

        /// <summary>
        /// Builds a new provider over the same request context instead of changing this one, so the
        /// unfiltered item stays usable; e is not used.
        /// </summary>
        override public AttributeItem CreateFiltered ( string c , bool e ) {
			ResponseProvider i = new ResponseProvider ( context );
			i.KeyPattern = c;
			AttributeItem l = i;
			return l;
		}

        override public string GetAttr ( string c , bool e ) {
			string i = "";
			string l = c;
			string n = null;
			// When c has a colon, i takes the lowercased StringUtil.h text up to it and l is
			// replaced by StringUtil.u of c after position p. Only l is compared below.
			int p = c.IndexOf ( ':' );
			string r;
			bool s = p == - 1;
			if ( ! s ) {
				i = StringUtil.h ( c , 0 , p ) .ToLower (  );
				l = StringUtil.u ( c , p + 1 );
			}
			// Only redirect and buffer are readable; every other name, including writefile, header
			// and statuscode, returns null. The buffer value becomes a string by concatenation
			// with the empty string.
			s = ! l.Equals ( "redirect" );
			if ( ! s ) {
				s = this.host == null;
				if ( ! s ) {
					n = this.host.H (  ) .D (  );
				}
			}
			else {
				s = ! l.Equals ( "buffer" );
				if ( ! s ) {
					s = this.host == null;
					if ( ! s ) {
						n = this.host.H (  ) .V (  ) + "";
					}
				}
			}
			r = n;
			return r;
		}

        /// <summary>
        /// Returns writefile, header, redirect and statuscode in that order for any c and any
        /// KeyPattern; defaulting c to "*" does not change the result.
        /// </summary>
        override public ObjectList ResolveAttrValues ( string c , bool e ) {
			ObjectList i;
			string l;
			string [] n;
			int p;
			ObjectList r;
			bool s = ! ( c == null );
			if ( ! s ) {
				c = "*";
			}
			i = new ObjectList (  );
			l = "";
			string [] v = new string [ 4 ];
			v [ 0 ] = "writefile";
			v [ 1 ] = "header";
			v [ 2 ] = "redirect";
			v [ 3 ] = "statuscode";
			n = v;
			for ( p = 0 ; p < n.Length ; p ++ ) {
				i.Add ( n [ p ] );
			}
			r = i;
			return r;
		}

        /// <summary>
        /// As in GetAttr, a key with a colon is split into a lowercased prefix i and a name l. Only
        /// the "header" prefix is looked at, and l is then the header name.
        /// </summary>
        override public void SetAttr ( string c , string e ) {
			string i = "";
			string l = c;
			string n = null;
			int p = c.IndexOf ( ':' );
			System.IO.IOException r;
			bool s = p == - 1;
			if ( ! s ) {
				i = StringUtil.h ( c , 0 , p ) .ToLower (  );
				l = StringUtil.u ( c , p + 1 );
			}
			// A header-prefixed key sets that header to e, and its name is then still compared
			// against the setter names below. The chain has no final branch, so unknown names are
			// ignored without error.
			s = ! i.Equals ( "header" );
			if ( ! s ) {
				s = this.host == null;
				if ( ! s ) {
					this.host.H (  ) .p ( l , e );
				}
			}
			s = ! l.Equals ( "statuscode" );
			if ( ! s ) {
				s = this.host == null;
				if ( ! s ) {
					// The text is converted with ValueParser.q and cast to int before being passed
					// on.
					this.host.H (  ) .J ( (int) ValueParser.q ( e ) );
				}
			}
			else {
				s = ! l.Equals ( "statusdescription" );
				if ( ! s ) {
					s = this.host == null;
					if ( ! s ) {
						this.host.H (  ) .b ( e );
					}
				}
				else {
					s = ! l.Equals ( "redirect" );
					if ( ! s ) {
						s = this.host == null;
						if ( ! s ) {
							// An IOException from the redirect is rethrown as a NamedException
							// whose message adds the ErrorFormatter.k text of the cause; other
							// exception types pass through unchanged.
							try {
								this.host.H (  ) .U ( e );
							}
							catch ( System.IO.IOException z ) {
								r = z;
								throw new NamedException ( "_response.redirect" , "Could not redirect." + ErrorFormatter.k ( r ) );
							}
						}
					}
					else {
						s = ! l.Equals ( "writefile" );
						if ( ! s ) {
							s = this.host == null;
							if ( ! s ) {
								// The path is resolved against the request context before the
								// write, so e is what the script supplied and not necessarily the
								// path written.
								string ag = StringHelpers2.ResolvePath ( context , e );
								try {
									this.host.H (  ) .h ( ag );
								}
								catch ( System.IO.IOException ah ) {
									r = ah;
									throw new NamedException ( "_response.writefile" , "Could not write the file to response." + ErrorFormatter.k ( r ) );
								}
							}
						}
						else {
							s = ! l.Equals ( "writebase64" );
							if ( ! s ) {
								s = this.host == null;
								if ( ! s ) {
									// StringHelpers2.StringToBytes turns the string into bytes,
									// and the whole array, from offset 0 to its length, is passed
									// in one call.
									byte [] af = StringHelpers2.StringToBytes ( e );
									try {
										this.host.H (  ) .w ( af , 0 , af.Length );
									}
									catch ( System.IO.IOException ai ) {
										r = ai;
										throw new NamedException ( "_response.writefile" , "Could not write the file to response." + ErrorFormatter.k ( r ) );
									}
								}
							}
							else {
								s = ! l.Equals ( "buffer" );
								if ( ! s ) {
									s = this.host == null;
									if ( ! s ) {
										// The value is parsed with ValueParser.B before being
										// passed on.
										this.host.H (  ) .q ( ValueParser.B ( e ) );
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Serves _session. Reads and writes need both host and its s() result to be non-null, or they
	/// throw a NamedException; listing instead returns an empty list in that case.
	/// </summary>
	internal sealed class SessionProvider  : ComputedItem {
		public string KeyPattern = "*";
		private CacheManager host = null;

		public SessionProvider (  ) {
			this.host = NullContextFactory.CreateEmptyContext (  );
			this.ItemName = "_session";
		}

        override public AttributeItem CreateFiltered ( string c , bool e ) {
			SessionProvider i = new SessionProvider (  );
			i.KeyPattern = c;
			AttributeItem l = i;
			return l;
		}

        /// <summary>
        /// Names are lowercased here and in SetAttr, so "UserId" and "userid" refer to the same
        /// entry.
        /// </summary>
        override public string GetAttr ( string c , bool e ) {
			string i = null;
			bool l = this.host != null && this.host.s (  ) != null;
			if ( l ) {
				i = this.host.s (  ) .D ( c.ToLower (  ) );
			}
			else {
				throw new NamedException ( "mirorel:session" , "An http session is not associated with the current request." );
			}
			return i;
		}

        override public ObjectList ResolveAttrValues ( string c , bool e ) {
			ObjectList i;
			string [ ] l;
			int p;
			ObjectList r;
			bool s = !( c == null );
			if ( ! s ) {
				c = "*";
			}
			i = new ObjectList (  );
			s = this.host != null && this.host.s (  ) != null;
			if ( s ) {
				l = this.host.s (  ) .h (  );
				for ( p = 0 ; p < l.Length ; p ++ ) {
					// A name is kept only if it matches both the requested pattern and the
					// KeyPattern stored by CreateFiltered. For example, with c "cart*" and
					// KeyPattern "*", "cartid" is kept and "user" is not; kept names stay in the
					// order the session returned them.
					s = WildcardMatcher2.IsMatch ( l [ p ] , c ) && WildcardMatcher2.IsMatch ( l [ p ] , this.KeyPattern );
					if ( s ) {
						i.Add ( l [ p ] );
					}
				}
			}
			r = i;
			return r;
		}

        override public void SetAttr ( string c , string e ) {
			bool i = this.host != null && this.host.s (  ) != null;
			if ( i ) {
				this.host.s (  ) .F ( c.ToLower (  ) , e );
			}
			else {
				throw new NamedException ( "mirorel:session" , "An http session is not associated with the current request." );
			}
		}
	}

	/// <summary>
	/// Serves _profile by running the script function mirorelProfile with an action attribute of
	/// get, update or delete and with this object as the schema applier. Results come back through
	/// ApplySchema, which refills values.
	/// </summary>
	internal sealed class ProfileProvider  : ComputedItem, ISchemaApplier {
		public static string ProfileKey = "_profile";

		public string NamePattern = "*";
		private RequestContext context = null;
		private Definition definition = null;
		/// <summary>
		/// Profile names mapped to values as last filled by ApplySchema; lookups read this map only
		/// after the function has run.
		/// </summary>
		private ExtraInfoMap values = new ExtraInfoMap (  );

		public ProfileProvider ( RequestContext c ) {
			this.context = c;
			this.ItemName = ProfileProvider.ProfileKey;
		}

        override public AttributeItem CreateFiltered ( string c , bool e ) {
			ProfileProvider i = new ProfileProvider ( this.context );
			i.NamePattern = c;
			AttributeItem l = i;
			return l;
		}

        override public string GetAttr ( string c , bool e ) {
			AttributeItem i = this.context.NewItem (  );
			i.SetAttr ( "action" , "get" );
			AttributeItem l = this.context.NewItem (  );
			AttributeItem n = this.context.NewItem (  );
			// Each read runs the mirorelProfile function, which refills values through ApplySchema
			// before the lookup.
			this.context.RunNamedFunction ( "mirorelProfile" , i , ( ISchemaApplier ) this , l , n );
			string p = ( string ) values.l ( c );
			return p;
		}

        /// <summary>
        /// A null value becomes a delete action and any other value an update; either way the name
        /// is sent as the attribute "profile:" + c.
        /// </summary>
        override public void SetAttr ( string c , string e ) {
			AttributeItem i = this.context.NewItem (  );
			bool l = ! ( e == null );
			if ( ! l ) {
				i.SetAttr ( "action" , "delete" );
				i.SetAttr ( "profile:" + c , "" );
			}
			else {
				i.SetAttr ( "action" , "update" );
				i.SetAttr ( "profile:" + c , e );
			}
			AttributeItem n = this.context.NewItem (  );
			AttributeItem p = this.context.NewItem (  );
			this.context.RunNamedFunction ( "mirorelProfile" , i , ( ISchemaApplier ) this , n , p );
		}

        override public ObjectList ResolveAttrValues ( string c , bool e ) {
			ObjectList i = new ObjectList (  );
			AttributeItem l;
			AttributeItem n;
			AttributeItem p;
			ListEnumerator w;
			string z;
			ObjectList ag;
			bool ah = ! ( c == null );
			if ( ! ah ) {
				c = "*";
			}
			// A stored NamePattern other than "*" replaces the requested pattern, so a filtered
			// item lists only its own names whatever pattern the caller asks for.
			ah = this.NamePattern.Equals ( "*" );
			if ( ! ah ) {
				c = this.NamePattern;
			}
			// Any failure of the function is swallowed, so listing then uses whatever values held
			// before, which may be empty or left from an earlier call.
			try {
				l = this.context.NewItem (  );
				l.SetAttr ( "action" , "get" );
				n = this.context.NewItem (  );
				p = this.context.NewItem (  );
				this.context.RunNamedFunction ( "mirorelProfile" , l , ( ISchemaApplier ) this , n , p );
			}
			catch ( System.Exception ) {
			}
			// Every stored name that matches both c and NamePattern is collected, and the list is
			// sorted before it is returned.
			w = this.values.q (  );
			while ( w.HasMore (  ) ) {
				z = ( string ) w.NextItem (  );
				ah = WildcardMatcher2.IsMatch ( z , c ) && WildcardMatcher2.IsMatch ( z , this.NamePattern );
				if ( ah ) {
					i.Add ( z );
				}
			}
			i.Sort (  );
			ag = i;
			return ag;
		}

		/// <summary>
		/// Clears values first, so a name missing from the latest result is no longer reported.
		/// Then each profile:* attribute is stored with its value under the name StringUtil.u gives
		/// at the prefix length.
		/// </summary>
		public void ApplySchema ( RequestContext c , AttributeItem e ) {
			ObjectList i = e.GetAttrValues ( "profile:*" );
			this.values.Clear (  );
			for ( int l = 0 ; l < i.GetCount (  ) ; l ++ ) {
				string n = ( string ) i.GetAt ( l );
				string p = e.GetAttrValue ( n );
				n = StringUtil.u ( n , "profile:".Length );
				this.values.a ( n , p );
			}
		}
	}

    /// <summary>
    /// Serves _log by keeping the last info, error and warning message and forwarding each write to
    /// an ErrorLogger.
    /// </summary>
    internal sealed class LogProvider
        : ComputedItem
    {
        public static string LogKey = "_log";

        internal ErrorLogger logger = null;
        internal RequestContext context = null;
        internal string infoMessage = "";
        internal string errorMessage = "";
        internal string warningMessage = "";

        public LogProvider(RequestContext c)
        {
            this.ItemName = LogProvider.LogKey;
            this.context = c;
        }

        /// <summary>
        /// Returns this same instance rather than a copy, so every filtered view shares one set of
        /// stored messages.
        /// </summary>
        override public AttributeItem CreateFiltered(string c, bool e)
        {
            AttributeItem i = this;
            return i;
        }

        /// <summary>
        /// Names are compared in lowercase, so "Error" reads the error message. Unknown names give
        /// null, and a level never written gives the empty string.
        /// </summary>
        override public string GetAttr(string c, bool e)
        {
            string i;
            bool l = !c.ToLower().Equals("info");
            if (!l)
            {
                i = this.infoMessage;
            }
            else
            {
                l = !c.ToLower().Equals("error");
                if (!l)
                {
                    i = this.errorMessage;
                }
                else
                {
                    l = !c.ToLower().Equals("warning");
                    if (!l)
                    {
                        i = this.warningMessage;
                    }
                    else
                    {
                        i = null;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// The logger is taken from context.outputSettings on the first write and kept. While it is
        /// null, the message is neither stored nor logged, so GetAttr keeps returning the old
        /// value. Each write passes context.response.F and the level name; other names are ignored.
        /// </summary>
        override public void SetAttr(string c, string e)
        {
            bool i = !(this.logger == null);
            if (!i)
            {
                this.logger = this.context.outputSettings;
            }
            i = this.logger == null;
            if (!i)
            {
                i = !c.ToLower().Equals("info");
                if (!i)
                {
                    this.infoMessage = e;
                    this.logger.Write(this.context.response.F, "info", e);
                }
                else
                {
                    i = !c.ToLower().Equals("error");
                    if (!i)
                    {
                        this.errorMessage = e;
                        this.logger.Write(this.context.response.F, "error", e);
                    }
                    else
                    {
                        i = !c.ToLower().Equals("warning");
                        if (!i)
                        {
                            this.warningMessage = e;
                            this.logger.Write(this.context.response.F, "warning", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fixed names in alphabetical order, whatever pattern is asked for.
        /// </summary>
        override public ObjectList ResolveAttrValues(string c, bool e)
        {
            ObjectList i = new ObjectList();
            i.Add("error");
            i.Add("info");
            i.Add("warning");
            ObjectList l = i;
            return l;
        }
    }

	/// <summary>
	/// Serves _context. Reading a name returns that request item flattened to text, listing returns
	/// the request's item names, and writing is limited to one setting.
	/// </summary>
	internal sealed class ContextProvider  : ComputedItem {
		public string NamePattern = "*";
		private RequestContext context = null;

		public ContextProvider ( RequestContext c ) {
			this.context = c;
			this.ItemName = "_context";
		}

        override public AttributeItem CreateFiltered ( string c , bool e ) {
			ContextProvider i = new ContextProvider ( this.context );
			i.NamePattern = c;
			AttributeItem l = i;
			return l;
		}

        override public string GetAttr ( string c , bool e ) {
			AttributeItem i;
			string l;
			ObjectList n;
			int p;
			string r;
			int s;
			string v;
			int w;
			string z;
			// The name _context itself reads as the literal "CONTEXT" instead of serialising an
			// item.
			bool ag = ! c.Equals ( "_context" );
			if ( ! ag ) {
				z = "CONTEXT";
			}
			else {
				// Otherwise the item comes from context.m(c); when that is null the result is the
				// empty string.
				i = this.context.m ( c );
				l = "";
				ag = ! ( i == null );
				if ( ag ) {
					// Attribute names are sorted and joined with commas. A name with at most one
					// value gives name=value; a name with several gives name#n=value for each,
					// numbered from 1. Null values are written as empty, so color=red plus tag
					// values x and y gives "color=red,tag#1=x,tag#2=y".
					n = i.GetAttrValues ( "*" );
					n.Sort (  );
					for ( p = 0 ; p < n.GetCount (  ) ; p ++ ) {
						ag = ! ( p == 0 );
						if ( ag ) {
							l += ",";
						}
						r = ( string ) n.PeekAt ( p );
						s = i.GetAttrCount ( r );
						ag = ! ( s > 1 );
						if ( ag ) {
							v = i.GetAttrValue ( r );
							ag = ! ( v == null );
							if ( ! ag ) {
								v = "";
							}
							l = l + r + "=" + v;
						}
						else {
							for ( w = 1 ; w <= s ; w ++ ) {
								ag = ! ( w == 1 );
								if ( ag ) {
									l += ",";
								}
								v = i.GetAttrAt ( r , w );
								ag = ! ( v == null );
								if ( ! ag ) {
									v = "";
								}
								object ah = l;
								object [] ai = new object [ 6 ];
								ai [ 0 ] = ah;
								ai [ 1 ] = r;
								ai [ 2 ] = "#";
								ai [ 3 ] = w;
								ai [ 4 ] = "=";
								ai [ 5 ] = v;
								l = string.Concat ( ai );
							}
						}
					}
				}
				z = l;
			}
			return z;
		}

        /// <summary>
        /// Every item name in the request context that matches both c and NamePattern is returned,
        /// sorted.
        /// </summary>
        override public ObjectList ResolveAttrValues ( string c , bool e ) {
			ObjectList i;
			ListEnumerator l;
			string n;
			ObjectList p;
			bool r = ! ( c == null );
			if ( ! r ) {
				c = "*";
			}
			i = new ObjectList (  );
			l = this.context.GetItems (  ) .q (  );
			while ( l.HasMore (  ) ) {
				n = ( string ) l.NextItem (  );
				r = WildcardMatcher2.IsMatch ( n , c ) && WildcardMatcher2.IsMatch ( n , this.NamePattern );
				if ( r ) {
					i.Add ( n );
				}
			}
			i.Sort (  );
			p = i;
			return p;
		}

        /// <summary>
        /// The key must contain "settings:" somewhere, or a NamedException is thrown. After
        /// lowercasing, only outputformat is accepted, and its value is stored in
        /// context.response.s; any other setting throws.
        /// </summary>
        override public void SetAttr ( string c , string e ) {
			int i = c.IndexOf ( "settings:" );
			string l;
			bool n = ! ( i == - 1 );
			if ( ! n ) {
				throw new NamedException ( "mirorel:context" , "You can only change the settings using the context object." );
			}
			l = StringUtil.u ( c , "settings:".Length );
			l = l.ToLower (  );
			n = ! l.Equals ( "outputformat" );
			if ( ! n ) {
				this.context.response.s = e;
			}
			else {
				throw new NamedException ( "mirorel:context" , "Invalid setting " + c );
			}
		}
	}

	/// <summary>
	/// Serves _mirorel, which answers the names authuser, script, templateCacheFile and
	/// templateCacheKey.
	/// </summary>
	internal sealed class MirorelProvider  : ComputedItem {
		public string NamePattern = "*";
		private RequestContext context = null;
		/// <summary>
		/// Returned for authuser when the empty context is null or its R() result is null or empty.
		/// </summary>
		public string fallbackUser = "";

		public MirorelProvider ( RequestContext c ) {
			context = c;
			this.ItemName = "_mirorel";
		}

        override public AttributeItem CreateFiltered ( string c , bool e ) {
			MirorelProvider i = new MirorelProvider ( context );
			i.NamePattern = c;
			AttributeItem l = i;
			return l;
		}

        override public string GetAttr ( string c , bool e ) {
			string i = null;
			CacheManager l;
			string n;
			ScriptElement p;
			string r;
			string v;
			TeeStream w;
			FileCacheStream z;
			string ag;
			// For authuser, a non-empty R() result from a fresh empty context is returned at once;
			// otherwise fallbackUser is used.
			bool ah = ! StringUtil.n ( c , "authuser" );
			if ( ! ah ) {
				l = NullContextFactory.CreateEmptyContext (  );
				ah = ! ( l == null );
				if ( ah ) {
					n = l.R (  );
					ah = n == null || ! ( n.Length > 0 );
					if ( ! ah ) {
						return n;
					}
				}
				ag = this.fallbackUser;
			}
			else {
				// The script path is made absolute and its slashes are normalised. When it
				// contains the normalised context.response.X and is longer than it, the result is
				// rewritten as "~/" plus StringUtil.u of the path at that length. That rewrite
				// happens only when the empty context is non-null.
				ah = ! c.Equals ( "script" );
				if ( ! ah ) {
					p = ( ScriptElement ) context.response.axn.n (  );
					r = StringHelpers2.NormalizeSlashes ( StringHelpers2.ToFullPath ( p.GetScriptName (  ) ) );
					l = NullContextFactory.CreateEmptyContext (  );
					i = r;
					ah = ! ( l == null );
					if ( ah ) {
						v = StringHelpers2.NormalizeSlashes ( context.response.X );
						ah = r.IndexOf ( v ) == -1 || ! ( v.Length < r.Length );
						if ( ! ah ) {
							i = "~/" + StringUtil.u ( r , v.Length );
						}
					}
				}
				else {
					ah = ! StringUtil.n ( c , "templateCacheFile" );
					if ( ! ah ) {
						// Cache values exist only when the input stream is a TeeStream. Otherwise
						// these names, and any unknown name, read as null.
						ah = ! ( context.inputStream is TeeStream );
						if ( ! ah ) {
							w = ( TeeStream ) context.inputStream;
							z = w.GetCache (  );
							i = z.GetUrl (  );
						}
					}
					else {
						ah = ! StringUtil.n ( c , "templateCacheKey" );
						if ( ! ah ) {
							ah = ! ( context.inputStream is TeeStream );
							if ( ! ah ) {
								w = ( TeeStream ) context.inputStream;
								z = w.GetCache (  );
								i = z.GetFileName (  );
							}
						}
					}
				}
				ag = i;
			}
			return ag;
		}

        override public void SetAttr ( string c , string e ) {
			TeeStream i;
			FileCacheStream l;
			// Writing the literal "NULL" clears the cache URL or file name to null. Writes are
			// ignored when the input stream is not a TeeStream, and names other than these two
			// throw, so script cannot be written.
			bool n = ! StringUtil.n ( c , "templateCacheFile" );
			if ( ! n ) {
				n = ! ( context.inputStream is TeeStream );
				if ( ! n ) {
					i = ( TeeStream ) context.inputStream;
					l = i.GetCache (  );
					n = ! e.Equals ( "NULL" );
					if ( ! n ) {
						l.SetUrl ( null );
					}
					else {
						l.SetUrl ( e );
					}
				}
			}
			else {
				n = ! StringUtil.n ( c , "templateCacheKey" );
				if ( ! n ) {
					n = ! ( context.inputStream is TeeStream );
					if ( ! n ) {
						i = ( TeeStream ) context.inputStream;
						l = i.GetCache (  );
						n = ! e.Equals ( "NULL" );
						if ( ! n ) {
							l.SetFileName ( null );
						}
						else {
							l.SetFileName ( e );
						}
					}
				}
				else {
					throw new NamedException ( "mirorel" , "The attribute " + c + " cannot be set." );
				}
			}
		}

        /// <summary>
        /// Lists script, templateCacheFile and templateCacheKey in that order whatever pattern is
        /// passed; authuser is readable but not listed.
        /// </summary>
        override public ObjectList ResolveAttrValues ( string c , bool e ) {
			ObjectList i = new ObjectList (  );
			string [] l;
			int n;
			ObjectList p;
			string [] r = new string [ 3 ];
			r [ 0 ] = "script";
			r [ 1 ] = "templateCacheFile";
			r [ 2 ] = "templateCacheKey";
			l = r;
			for ( n = 0 ; n < l.Length ; n ++ ) {
				i.Add ( l [ n ] );
			}
			p = i;
			return p;
		}
	}

	/// <summary>
	/// Handles mirorel:else. The constructor checks placement and attributes, Render runs the
	/// children at request time, and Apply emits them through a code builder.
	/// </summary>
	internal sealed class ElseTag  : KeywordBase {
		private XmlElementNode node;

		public ElseTag ( XmlElementNode c ) {
			node = c;
			// Called on the parent before its UserData is checked below.
			KeywordFactory.Create ( this.node.GetParent (  ) );
			// mirorel:else is accepted only directly inside an if, match, call or restrict element,
			// and it takes no attributes.
			bool e = ! ( this.node.GetParent (  ) .UserData is IfElement || this.node.GetParent (  ) .UserData is MatchTag || this.node.GetParent (  ) .UserData is CallKeyword || this.node.GetParent (  ) .UserData is RestrictKeyword );
			if ( e ) {
				throw new LocatedMirorelException ( "mirorel:else" , "mirorel:else can not be used here." , this.node );
			}
			e = c.Attributes != null && c.Attributes.C (  ) != 0;
			if ( e ) {
				throw new LocatedMirorelException ( "mirorel:else" , "mirorel:else should not have any attributes." , this.node );
			}
		}

        /// <summary>
        /// Each child whose UserData holds a KeywordBase is handed the context in document order;
        /// children without one are skipped.
        /// </summary>
        public void Render ( RequestContext c ) {
			c.FlushSettings (  );
			c.SetStatusCode ( this.node.Depth );
			ObjectList e = this.node.GetChildren (  );
			ListEnumerator g = e.CreateReader (  );
			while ( g.HasMore (  ) ) {
				XmlElementNode h = ( XmlElementNode ) g.NextItem (  );
				KeywordBase i = ( KeywordBase ) h.UserData;
				bool l = ! ( i == null );
				if ( l ) {
					i.Ni ( c );
				}
			}
		}

        public void Apply ( CodeBuilderBase c ) {
			bool e = !( c is DefaultCodeBuilder );
			if ( ! e ) {
				ApplyChildren ( (DefaultCodeBuilder) c );
			}
			else {
				// Only the default code builder supports mirorel:else; any other builder reports it as
				// unsupported.
				c.ThrowNotSupported ( "mirorel:else" );
			}
		}

        /// <summary>
        /// Writes a mirorel:else comment line first, then lets each child keyword emit its own code
        /// in document order.
        /// </summary>
        private void ApplyChildren ( DefaultCodeBuilder c ) {
			c.WriteComment ( "mirorel:else" ) .NewLine (  );
			ObjectList e = this.node.GetChildren (  );
			ListEnumerator g = e.CreateReader (  );
			while ( g.HasMore (  ) ) {
				XmlElementNode h = ( XmlElementNode ) g.NextItem (  );
				KeywordBase i = ( KeywordBase ) h.UserData;
				bool l = ! ( i == null );
				if ( l ) {
					i.NF ( c );
				}
			}
		}
	}

	/// <summary>
	/// Evaluates one format expression. Parameters are evaluated to strings first, and a formatter
	/// is picked by name or from the static defaults. Any failure is rethrown with the expression
	/// and a readable rendering of the formatter call.
	/// </summary>
	internal sealed class Formatter  {
		private string expression = "";
		private ObjectList parameters;
		private string [ ] paramValues;
		private string formatterName;
		private XmlElementNode node;
		/// <summary>
		/// Shared defaults used when no formatter name is given: the table formatter for mode 4,
		/// the nested formatter for whole items, and the value formatter for single attributes.
		/// </summary>
		private readonly static ContentProvider defaultTableFormatter = new ItemTableFormatter (  );
		private readonly static IOutputHandler defaultNestedFormatter = new NestedTableFormatter (  );
		private readonly static RssFormatterBase defaultValueFormatter = new AttributeFunction (  );

		/// <summary>
		/// Builds a formatter with no name or parameters, so Evaluate falls back to the defaults.
		/// </summary>
		public Formatter ( XmlElementNode c , string e ) {
			this.node = c;
			this.expression = e;
		}

		/// <summary>
		/// A null or empty formatter name is rejected with the node's location, so this constructor
		/// always sets a name.
		/// </summary>
		public Formatter ( string c , ObjectList e , string g , XmlElementNode h ) {
			bool i = c != null && c.Length > 0;
			if ( ! i ) {
				throw new LocatedMirorelException ( "mirorel:format" , "Malformed formatter, null formatter." , h );
			}
			this.node = h;
			this.formatterName = c;
			this.parameters = e;
			this.expression = g;
		}

		/// <summary>
		/// Fills paramValues with one string per parameter template, in order. With no parameters
		/// the array is left as it was, which is null until a call fills it.
		/// </summary>
		private void EvaluateParameters ( RequestContext c ) {
			int e;
			bool g = ! ( this.parameters == null );
			if ( g ) {
				this.paramValues = new string [ this.parameters.GetCount (  ) ];
				for ( e = 0 ; e < this.parameters.GetCount (  ) ; e ++ ) {
					this.paramValues [ e ] = ( ( FormatTemplate ) this.parameters.GetAt ( e ) ) .Evaluate ( c );
				}
			}
		}

		/// <summary>
		/// Mode i selects the work: 2 resolves h parsed as a reference, 3 formats the whole item e,
		/// and 4 formats the list stored in globals under the value of h. Any other mode returns
		/// the empty string.
		/// </summary>
		public string Evaluate ( RequestContext c , AttributeItem e , bool g , string h , int i ) {
			string m;
			ParseState q;
			IOutputHandler r;
			AttributeItem s;
			RssFormatterBase u;
			string v;
			ObjectList w;
			string [] z;
			int ag;
			ContentProvider ah;
			ObjectList ai;
			bool aw;
			try {
				m = "";
				this.EvaluateParameters ( c );
				aw = ! ( i == 2 );
				if ( ! aw ) {
					q = StringHelpers2.ParseUri ( h );
					aw = ! ( q == null );
					if ( aw ) {
						aw = ! q.IsComplete;
						if ( ! aw ) {
							// A complete reference formats an item: e itself when g is set and
							// both key and parent name are wildcards, otherwise the copy from
							// e.CreateFiltered(h, g).
							r = this.formatterName == null ? Formatter.defaultNestedFormatter : c.ResolveDocument ( this.formatterName );
							s = null;
							aw = g && ( ( q.Key == null || q.Key.Equals ( "*" ) ) && q.ParentName.Equals ( "*" ) );
							if ( ! aw ) {
								s = e.CreateFiltered ( h , g );
							}
							else {
								s = e;
							}
							m = r.cK ( new RssItem ( s ) , this.paramValues );
						}
						else {
							// An incomplete reference names an attribute, written key:name when it
							// has a key, and its values go to the value formatter as an array.
							u = this.formatterName == null ? Formatter.defaultValueFormatter : c.FindItem ( this.formatterName );
							v = q.Key == null ? q.ParentName : q.Key + ":" + q.ParentName;
							w = e.FindValues ( v , g );
							z = null;
							// Without an index all values are passed, or a single null when there
							// are none.
							aw = q.IsNested;
							if ( ! aw ) {
								aw = ! ( w == null );
								if ( ! aw ) {
									z = new string [ 1 ];
									z [ 0 ] = null;
								}
								else {
									z = new string [ w.GetCount (  ) ];
									for ( ag = 0 ; ag < w.GetCount (  ) ; ag ++ ) {
										z [ ag ] = ( string ) w.GetAt ( ag );
									}
								}
							}
							else {
								// With an index, a missing list or one shorter than the index
								// gives a single null. Index -1 passes the count as text and is
								// allowed only without an element name; other indexes are 1-based.
								// So with values a, b and c, index 2 passes "b" and -1 passes "3".
								aw = ! ( w == null || w.GetCount (  ) < q.Index );
								if ( ! aw ) {
									z = new string [ 1 ];
									z [ 0 ] = null;
								}
								else {
									z = new string [ 1 ];
									aw = q.Index != - 1;
									if ( ! aw ) {
										aw = q.ElementName == null;
										if ( ! aw ) {
											throw new LocatedMirorelException ( "mirorel:format" , "Invalid array suffix " + q.ElementName , this.node );
										}
										z [ 0 ] = w.GetCount (  ) + "";
									}
									else {
										z [ 0 ] = ( string ) w.GetAt ( q.Index - 1 );
									}
								}
							}
							m = u.jr ( z , this.paramValues );
						}
					}
					else {
						throw new LocatedMirorelException ( "mirorel:format" , "Attempt to reference the value of an attribute using an invalid name " + h , this.node );
					}
				}
				else {
					aw = ! ( i == 3 );
					if ( ! aw ) {
						r = this.formatterName == null ? Formatter.defaultNestedFormatter : c.ResolveDocument ( this.formatterName );
						m = r.cK ( new RssItem ( e ) , this.paramValues );
					}
					else {
						aw = ! ( i == 4 );
						if ( ! aw ) {
							ah = this.formatterName == null ? Formatter.defaultTableFormatter : c.GetWriter ( this.formatterName );
							// The list comes from globals under the value of attribute h, and a
							// missing or empty list fails. Otherwise the first entry is passed
							// with the parameters, each later entry alone, and a final call's
							// result is appended last.
							ai = ( ObjectList ) c.globals.l ( e.GetAttrValue ( h ) );
							aw = ! ( ai == null || ai.GetCount (  ) == 0 );
							if ( ! aw ) {
								throw new LocatedMirorelException ( "mirorel:format" , "No feed url found in :" + h , this.node );
							}
							m = ah.cb ( new RssItem ( ( AttributeItem ) ai.GetAt ( 0 ) ) , this.paramValues );
							for ( ag = 1 ; ag < ai.GetCount (  ) ; ag ++ ) {
								m += ah.Nd ( new RssItem ( ( AttributeItem ) ai.GetAt ( ag ) ) );
							}
							m += ah.pj (  );
						}
					}
				}
				return m;
			}
			catch ( System.Exception al ) {
				// The call is rendered for the message. With no name and a parameter a it reads [
				// h ]("a"); with name cur and parameters a and b it reads [ h | cur("a", "b") ]. A
				// parameter that fails to evaluate is shown with FAILED markers around its
				// template text.
				string ap = "[ " + h;
				bool av = false;
				aw = ! ( this.formatterName == null );
				if ( ! aw ) {
					ap += " ]";
					av = true;
				}
				else {
					ap = ap + " | " + this.formatterName;
				}
				string aq = "";
				aw = this.parameters == null;
				if ( ! aw ) {
					aq += "(";
					for ( ag = 0 ; ag < this.parameters.GetCount (  ) ; ag ++ ) {
						aw = ! ( ag == 0 );
						if ( ! aw ) {
							aq += "\"";
						}
						else {
							aq += ", \"";
						}
						try {
							aq += ( ( FormatTemplate ) this.parameters.GetAt ( ag ) ) .Evaluate ( c );
						}
						catch ( System.Exception ) {
							aq = aq + " FAILED -> " + ( ( FormatTemplate ) this.parameters.GetAt ( ag ) ) .ToString (  ) + " <- FAILED ";
						}
						aq += "\"";
					}
					aq += ")";
				}
				ap += aq;
				aw = av;
				if ( ! aw ) {
					ap += " ]";
				}
				string cw = "mirorel:format";
				string [] az = new string [ 6 ];
				az [ 0 ] = "Formatter ";
				az [ 1 ] = ap;
				az [ 2 ] = " failed in the evaluation of ";
				az [ 3 ] = this.expression.Trim (  );
				az [ 4 ] = ". The error was:\n";
				az [ 5 ] = ErrorFormatter.k ( al );
				throw new LocatedMirorelException ( cw , string.Concat ( az ) , this.node );
			}
		}

		/// <summary>
		/// Applies the named value formatter to the single value e with the evaluated parameters.
		/// </summary>
		public string FormatValue ( RequestContext c , string e ) {
			RssFormatterBase g;
			string [] h;
			string m;
			int q;
			try {
				this.EvaluateParameters ( c );
				g = c.FindItem ( this.formatterName );
				h = new string [ 1 ];
				h [ 0 ] = e;
				return g.jr ( h , this.paramValues );
			}
			catch ( System.Exception i ) {
				bool u = ! ( this.formatterName == null );
				// The message names the default where no formatter is given; the field stays as it was.
				string shownName = u ? this.formatterName : "[] - ValueOf";
				// On failure each parameter is evaluated again for the message, one per line; a
				// template that fails is shown after "Unable to evaluate: ".
				m = "";
				u = this.parameters == null;
				if ( ! u ) {
					for ( q = 0 ; q < this.parameters.GetCount (  ) ; q ++ ) {
						try {
							m += "\n";
							m += ( ( FormatTemplate ) this.parameters.GetAt ( q ) ) .Evaluate ( c );
						}
						catch ( System.Exception ) {
							m = m + "Unable to evaluate: " + ( ( FormatTemplate ) this.parameters.GetAt ( q ) ) .ToString (  );
						}
					}
				}
				string ag = "mirorel:format";
				string [] v = new string [ 10 ];
				v [ 0 ] = "Formatter ";
				v [ 1 ] = shownName;
				v [ 2 ] = " failed in the evaluation of ";
				v [ 3 ] = this.expression.Trim();
				v [ 4 ] = ". The error was:\n";
				v [ 5 ] = ErrorFormatter.k ( i );
				v [ 6 ] = "\nValue: ";
				v [ 7 ] = e;
				v [ 8 ] = "\nParameters: ";
				v [ 9 ] = m;
				throw new LocatedMirorelException ( ag , string.Concat ( v ) , this.node );
			}
		}

		/// <summary>
		/// Invokes method g through c.InvokeMethod with the evaluated parameters and returns the
		/// result as text, or null when the call returns null.
		/// </summary>
		public string CallStatic ( RequestContext c , string e , string g ) {
			object h;
			string m, q;
			int r;
			string u;
			bool v;
			try {
				this.EvaluateParameters ( c );
				v = ! ( e == null );
				if ( v ) {
					e = e + "." + e;
				}
				else {
					// A null e falls back to the fixed type name on this line.
					e = "MelmeTro.BeldeVio.MIRORELFunctions";
				}
				h = c.InvokeMethod ( e , g , this.paramValues );
				u = h == null ? null : h.ToString (  );
			}
			catch ( System.Exception i ) {
				// The error message shows the call as [ type.method("a", "b") ], with the same
				// FAILED markers as Evaluate for parameters that fail again.
				m = "[ " + e + "." + g;
				q = "";
				v = this.parameters == null;
				if ( ! v ) {
					q += "(";
					for ( r = 0 ; r < this.parameters.GetCount (  ) ; r ++ ) {
						v = ! ( r == 0 );
						if ( ! v ) {
							q += "\"";
						}
						else {
							q += ", \"";
						}
						try {
							q += ( ( FormatTemplate ) this.parameters.GetAt ( r ) ) .Evaluate ( c );
						}
						catch ( System.Exception ) {
							q = q + " FAILED -> " + ( ( FormatTemplate ) this.parameters.GetAt ( r ) ) .ToString (  ) + " <- FAILED ";
						}
						q += "\"";
					}
					q += ")";
				}
				m += q;
				m += " ]";
				string ai = "mirorel:format";
				string [] w = new string [ 6 ];
				w [ 0 ] = "Static function ";
				w [ 1 ] = m;
				w [ 2 ] = " failed in the evaluation of ";
				w [ 3 ] = this.expression.Trim (  );
				w [ 4 ] = ". The error was:\n";
				w [ 5 ] = ErrorFormatter.k ( i );
				throw new LocatedMirorelException ( ai , string.Concat ( w ) , this.node );
			}
			return u;
		}
	}
}
