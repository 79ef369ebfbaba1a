/*
 * Exposes request state to a template engine as named items and runs formatter calls on template
 * values. SettingsContext lists the names in the request's item table and renders one item's
 * attributes as a comma-separated string; the only write it accepts is a "settings:" output-format
 * change. MirorelContext computes a few values on demand (authenticated user, script path,
 * template cache file and key) and allows the cache file and key to be changed when the input
 * buffer is a TeeCacheStream. ElseHandler checks at construction that it sits under an allowed
 * parent, then runs or compiles its child nodes in list order. FormatterInvoker renders its
 * argument parsers, picks a named or default formatter, and wraps any failure in a
 * SourceSyntaxException that quotes the formatter, the rendered arguments and the source text.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using MelmeTro;
	using MelmeTro.Formatters;

	/// <summary>
	/// Item published under the name "_context"; it holds no values itself and reads everything
	/// from the shared RequestContext, which clones reuse rather than copy.
	/// </summary>
	class SettingsContext : ItemBase {
		public const string ContextName = "_context";
		/// <summary>
		/// Second pattern applied in SelectItems; "*" matches every name, and CloneSelected
		/// replaces it with the selection pattern.
		/// </summary>
		public string NameFilter = "*";
		private RequestContext ctx;

		public SettingsContext(RequestContext context) {
			ctx = context;
			ItemName = ContextName;
		}

		public override void SetAttribute(string name, string value) {
			// The name only has to contain "settings:", but the next step drops its first nine
			// characters, so "settings:outputformat" leaves "outputformat".
			if (name.IndexOf("settings:") == -1) {
				throw new MIRORELException("mirorel:context", "You can only change the settings using the context object.");
			}
			string setting = ByteConverter.SubstringFrom(name, "settings:".Length);
			setting = MelmeTro.includes.infoModal_rst.GetPathPart<string>(setting, 831, 776);
			// Only the output format can be set; it is stored on the request's output, and any
			// other setting throws.
			if (setting == "outputformat") {
				ctx.output.o = value;
			} else {
				throw new MIRORELException("mirorel:context", "Invalid setting " + name);
			}
		}

		/// <summary>
		/// The clone shares the same request context and keeps the selection pattern as its name
		/// filter; BeClean is not used.
		/// </summary>
		public override FeedElement CloneSelected(string ns, bool BeClean) {
			SettingsContext o = new SettingsContext(ctx);
			o.NameFilter = ns;

			return o;
		}

		/// <summary>
		/// Returns "CONTEXT" for its own name; otherwise it finds the named item and writes its
		/// attributes in sorted order, e.g. a="1", b=["x","y"], c with no value gives
		/// "a=1,b#1=x,b#2=y,c=". An unknown item gives "".
		/// </summary>
		public override string ResolveValue(string Name, bool BeClean) {
			
			if (Name == ContextName) {
				return "CONTEXT";
			}

			FeedElement tableschema = (FeedElement)ctx.FindItem(Name);


			string cols = "";

			if (tableschema != null) {
				ObjectStack2 tcols = tableschema.SelectItems("*", false);

				// Sorting makes the output order independent of how the item stores its
				// attributes.
				tcols.Sort();

				for (int i = 0; i < tcols.GetCount(); i++) {
					if (i != 0) {
						cols = cols + ",";
					}
					string attrName = (string)tcols.ReadAt(i);
					int count = tableschema.CountValues(attrName);
					// Zero or one value is written as a plain name=value pair, with a null value
					// written as empty.
					if (count <= 1) {
						string defaultValue = tableschema.GetValue(attrName);
						if (defaultValue == null) {
							defaultValue = "";
						}
						cols = cols + attrName + "=" + defaultValue;
					} else {
						// Several values are numbered from 1, matching the 1-based index
						// GetValueAt takes.
						for (int j = 1; j <= count; j++) {
							if (j != 1) {
								cols = cols + ",";
							}

							string commandValue = tableschema.GetValueAt(attrName, j);
							if (commandValue == null) {
								commandValue = "";
							}

							cols = cols + attrName + "#" + j + "=" + commandValue;
						}
					}
					 
				}
			}

			return cols;
		}

		/// <summary>
		/// Keeps only the item-table keys that match both the requested pattern and NameFilter,
		/// then sorts them; a null pattern counts as "*".
		/// </summary>
		public override ObjectStack2 SelectItems(string ns, bool BeClean) {
			if (ns == null) {
				ns = "*";
			}
			ObjectStack2 arrayList = new ObjectStack2();

			ArrayListEnumerator enumerator1 = ctx.GetItemTable().GetKeyList();
			for (; enumerator1.HasNext(); )
			{
				string obj = (string)enumerator1.Next();
				if (WildcardMatcher.MatchPattern(obj, ns) && WildcardMatcher.MatchPattern(obj, this.NameFilter))
				{
					arrayList.Add(obj);
				}
			}

			arrayList.Sort();
			return arrayList;
		}
	}
		
	/// <summary>
	/// Item published as "_mirorel" whose values are computed on each read from the request and the
	/// current context, not stored.
	/// </summary>
	class MirorelContext : ItemBase {
		public const string MirorelName = "_mirorel";
		public string ScopeFilter = "*";
        /// <summary>
        /// Returned for "authuser" when there is no web context or its user name is null or empty.
        /// </summary>
        public string FallbackValue = "";
		private RequestContext ctx;

		public MirorelContext(RequestContext context) {
			ctx = context;
			ItemName = MirorelName;
		}

		public override FeedElement CloneSelected(string ns, bool BeClean) {
			MirorelContext o = new MirorelContext(ctx);
			o.ScopeFilter = ns;

			return o;
		}

		/// <summary>
		/// Names are matched case-insensitively except "script", which must match exactly; unknown
		/// names return null, and the cache names return null unless the input buffer is a
		/// TeeCacheStream.
		/// </summary>
		public override string ResolveValue(string name, bool BeClean)
		{
			string val = null;
			
			if (ByteConverter.EqualsOrdinalIgnoreCase(name, "authuser")) {
                WebContext ns = ContextHolder.J();

                if (ns != null) {
                    string authuser = ns.GetUserName();
                    if (authuser != null && authuser.Length > 0)
                        return authuser;
                }

                val = FallbackValue;
			}
			else if (name == "script") {
				KeywordBase script = (KeywordBase)ctx.output.V.o();

				// The path is turned into URL text with normalized slashes, the same normalization
				// applied to the root below, so the two strings compare consistently.
				string t = Utilities2.NormalizeSlashes(Utilities2.ToUrlText(script.U()));
				val = t;
				if (ContextHolder.J() is WebContext) {
					string r = Utilities2.NormalizeSlashes(ctx.output.Audience);
					// Under a web context the script path is shown relative to the application
					// root when it contains the root path and is longer than it, e.g. root "/app/"
					// and script "/app/x/y.mirorel" become "~/x/y.mirorel"; otherwise the full path is
					// kept.
					if (t.IndexOf(r) != -1 && r.Length < t.Length) {
						val = "~/" + ByteConverter.SubstringFrom(t, r.Length);
					}
				}
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "templateCacheFile")) {
				// The cache file name is only reachable through a tee cache stream; any other
				// input buffer leaves the result null.
				if (ctx.inputBuffer is TeeCacheStream) {
					TeeCacheStream tplc = (TeeCacheStream)ctx.inputBuffer;
					CacheWriteStream t = tplc.GetCacheStream();
					val = t.GetFileName();
				}
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "templateCacheKey")) {
				if (ctx.inputBuffer is TeeCacheStream) {
					TeeCacheStream tplc = (TeeCacheStream)ctx.inputBuffer;
					CacheWriteStream t = tplc.GetCacheStream();
					val = t.GetCacheKey();
				}
			}
			return val;
		}

		/// <summary>
		/// Only the cache file and cache key are writable; the literal "NULL" clears the value, a
		/// write is silently skipped when the input buffer is not a TeeCacheStream, and every other
		/// name, "script" included, throws.
		/// </summary>
		public override void SetAttribute(string name, string val) {
			if (ByteConverter.EqualsOrdinalIgnoreCase(name, "templateCacheFile")) {
				if (ctx.inputBuffer is TeeCacheStream) {
					TeeCacheStream tplc = (TeeCacheStream)ctx.inputBuffer;
					CacheWriteStream t = tplc.GetCacheStream();
					if (val == "NULL") {
						t.SetFileName(null);
					} else {
						t.SetFileName(val);
					}
				}
			}
			else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "templateCacheKey")) {
				if (ctx.inputBuffer is TeeCacheStream) {
					TeeCacheStream tplc = (TeeCacheStream)ctx.inputBuffer;
					CacheWriteStream t = tplc.GetCacheStream();
					if (val == "NULL") {
						t.SetCacheKey(null);
					} else {
						t.SetCacheKey(val);
					}
				}
			}
			else {
				throw new MIRORELException("mirorel", "The attribute " + name + " cannot be set.");
			}
		}

		public override ObjectStack2 SelectItems(string ns, bool BeClean)
		{
            // The pattern and ScopeFilter are not applied: the same three names come back in this
            // order on every call, and "authuser" is resolvable but not listed.
            string[] val = new string[] { "script", "templateCacheFile", "templateCacheKey" };
			ObjectStack2 a = new ObjectStack2();
			
			for (int i = 0; i < val.Length; ++i) {
				a.Add(val[i]);
			}

			return a;
		}
	}

	/// <summary>
	/// Element for mirorel:else; it holds its source node and runs or compiles that node's
	/// children.
	/// </summary>
	class ElseHandler : ElementBase {
		PathNode2 ri;

		public ElseHandler(PathNode2 icmd) {
			ri = icmd;
			// Called on the parent before the checks below read the parent's tag.
			SessionHelper.CreateKeyword(ri.GetParent());
			// Valid only directly under an if, match, call or restrict construct; any other parent
			// fails at construction.
			if (!(ri.GetParent().tag is IfStatement) && !(ri.GetParent().tag is MatchDirective) && !(ri.GetParent().tag is MirorelCallKeyword) && !(ri.GetParent().tag is RestrictKeyword)) {
				throw new SourceSyntaxException("mirorel:else", "mirorel:else can not be used here.", ri);
			}
			// A null or empty condition list is accepted; any attribute at all is rejected.
			if (icmd.conditions != null && icmd.conditions.GetCount() != 0) {
				throw new SourceSyntaxException("mirorel:else", "mirorel:else should not have any attributes.", ri);
			}
		}

		/// <summary>
		/// Notifies the request, sets the depth from the node's flags, then executes each child's
		/// element in list order; children without an element tag are skipped.
		/// </summary>
		public void Render(RequestContext r) {
			r.NotifyExecutor();
			r.SetDepth(ri.flags);
			ArrayList clist = ri.GetDescendants();
			for (ArrayListEnumerator enumerator = ((ObjectStack2)clist).CreateCursor(); enumerator.HasNext(); )
			{
				PathNode2 child = (PathNode2)enumerator.Next();
				ElementBase cmd = (ElementBase)child.tag;
				if (cmd != null)
				{
					cmd.Execute(r);
				}
			}

			return;
		}

		/// <summary>
		/// The interface members forward to the public Render and Process methods.
		/// </summary>
		void ElementBase.Execute(RequestContext r) {
			this.Render(r);
		}

		void ElementBase.Compile(CodeBuilder x) {
			this.Process(x);
		}

		/// <summary>
		/// Only the default code builder is handled; any other builder is passed to
		/// ThrowUnsupported.
		/// </summary>
		public void Process(CodeBuilder x) {
			if (x is DefaultCodeBuilder) {
				ProcessDefault((DefaultCodeBuilder)x);
				return;
			}
			
			x.ThrowUnsupported("mirorel:else");
			return;
		}

		/// <summary>
		/// Writes a marker comment, then compiles the children in the same order and with the same
		/// null-tag skipping as Render.
		/// </summary>
		private void ProcessDefault(DefaultCodeBuilder builder) {
			builder.WriteComment("mirorel:else").NewLine();
			ArrayList clist = ri.GetDescendants();
			for (ArrayListEnumerator enumerator = ((ObjectStack2)clist).CreateCursor(); enumerator.HasNext(); )
			{
				PathNode2 child = (PathNode2)enumerator.Next();
				ElementBase cmd = (ElementBase)child.tag;
				if (cmd != null)
				{
					cmd.Compile(builder);
				}
			}

			return;
		}
	}

	/// <summary>
	/// Static default formatters are shared by all instances and used whenever no function name was
	/// given.
	/// </summary>
	class FormatterInvoker {
		private static MIRORELFormatter MIROREL_Eval_Formatter = new ValueFormatter();
		private static MIRORELFeedFormatter MIROREL_FeedItemToString_Formatter = new HtmlFeedFormatter();
		private static MIRORELItemFormatter MIROREL_ItemToString_Formatter = new TableItemFormatter();

		string function;
		PathNode2 source;
		ObjectStack2 args;
		string[] argValues;
		/// <summary>
		/// Source text of the format expression, used only in error messages.
		/// </summary>
		string fmt1 = "";

		/// <summary>
		/// Leaves function and args null, so EvaluateFormat falls back to the default formatters
		/// and no arguments are rendered.
		/// </summary>
		public FormatterInvoker(PathNode2 s, string fmt) {
			source = s;
			fmt1 = fmt;
		}

		// parameterized
		public FormatterInvoker(string function_s, ObjectStack2 list, string n2, PathNode2 src) {
			// A null or empty formatter name fails at construction.
			if (function_s == null || function_s.Length <= 0) {
				throw new SourceSyntaxException("mirorel:format", "Malformed formatter, null formatter.", src);
			} else {
				source = src;
				function = function_s;
                args = list;
				fmt1 = n2;
            }
		}

        /// <summary>
        /// Renders every argument parser into argValues, which is overwritten on each call; with no
        /// args it leaves argValues as it was, null on a fresh instance.
        /// </summary>
        void RenderArgs(RequestContext s) {
            int i;
            if (args == null) return;
            argValues = new string[args.GetCount()];
            for (i = 0; i < args.GetCount(); i++) {
                argValues[i] = ((FormatParser)args.GetAt(i)).Render(s);
            }
            return;
        }

        /// <summary>
        /// The tok value picks the mode: 2 formats one attribute reference parsed from name, 3
        /// formats the whole item, 4 formats a feed; any other value returns "". Every exception,
        /// including the syntax errors raised inside, is rewrapped with the formatter and argument
        /// text.
        /// </summary>
        public string EvaluateFormat(RequestContext s, FeedElement c, bool doclose, string name, int tok)
        {
			string retstr = "";
			
            try {
                RenderArgs(s);

				if (tok == 2) {
                    ParseState ev = Utilities2.ParseEndpoint(name) as ParseState;
                    if (ev != null) {
                        // A read-only reference is formatted as an item; otherwise its values go
                        // to a value formatter.
                        if (ev.IsReadOnly) 
                        {
                            MIRORELItemFormatter f = (function == null ? MIROREL_ItemToString_Formatter : s.GetItemFormatter(function));
                            FeedElement pc;
                            // When closing with a "*" source and a null or "*" target the item is
                            // used as is; any narrower reference formats a clone limited to name.
                            if (doclose && (ev.Target == null || ev.Target == "*") && ev.Source == "*")
                            {
                                pc = c;
                            }
                            else
                            {
                                pc = c.CloneSelected(name, doclose);
                            }
                            retstr = f.FormatItem((MIRORELItem)new AttributeItem(pc), argValues);
                        }
                        else
                        {
                            MIRORELFormatter f = function == null ? MIROREL_Eval_Formatter : s.GetFormatter(function);
                            // The lookup key is "target:source", or just the source when there is
                            // no target.
                            ObjectStack2 keys = c.FindValues(ev.Target != null ? ev.Target + ":" + ev.Source : ev.Source, doclose);

                            string[] padding;

                            // Without a required position every value is passed; no values at all
                            // becomes a single null entry.
                            if (ev.IsRequired == false)
                            {
                                if (keys == null) {
                                    padding = new string[] { null };
                                }
                                else
                                {
                                    padding = new string[keys.GetCount()];
                                    for (int i = 0; i < keys.GetCount(); i++)
                                        padding[i] = (string)keys.GetAt(i);
                                }
                            }
                            // Ensure we don't go outside of bounds.
                            else if (keys == null || keys.GetCount() < ev.Position)
                            {
                                // A position past the end also gives a single null entry, e.g. two
                                // values with Position 3; null keys land here before the -1 check.
                                padding = new string[] { null };
                            }
                            else
                            {
                                padding = new string[1];
                                // Position -1 asks for the number of values, e.g. three values
                                // give "3"; a caption with it is rejected.
                                if (ev.Position == -1)
                                {
                                    if (ev.Caption != null)
                                    {
                                        throw new SourceSyntaxException("mirorel:format", "Invalid array suffix " + ev.Caption, source);
                                    }
                                    padding[0] = "" + keys.GetCount();
                                }
                                else
                                {
                                    // Positions are 1-based, so Position 2 reads the value at
                                    // index 1.
                                    padding[0] = (string)keys.GetAt(ev.Position - 1);
                                }
                            }

                            retstr = f.Format(padding, argValues);
                        }
                    }
                    else {
                        throw new SourceSyntaxException("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + name, source);
                    }
                }
                else if (tok == 3) {
                    MIRORELItemFormatter f = (function == null ? MIROREL_ItemToString_Formatter : s.GetItemFormatter(function));
                    retstr = f.FormatItem((MIRORELItem)new AttributeItem(c), argValues);
				}
				else if (tok == 4) {
                    MIRORELFeedFormatter f = (function == null ? MIROREL_FeedItemToString_Formatter : s.GetFeedFormatter(function));
                    // The item's value for name is used as a key into the request globals, which
                    // must hold a non-empty list of feed elements.
                    ObjectStack2 rowset = (ObjectStack2)s.globals.Get(c.GetValue(name));

                    if (rowset == null || rowset.GetCount() == 0)
                    {
                        throw new SourceSyntaxException("mirorel:format", "No feed url found in :" + name, source);
                    }
                    else
                    {
						// The first row goes to FeedStart with the arguments, the rest to
						// FormatItem without them, then FeedEnd closes the output.
						retstr = f.FeedStart((MIRORELItem)new AttributeItem((FeedElement)rowset.GetAt(0)), argValues);
                        for (int i = 1; i < rowset.GetCount(); i++)
                        {
                            retstr = retstr + f.FormatItem((MIRORELItem)new AttributeItem((FeedElement)rowset.GetAt(i)));
                        }
                        retstr = retstr + f.FeedEnd();
                    }
                }

            } catch (Exception e) {
                // Builds "[ name | fn("a", "b") ]" with a function, or "[ name ]("a")" without
                // one, since the bracket is then closed before the arguments.
                string errortxt = "[ " + name;
                bool no_nested_params = false;
                if (function == null) {
                    errortxt = errortxt + " ]";
                    no_nested_params = true;
                } else {
                    errortxt = errortxt + " | " + function;
                }

                string fargs = "";
                if (args != null)
                {
                    fargs = fargs + "(";
                    for (int i = 0; i < args.GetCount(); i++)
                    {
                        if (i == 0) fargs = fargs + '"';
                        else fargs = fargs + ", \"";

                        // Each argument is rendered again separately so one failing argument
                        // becomes a FAILED marker instead of hiding the original error.
                        try
                        {
                            fargs = fargs + ((FormatParser)args.GetAt(i)).Render(s);
                        } 
                        catch (Exception ex)
                        {
                            fargs = fargs + " FAILED -> " + ((FormatParser)args.GetAt(i)).ToString() + " <- FAILED ";
                        }
                        fargs = fargs + '"';
                    }
                    fargs = fargs + ")";
                }

                errortxt = errortxt + fargs;
                if (no_nested_params == false)
                {
                    errortxt = errortxt + " ]";
                }

				string emsg = "Formatter " + errortxt + " failed in the evaluation of ";
                emsg += fmt1.Trim();
				emsg = emsg + ". The error was:\n";
				emsg = emsg + MimeCodecException.GetExceptionText(e);

				throw new SourceSyntaxException("mirorel:format", emsg, source);
            }
			return retstr;
        }

        /// <summary>
        /// Formats one value with the named formatter; function is passed to GetFormatter as is,
        /// with no default substituted here.
        /// </summary>
        public string FormatValue(RequestContext s, string newval) {
            try {
                RenderArgs(s);
                MIRORELFormatter f = s.GetFormatter(function);

                string[] nargs = { newval };
                return f.Format(nargs, argValues);

            }
            catch (Exception e) {
                string shownFunction = function == null ? "[] - ValueOf" : function;

                string fargs = "";

                if (args != null)
                {
                    for (int i = 0; i < args.GetCount(); i++)
                    {
                        try
                        {
                            // Each argument goes on its own line after "Parameters:", with
                            // unrenderable ones shown by their parser text.
                            fargs = fargs + "\n";
                            fargs = fargs + ((FormatParser)args.GetAt(i)).Render(s);
                        }
                        catch (Exception ex)
                        {
                            fargs = fargs + "Unable to evaluate: " + ((FormatParser)args.GetAt(i)).ToString();
                        }
                    }
                }

                string emsg = "Formatter " + shownFunction + " failed in the evaluation of " + fmt1.Trim() + ". The error was:\n" + MimeCodecException.GetExceptionText(e);

                emsg = emsg + "\nValue: " + newval;
                emsg = emsg + "\nParameters: " + fargs;

                throw new SourceSyntaxException("mirorel:format", emsg, source);
            }
        }

        /// <summary>
        /// A given class name is joined with itself, so "Foo" becomes "Foo.Foo"; null selects the
        /// built-in MIRORELFunctions class. A null result stays null, and anything else is
        /// converted with ToString.
        /// </summary>
        public string InvokeStaticFunction(RequestContext s, string class_s, string method) {
            string eval_result;
            try {
                this.RenderArgs(s);
                if (class_s != null)
                    class_s = class_s + "." + class_s;
                else
                    class_s = "MelmeTro.BeldeVio.MIRORELFunctions";
                object result = s.InvokeFunction(class_s, method, argValues);
				eval_result = result == null ? null : result.ToString();
            }
            catch (Exception e) {
                // The message uses the class name after the adjustment above, as it was passed to
                // InvokeFunction.
                string errortxt = "[ " + class_s + "." + method;

                string fargs = "";

                if (args != null)
                {
                    fargs = fargs + "(";
                    for (int i = 0; i < args.GetCount(); i++)
                    {
                        if (i == 0) fargs = fargs + '"';
                        else fargs = fargs + ", \"";

                        try
                        {
                            fargs = fargs + ((FormatParser)args.GetAt(i)).Render(s);
                        }
                        catch (Exception ex)
                        {
                            fargs = fargs + " FAILED -> " + ((FormatParser)args.GetAt(i)).ToString() + " <- FAILED ";
                        }
                        fargs = fargs + '"';
                    }
                    fargs = fargs + ")";
                }

                errortxt = errortxt + fargs;
                errortxt = errortxt + " ]";


				string emsg = "Static function " + errortxt + " failed in the evaluation of ";
                emsg = emsg + fmt1.Trim();
                emsg = emsg + ". The error was:\n";
                emsg = emsg + MimeCodecException.GetExceptionText(e);

                throw new SourceSyntaxException("mirorel:format", emsg, source);
            }
            return eval_result;
        }
    }
}
