/*
 * Evaluates a formatter expression against feed data in one of several modes and turns any failure
 * into a located error. A constructor stores the node, the optional formatter name and its
 * parameter templates in a ReadState. Each Evaluate method first renders those templates against
 * the current FeedContext into string parts. It then passes them to a formatter or static function
 * obtained from the context; in EvaluateNode, a static default is used when no formatter name was
 * given. Exceptions from any step are caught and rethrown as LocatedMirorelException carrying the
 * node, with the field, formatter and re-rendered parameters spelled out.
 */
using System;

using MelmeTro;

namespace Ciphers {
	/// <summary>
	/// This is a compiled formatter for a pre-evaluated formatter
	/// </summary>
	internal sealed class FormatterInvocation {
		#region Declarations
		/// <summary>
		/// Ye Olde Formatter (the default formatting algorithm)
		/// </summary>
		static MIRORELFormatter yof = new AttributeFormatter();
		/// <summary>
		/// Default item formatter
		/// </summary>
		static MIRORELItemFormatter lif = new TableItemFormatter();
		/// <summary>
		/// Default feed formatter
		/// </summary>
		static MIRORELFeedFormatter fif = new Asn1Codec.HtmlFeedFormatter();
		/// <summary>
		/// The script
		/// </summary>
		string formatter;
		/// <summary>
		/// The node, the parameters and their evaluated values
		/// </summary>
		ReadState fmt = new ReadState();

		/// <summary>
		/// The formatter type
		/// </summary>
		string formatterType = "";

		#endregion

		/// <summary>
		/// Make an instance bound to a node, without a formatter script
		/// </summary>
		public FormatterInvocation(FeedNode theFormatter, string formatterType) {
			// With no formatter name and no parameter templates, EvaluateNode falls back to the
			// static defaults and MakeParams renders nothing.
			this.fmt.Options = theFormatter;
			this.formatterType = formatterType;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="theFormatter">The string that is the formatter expression</param>
		/// <param name="theParameters">The parameters that depends on the formatter type</param>
		/// <param name="formatterType">The type of formatter</param>
		/// <param name="rq">The node that is associated with this formatter,
		/// used mainly for error reporting.</param>
		public FormatterInvocation(string theFormatter, ObjectList theParameters, string formatterType, FeedNode rq) {
			// An empty or null expression is rejected at once, reporting rq as the location.
			if(theFormatter == null || theFormatter.Length <= 0)
				throw new LocatedMirorelException("mirorel:format", "Malformed formatter, null formatter.", rq);
			this.fmt.Options = rq;
			formatter = theFormatter;
			this.fmt.Source = theParameters;
			this.formatterType = formatterType;
		}
		/// <summary>
		/// Make the parameter array
		/// </summary>
		private void MakeParams(FeedContext it) {
			// With no templates, Parts keeps whatever it held before, which is null for a fresh
			// instance.
			if(this.fmt.Source == null)
				return;
			// Parts is rebuilt on every evaluation so the rendered values reflect the context
			// passed in; an item that is not a FormatTemplate fails the cast, and the caller's
			// catch turns that into a located error.
			fmt.Parts = new string[this.fmt.Source.GetCount()];
			for (int i=0; i<this.fmt.Source.GetCount(); i++) 
				fmt.Parts[i] = ((FormatTemplate) this.fmt.Source.ItemAt(i)).Render(it);
		}
		/// <summary>
		/// Evaluate the formatter
		/// </summary>
		public string EvaluateNode(FeedContext it, AnnotationSource feed, bool rssbit, string fieldName, int compiledType) {		
			try {
				string val = "";
				this.MakeParams(it);
				// The mode selects what is formatted: 2 a named field or attribute, 3 the given
				// node as an item, 4 a list of stored items; any other value leaves val empty and
				// returns "".
				if (compiledType == 2) {
					// A null parse result means the field name is invalid, which reaches the error
					// at the end of this branch.
					ParseState fieldInfo = StringUtil.ParseRoute(fieldName) as ParseState;
					if (fieldInfo != null) {
						if (!fieldInfo.IsOpen) {
							MIRORELItemFormatter itemFn = (this.formatter == null ? lif : it.GetItemFormatter(this.formatter));
							AnnotationSource target;
							// A wildcard owner, with a null or wildcard source, in this mode
							// formats the feed node itself rather than looking up a child.
							if (rssbit && (fieldInfo.Source == null || fieldInfo.Source == "*") && fieldInfo.Owner == "*")
								target = feed;
							else
								target = feed.fN(fieldName, rssbit) as AnnotationSource;
							val = itemFn.FormatItem(new ItemAccessor(target), fmt.Parts);
						} else {
							MIRORELFormatter fn = (this.formatter == null ? yof : it.GetFormatter(this.formatter));
							// Source and Owner are joined with a colon, so Source "a" and Owner
							// "b" give "a:b"; a null Source uses Owner alone.
							string attrName = (fieldInfo.Source == null ? fieldInfo.Owner : fieldInfo.Source + ":" + fieldInfo.Owner);
							object attrs = feed.fW(attrName, rssbit);
							string[] attrval = null;
							// An unclosed reference passes every value; a closed one passes a
							// single selected value.
							if (!fieldInfo.IsClosed) {
								// A missing or non-list value is passed as one null entry.
								if (!(attrs is ObjectList)) {
									attrval = new string[1] { null};
								} else {
									attrval = new string[ ((ObjectList) attrs).GetCount() ];
									for(int i=0; i<((ObjectList) attrs).GetCount(); i++)
										attrval[i] = (string) ((ObjectList) attrs).ItemAt(i);
								}
							} else {
								// Position is one-based; with 3 values, Position 5 gives a single
								// null, while Position 2 reads ItemAt(1).
								if (attrs == null || ((ObjectList) attrs).GetCount() < fieldInfo.Position)
									attrval = new string[1] { null};
								else {
									attrval = new string[1];
									// Position -1 asks for the count, so 3 values give "3"; a key
									// together with it is rejected.
									if (fieldInfo.Position == -1) {
										if (fieldInfo.Key != null)
											throw new LocatedMirorelException("mirorel:format", "Invalid array suffix " + fieldInfo.Key, fmt.Options);
										attrval[0] = "" + ((ObjectList) attrs).GetCount();
									} else {
										attrval[0] = (string) ((ObjectList) attrs).ItemAt(fieldInfo.Position - 1);
									}
								}
							}
							val = fn.Format(attrval, fmt.Parts);
						}
					} else {
						throw new LocatedMirorelException("mirorel:format", "Attempt to reference the value of an attribute using an invalid name " + fieldName, fmt.Options);
					}
				} else if (compiledType == 3) {
					MIRORELItemFormatter fn = (this.formatter == null ? lif : it.GetItemFormatter(this.formatter));
					val = fn.FormatItem(new ItemAccessor(feed), fmt.Parts);
				} else if (compiledType == 4) {
					MIRORELFeedFormatter fn = (this.formatter == null ? fif : it.GetFeedFormatter(this.formatter));
					// Items are looked up in the context's scratch store under the key derived
					// from the field name, and at least one is required.
					ObjectList items = (ObjectList) it.ScratchItems.Get(feed.H(fieldName));
					if (items == null || items.GetCount() == 0)
						throw new LocatedMirorelException("mirorel:format", "No feed url found in :" + fieldName, fmt.Options);
					// The first item opens the output and alone receives the rendered parts; with
					// 3 items, the result is FeedStart(item 0) + FormatItem(item 1) +
					// FormatItem(item 2) + FeedEnd().
					val = fn.FeedStart(new ItemAccessor((AnnotationSource) items.ItemAt(0)), fmt.Parts);
					for(int i=1; i<items.GetCount(); i++) 
						val += fn.FormatItem(new ItemAccessor((AnnotationSource) items.ItemAt(i)));
					val += fn.FeedEnd();
				}

				return (string) val;
			} catch (Exception e) {
				// Builds a readable call: with a formatter it reads [ field | name("p1", "p2") ],
				// and without one the bracket closes early, giving [ field ]("p1").
				object inputs = "[ " + fieldName;
				bool closed = false;
				if (this.formatter == null) {
					inputs += " ]";
					closed = true;
				} else {
					inputs += " | " + this.formatter;
				}
				string fnparams = "";
				if (this.fmt.Source != null) {
					fnparams += "(";
					for(int i=0; i<this.fmt.Source.GetCount(); i++) {
						if (i == 0) {
							fnparams += "\"";
						} else {
							fnparams += ", \"";
						}
						try {
							// Each parameter is rendered again for the message; a failing one is
							// wrapped in FAILED markers instead of throwing, so the original error
							// still gets reported.
							fnparams += ((FormatTemplate) this.fmt.Source.ItemAt(i)).Render(it);
						} catch (Exception) {
							fnparams += " FAILED -> " + Convert.ToString(this.fmt.Source.ItemAt(i)) +" <- FAILED ";
						}
						fnparams += "\"";
					}
					fnparams += ")";
				}
				inputs += fnparams;
				if (!closed)
					inputs += " ]";
				throw new LocatedMirorelException("mirorel:format", "Formatter " + inputs + " failed in the evaluation of " + this.formatterType.Trim() + ". The error was:\n" + CodecException.GetMessage(e), fmt.Options);
			}
		}
		/// <summary>
		/// Evaluate the field definition directly by it's formatter
		/// </summary>
		/// <returns>The value</returns>
		public string EvaluateValueOf(FeedContext it, string val) {
			try {
				this.MakeParams(it);
				
				// No default formatter is substituted here; the context is asked even when the
				// name is null.
				MIRORELFormatter fn = it.GetFormatter(this.formatter);

				return fn.Format(new string[1] { val}, fmt.Parts);		
			} catch (Exception e) {
				// Parameters are listed one per line, and a template that fails to render is shown
				// by its string form.
				string shownFormatter = (this.formatter == null ? "[] - ValueOf" : this.formatter);

				string fnparams = "";
				if (this.fmt.Source != null) {
					for(int i=0; i<this.fmt.Source.GetCount(); i++) {
						try {
							fnparams += "\n";
							fnparams += ((FormatTemplate) this.fmt.Source.ItemAt(i)).Render(it);
						} catch (Exception) {
							fnparams += "Unable to evaluate: " + Convert.ToString(this.fmt.Source.ItemAt(i));
						}
						
					}
				}
			
				throw new LocatedMirorelException("mirorel:format", "Formatter " + shownFormatter + " failed in the evaluation of " + this.formatterType.Trim() + ". The error was:\n" + CodecException.GetMessage(e) + "\n" + 
					"Value: " + val + "\n" +
					"Parameters: " + fnparams, fmt.Options);
			}
		}

		public string EvaluateStatic(FeedContext it, string library, string function) {
			object val;
			try {
				this.MakeParams(it);

				if (library != null)
					library = library + "." + library;
				else
					library = "MelmeTro.BeldeVio.MIRORELFunctions";
				// The rendered parts become the call's arguments; a null result is returned as
				// null rather than converted to "".
				val = it.InvokeFunction(library, function, fmt.Parts);
				return (val == null ? null : Convert.ToString(val));
			} catch (Exception e) {
				// The name shown is library as it stood when the failure happened.
				object inputs = "[ " + library + "." + function;
				string fnparams = "";
				if (this.fmt.Source != null) {
					fnparams += "(";
					for(int i=0; i<this.fmt.Source.GetCount(); i++) {
						if (i == 0) {
							fnparams += "\"";
						} else {
							fnparams += ", \"";
						}
						try {
							fnparams += ((FormatTemplate) this.fmt.Source.ItemAt(i)).Render(it);
						} catch (Exception) {
							fnparams += " FAILED -> " + Convert.ToString(this.fmt.Source.ItemAt(i)) +" <- FAILED ";
						}
						fnparams += "\"";
					}
					fnparams += ")";
				}
				inputs += fnparams;
				inputs += " ]";

				throw new LocatedMirorelException("mirorel:format", "Static function " + inputs + " failed in the evaluation of " + this.formatterType.Trim() + ". The error was:\n" + CodecException.GetMessage(e), fmt.Options);
			}
		}
	
		/// <summary>The formatter's node, its parameter templates and their rendered values.</summary>
		internal sealed class ReadState
		{
			/// <summary>
			/// Node used as the location in every thrown error.
			/// </summary>
			internal FeedNode Options;
			/// <summary>
			/// Unrendered parameter templates, null when the instance was built without parameters.
			/// </summary>
			internal ObjectList Source;
			/// <summary>
			/// Parameter values rendered by the latest MakeParams call and shared by all evaluation
			/// methods.
			/// </summary>
			internal string[] Parts;
		}
	}
}
