/*
 * Provides a node that forwards feed element calls to the item currently on top of the request's
 * result stack, and the handler for the mirorel:print tag. The handler takes its text from the
 * parsed tag or from a constructor argument. At run time it either returns that text raw or
 * renders it through a FormatParser built on first use. Execute passes through WriteOutput and
 * GetOutputBytes to GetContent, encodes the result and writes it to the request's buffer and, for
 * literal output, also to its source stream. Emit instead writes code that rebuilds an equivalent
 * MIRORELPrintKeyWord.
 */
using MelmeTro;
using System;

namespace Asn1Codec {
	/// <summary>
	/// Each override looks up PeekResultItem on every call instead of keeping the item, so one
	/// instance follows whatever item is current when it is used.
	/// </summary>
	internal sealed class ForwardingDataNode: FeedElement {
		private RequestContext context = null;
		private string separator = "_";

		public ForwardingDataNode(RequestContext foxhound) {
			this.context = foxhound;
		}

		public override void SetAttribute(string key, string or) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).SetAttribute(key, or);
		}

		public override void RemoveChild(FeedElement a_row_set) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).RemoveChild(a_row_set);
		}

		public override void AddAttributeEntry(string c, string intel) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).AddAttributeEntry(c, intel);
		}

		public override void RemoveAttribute(string conformity) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).RemoveAttribute(conformity);
		}

		public override void ValidateChildren() {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).ValidateChildren();
		}

		public override FeedElement CloneSelected(string path, bool o_tolerant) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).CloneSelected(path, o_tolerant);
		}

		public override void MergeChildren(FeedElement c, bool keymap) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).MergeChildren(c, keymap);
		}

		public override string ResolveValue(string key, bool o_tolerant) {
			object jd = this.context.PeekResultItem();
			return ((FeedElement)jd).ResolveValue(key, o_tolerant);
		}

		public override string ResolveValueAt(string key, bool o_tolerant, int n) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).ResolveValueAt(key, o_tolerant, n);
		}

		public override int CountAttributeValues(string key, bool o_tolerant) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).CountAttributeValues(key, o_tolerant);
		}

		public override ObjectStack2 FindValues(string key, bool o_tolerant) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).FindValues(key, o_tolerant);
		}

		public override string FindFirstValue(string key, bool o_tolerant) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).FindFirstValue(key, o_tolerant);
		}

		public override ObjectStack2 GetChildren() {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).GetChildren();
		}

		public override string LookupAttribute(string path) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).LookupAttribute(path);
		}

		public override ObjectHashtable GetAttributeTable() {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).GetAttributeTable();
		}

		public override ObjectStack2 SelectItems(string key, bool o_tolerant) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).SelectItems(key, o_tolerant);
		}

		public override void ApplyAttribute(string key, string or) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).ApplyAttribute(key, or);
		}

		public override bool TrySetAttribute(string key, string value) {
			object jd = this.context.PeekResultItem();

			return ((FeedElement)jd).TrySetAttribute(key, value);
		}

		public override void SetAttributeValue(string key, string or) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).SetAttributeValue(key, or);
		}

		public override void AssignAttribute(string path, string cm) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).AssignAttribute(path, cm);
		}

		public override void AssignAttributeValues(string filename, ObjectStack2 o_values) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).AssignAttributeValues(filename, o_values);
		}

		public override void ReplaceChildren(ObjectStack2 properties) {
			object jd = this.context.PeekResultItem();

			((FeedElement)jd).ReplaceChildren(properties);
		}
	}
	internal sealed partial class PrintTagHandler : ElementBase {
		void ElementBase.Compile(CodeBuilder w) { this.Emit(w); }
		private const int ChunkSize = 32768;
		private TextBuilder content = new TextBuilder();
		internal bool printToFeed = false;
		internal bool literalOutput = false;
		/// <summary>
		/// Target is the tag's node, reported in errors; Source caches the parser that GetContent
		/// builds.
		/// </summary>
		private FeedWriterBase.ReaderContext context = new FeedWriterBase.ReaderContext();

		/// <summary>
		/// Reads the node's text and settings; any entry that is not printtofeed or literal with
		/// the value true, including either key with another value, raises SourceSyntaxException
		/// naming the node.
		/// </summary>
		public PrintTagHandler(PathNode2 e) {
			object o = e;
			this.context.Target = (PathNode2) o;

			this.content.Append(this.context.Target.textBuffer);

			object f = this.context.Target.conditions.CreateCursor();
			while ((f as ArrayListEnumerator).HasNext()) {
				object a = (SettingEntry) (f as ArrayListEnumerator).Next();
				object c = (a as SettingEntry).GetKey();
				object d = ((SettingEntry) a).GetValue();
				// printtofeed=true sets literalOutput and literal=true sets printToFeed;
				// GetContent and WriteOutput read the flags under those field names.
				if (ByteConverter.EqualsOrdinalIgnoreCase(c as string, "printtofeed") &&
					MelmeTro.includes.infoModal_rst.GetPathPart<string>((string) d, 859, 876).Equals("true")) {
					this.literalOutput = true;
				} else if (ByteConverter.EqualsOrdinalIgnoreCase((string) c, "literal") &&
					MelmeTro.includes.infoModal_rst.GetPathPart<string>(d as string, 61, 10).Equals("true")) {
					this.printToFeed = true;
				} else {
					throw new SourceSyntaxException("mirorel:print", "Unknown attrib" +
						"ute \"" + (string)(c) + "\".", this.context.Target);
				}
			}
		}

		/// <summary>
		/// Text added here reaches a FormatParser only if the parser is built afterwards, because
		/// GetContent caches the parser on first render.
		/// </summary>
		internal void Append(string sql) {
			this.content.Append(sql);
		}

		/// <summary>
		/// Notifies the executor and applies the node's flags through SetDepth before WriteOutput
		/// runs.
		/// </summary>
		public void Execute(RequestContext stack) {
			stack.NotifyExecutor();

			stack.SetDepth(this.context.Target.flags);
			WriteOutput(this, stack);
		}

		public static void WriteOutput(PrintTagHandler yo, RequestContext stack) {
			byte[] l;

			try {
				l = GetOutputBytes(yo, stack, MelmeTro.MIRORELEngine.outputPlatformEncodedStrings);
				// Null bytes come only from null content, and then nothing is written.
				if (l == null) {
					return;
				}

				// The input buffer gets the bytes only when it is an OutputStream; literalOutput
				// also sends them to the source stream when one exists.
				object cc = stack.GetInputBuffer();
				if (cc is OutputStream) {
					(cc as OutputStream).u(l);
				}

				if (yo.literalOutput) {
					if (stack.source != null) {
						stack.source.u(l);
					}
				}
			} catch (Exception ex) {
				// Any failure is reported as a syntax error on the tag's node, carrying the
				// original error text.
				throw new SourceSyntaxException("mirorel:print", MimeCodecException.GetExceptionText(ex),
					yo.context.Target);
			}
		}

		/// <summary>
		/// encoded picks EncodeDefault when set and EncodeWithSpecialCharset otherwise; WriteOutput
		/// passes the engine-wide outputPlatformEncodedStrings.
		/// </summary>
		internal static byte[] GetOutputBytes(PrintTagHandler yo, RequestContext stack, bool encoded) {
			object l = null;
			IComparable s = GetContent(yo, stack);

			if ((s) as string != null) {
				if (encoded) {
					l = PemEncodingHelper.EncodeDefault((string) s);
				} else {
					l = PemEncodingHelper.EncodeWithSpecialCharset((string) s);
				}
			}

			return (byte[]) l;
		}

		public string GetText() {
			object o = this.content;
			return ValueHelper2.ConvertToString<object>(o, 'ϖ', 1013);
		}

		/// <summary>
		/// With printToFeed the collected text is returned unparsed; otherwise a FormatParser over
		/// the text is built once, stored in context.Source and rendered against stack on every
		/// call.
		/// </summary>
		internal static string GetContent(PrintTagHandler yo, RequestContext stack) {
			object l = "";
			if (yo.printToFeed) {
				l = ValueHelper2.ConvertToString<object>(yo.content, 'f', 69);
			} else {
				if (yo.context.Source == null) {
					object o = new FormatParser((ValueHelper2.ConvertToString<object>(yo.content, 'Ñ', 242)),
						yo.context.Target, false);
					yo.context.Source = (o as FormatParser);
				}

				l = yo.context.Source.Render(stack);
			}

			return (string)l;
		}

		/// <summary>
		/// isPrintResult sets literalOutput and literal sets printToFeed, and no attribute checks
		/// run on this path.
		/// </summary>
		public PrintTagHandler(string s, bool isPrintResult, bool literal) {
			this.content.Append(s);
			this.literalOutput = isPrintResult;
			this.printToFeed = literal;
		}

		/// <summary>
		/// Only a DefaultCodeBuilder can emit this tag; any other builder gets ThrowUnsupported.
		/// </summary>
		public void Emit(CodeBuilder w) {
			if (w is DefaultCodeBuilder) {
				WriteCode((DefaultCodeBuilder) w);
			} else {
				w.ThrowUnsupported("mirorel:print");
			}
		}

		/// <summary>
		/// Emits the text as a comment, then code that constructs MIRORELPrintKeyWord with the text
		/// and both flags and passes it, with the context variable, to MIRORELPrintKeyWord.Exec.
		/// </summary>
		private void WriteCode(DefaultCodeBuilder _o_cs) {
			_o_cs.WriteComment(ValueHelper2.ConvertToString<object>(this.content, '˝', 766)).NewLine();

			// Text of up to 32768 characters goes in as one literal; longer text is built up in a
			// declared String variable.
			if (this.content.Length <= 32768) {
				_o_cs.Write("MIRORELPrintKeyWord.Exec(");

				_o_cs.WriteConstructorCall("MIRORELPrintKeyWord", new object[] {
					ValueHelper2.ConvertToString<object>(this.content, '\u001B', 56),
					this.literalOutput, this.printToFeed }).Write(
					", ");
				_o_cs.WriteContextVariable().Write(")").EndStatement();
			} else {
				object _o_json = new TextHolder();
				(_o_json as TextHolder).Text = _o_cs.DeclareVariable("buffer");

				_o_cs.Write("String ")
					.Write(((TextHolder) _o_json).Text)
					.Write(" = \"\"").EndStatement();

				// For 70000 characters, i takes 0, 32768 and 65536, so three += statements are
				// emitted, each slice ending where MinimumOf puts it.
				for (int i = 0; i < this.content.Length; i += 32768) {
					_o_cs.Write((_o_json as TextHolder).Text).Write(
						" += ").WriteStringLiteral(ByteConverter.SubstringOfBuilder(this.content, i,
						MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(this.content.Length, i + 32768, 283, 'ħ')
						)).EndStatement();
				}

				_o_cs.Write("MIRORELPrintKeyWord.Exec(");

				_o_cs.WriteConstructorCall("MIRORELPrintKeyWord", new object[] {
					(_o_json as TextHolder), this.literalOutput, this.printToFeed })
					.Write(
					", ");
				_o_cs.WriteContextVariable().Write(")").EndStatement();
			}
		}
	}
}
