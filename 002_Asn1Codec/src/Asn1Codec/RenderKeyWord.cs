/*
 * Runs another template from inside a page: the node constructor turns the keyword's parameters
 * into expression parsers, and RenderTemplate loads the page, runs it in a cloned child context
 * that shares the parent's output and items, then sends the captured bytes to a file, an item
 * attribute or the parent's buffer. Catch and finally child sections are gathered by AddSection
 * and run through RunCatches and RunFinally, and an unhandled error is rethrown only after the
 * finally part has run. A second constructor builds the same state from plain strings and
 * delegates, and WriteTo emits source code that calls that constructor.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class RenderKeyWord : ElementBase, IConditional, DateBound
	{
		void DateBound.WriteEntry(RequestContext f, FeedElement j) { this.OnItemRendered(f, j); }
		void IConditional.Apply(PathNode2 f) { this.AddSection(f); }
		void ElementBase.Execute(RequestContext f) { this.Render(f); }
		void ElementBase.Compile(CodeBuilder f) { this.WriteTo(f); }
		private PathNode2 node;

		private FormatParser template;

		private FormatParser templateData;

		private FormatParser outputItems;

		private FormatParser saveAs;

		/// <summary>
		/// Set by AddSection when a finally child is found; at most one is allowed.
		/// </summary>
		internal FinallyStatement finallyKeyWord;

		/// <summary>
		/// Holds the exception to rethrow once the finally part has run; it is cleared before the
		/// throw so a later render of the same keyword starts clean.
		/// </summary>
		private MelmeTro.MIRORELException pendingException;

		private string onError;

		private ErrorHandler errorHandler;

		/// <summary>
		/// Shared render state: Text is the working directory, Formatter the ordered catch
		/// statements, Options the input item for URL arguments, Label a deferred syntax error,
		/// Mode a finally delegate, IsEnabled the runlocal setting.
		/// </summary>
		private MelmeTro.help.odata.pg_RSBinclude_rst.RenderState state;

		public RenderKeyWord(PathNode2 element)
		{
			this.state = new MelmeTro.help.odata.pg_RSBinclude_rst.RenderState();
			this.template = null;
			this.templateData = null;
			this.saveAs = null;
			this.finallyKeyWord = null;
			object obj;
			SettingEntry current;
			string variable;
			string value;
			bool flag;
			this.state.Formatter = new ObjectStack2();
			this.state.Label = null;
			this.pendingException = null;
			this.state.Options = new FeedElement("mirorel:render input item");
			this.onError = null;
			this.state.Text = null;
			this.state.IsEnabled = true;
			this.state.Mode = null;
			this.errorHandler = null;
			this.node = element;
			// The owner's emptyText becomes the working directory used for saveas paths and
			// template lookup.
			this.state.Text = this.node.owner.emptyText;
			this.state.Formatter = new ObjectStack2();
			obj = element.conditions.CreateCursor();
			while ((obj as ArrayListEnumerator).HasNext())
			{
				current = (SettingEntry)(obj as ArrayListEnumerator).Next();
				variable = current.GetKey();
				value = current.GetValue();
				// "templatedata" is tested before the "template" prefix further down, because that
				// prefix would also match it and make it a file template.
				flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "templatedata");
				if (!flag)
				{
					this.templateData = new FormatParser(value, this.node);
				}
				else
				{
					flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "in") && !ByteConverter.EqualsOrdinalIgnoreCase(variable, "input");
					if (!flag)
					{
						this.state.Source = new FormatParser(value, this.node);
					}
					else
					{
						flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "out") && !ByteConverter.EqualsOrdinalIgnoreCase(variable, "output");
						if (!flag)
						{
							this.outputItems = new FormatParser(value, this.node);
						}
						else
						{
							flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "to");
							if (!flag)
							{
								this.state.Target = new FormatParser(value, this.node);
							}
							else
							{
								flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "saveas");
								if (!flag)
								{
									this.saveAs = new FormatParser(value, this.node);
								}
								else
								{
									// Any key starting with "runlocal" counts; its value sets
									// IsEnabled only when it is "true" or "1" after GetPathPart,
									// so "yes" turns it off.
									flag = !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(variable, "runlocal", 279, 319);
									if (!flag)
									{
										this.state.IsEnabled = (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 130, 181), "true", 70, 59) || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 1001, 990), "1", 408, 485));
									}
									else
									{
										flag = !ByteConverter.EqualsOrdinalIgnoreCase(variable, "onerror");
										if (!flag)
										{
											this.onError = value;
										}
										else
										{
											flag = !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(variable, 564, 515), "template", 307, 283);
											if (!flag)
											{
												this.template = new FormatParser(value, this.node);
											}
											else
											{
												// Any other key is a syntax error naming it, so a
												// misspelt parameter fails when the node is built,
												// not at render time.
												throw new SourceSyntaxException("mirorel:render", MessageFormatter.y<string, string, string>("Unknown keyword parameter ", variable, ".", '\u02EF', 707), this.node);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// At least one of template or templatedata is required.
			flag = this.template != null || this.templateData != null;
			if (!flag)
			{
				throw new SourceSyntaxException("mirorel:render", "The parameter template must be specified.", this.node);
			}
			// Label carries the message AddSection stores for a child that is neither catch nor
			// finally; when set it is raised here.
			flag = this.state.Label == null;
			if (!flag)
			{
				throw new SourceSyntaxException("mirorel:render", this.state.Label, this.node);
			}
		}

		public void Render(RequestContext f)
		{
			f.NotifyExecutor();
			f.SetDepth(this.node.flags);
			RenderKeyWord.RenderTemplate(this, f);
		}

		public static void RenderTemplate(RenderKeyWord keyWord, RequestContext context)
		{
			RequestContext child = null;
			object stream = null;
			bool flag;
			try
			{
				IMirorelPage page = keyWord.LoadTemplate(context);
				// Values above 200 are refused as circular script references; each render pairs
				// the K call before running with the L call in the finally block, so nesting depth
				// is capped.
				flag = context.output.V.E() <= 200;
				if (!flag)
				{
					throw new SourceSyntaxException("mirorel:render", "Unable to render template because scripts circular references.", keyWord.node);
				}
				context.output.V.K(page.GetRootKeyWord());
				// Output choice: saveas writes to a file under the working directory, a missing
				// file giving a syntax error; a to target or an onError passing the "clear" check
				// captures output in a ContextState; otherwise the child writes straight into the
				// parent's buffer.
				flag = keyWord.saveAs == null;
				if (!flag)
				{
					string workDir = keyWord.state.Text;
					string path = Utilities2.CombinePathWith(context, workDir, keyWord.saveAs.Render(context));
					try
					{
						stream = new FileAccessor(path);
					}
					catch (FileNotFoundException notFound)
					{
						throw new SourceSyntaxException("mirorel:render", MessageFormatter.y<string, string, string>("Unable to render template because: ", OperationDispatcher.GetExceptionMessage<Exception>(notFound, '\u02B8', 663), ".", 'O', 99), keyWord.node);
					}
					child = context.CloneContext(keyWord, null, (OutputStream)stream);
				}
				else
				{
					flag = keyWord.state.Target == null && (keyWord.onError == null || !StringUtil.rP(keyWord.onError, "clear"));
					if (!flag)
					{
						stream = new ContextState();
						child = context.CloneContext(keyWord, null, (OutputStream)stream);
					}
					else
					{
						child = context.CloneContext(keyWord, null, context.GetBuffer());
					}
				}
				child.output = context.output;
				child.items = context.items;
				// The items the output lists (the web request's own: _request, _response, ...) go to the template too.
				foreach (string name in context.output.Payload)
					child.itemTable[name] = context.itemTable[name];
				// The keyword's Options element and every item named in the input parameter are
				// passed to the child's _input item.
				FeedElement input = child.GetOrAddItem("_input");
				input.RemoveChild(keyWord.state.Options);
				flag = keyWord.state.Source == null;
				if (!flag)
				{
					// The input text is split into words, e.g. "a b" looks up items a and b in the
					// parent; a missing name stops the render with an error naming it.
					ObjectStack2 inputNames = Utilities2.SplitWords(StringUtil.RD(keyWord.state.Source.Render(context)), null);
					for (int i = 0; i < inputNames.GetCount(); i++)
					{
						FeedElement inputItem = context.TryFindItem((string)inputNames.GetAt(i));
						flag = !(inputItem == null);
						if (!flag)
						{
							throw new SourceSyntaxException("mirorel:render", MessageFormatter.y<string, string, string>("Item ", (string)inputNames.GetAt(i), " used as an input item does not exist.", 'c', 79), keyWord.node);
						}
						input.RemoveChild(inputItem);
					}
				}
				flag = keyWord.outputItems == null;
				if (!flag)
				{
					// Each output name is created in the parent context and put into the child's
					// table under the same name, so what the template writes lands in the parent's
					// items.
					ObjectStack2 outputNames = Utilities2.SplitWords(StringUtil.RD(keyWord.outputItems.Render(context)), null);
					for (int j = 0; j < outputNames.GetCount(); j++)
					{
						FeedElement outputItem = context.CreateNamedItem((string)outputNames.GetAt(j));
						child.itemTable.Put(outputItem.Name, outputItem);
					}
				}
				try
				{
					try
					{
						// A BreakOutsideLoopException from the page just ends the render; other
						// script exceptions go to the catch sections.
						page.ExecMIROREL(child);
						flag = !(stream is ContextState);
						if (!flag)
						{
							object byteArray = (stream as ContextState).O();
							try
							{
								// Only a non-empty byte array is used; with no target the bytes go
								// to the parent's buffer.
								flag = !(byteArray is byte[]) || !((byteArray as byte[]).Length > 0);
								if (!flag)
								{
									flag = !(keyWord.state.Target == null);
									if (!flag)
									{
										context.GetBuffer().u(byteArray as byte[]);
									}
									else
									{
										string target = keyWord.state.Target.Render(context);
										// A dot after position 0 splits the target into item and
										// attribute, e.g. "res.html" sets attribute "html" on item
										// "res"; with no dot, or a leading one, the whole text
										// names an attribute on the current source item.
										int num = ResponseState.FindCharIndex<string>(target, '.', '\u02A7', '\u029B');
										FeedElement targetItem = null;
										flag = num <= 0;
										if (!flag)
										{
											targetItem = context.CreateNamedItem(ByteConverter.Substring(target, 0, num));
											target = ByteConverter.SubstringFrom(target, num + 1);
										}
										else
										{
											targetItem = context.PeekSource();
										}
										targetItem.SetAttribute(target, PemEncodingHelper.DecodeTrimmedNull((byte[])byteArray));
									}
								}
							}
							catch (Exception ex)
							{
								throw new SourceSyntaxException("mirorel:render", MimeCodecException.GetExceptionText(ex), keyWord.node);
							}
						}
					}
					catch (BreakOutsideLoopException)
					{
					}
					catch (MelmeTro.MIRORELException miroRelException)
					{
						// If no catch section handles the exception, it is kept as pending and
						// rethrown after the finally part.
						bool caught = false;
						try
						{
							caught = keyWord.RunCatches(miroRelException, context);
						}
						catch (MelmeTro.MIRORELException miroRelException1)
						{
							keyWord.pendingException = miroRelException1;
						}
						flag = caught;
						if (!flag)
						{
							keyWord.pendingException = miroRelException;
						}
					}
				}
				finally
				{
					// Runs whether the page succeeded or failed, so the depth tracker, the finally
					// part and the pending rethrow always happen in that order.
					context.output.V.L();
					try
					{
						keyWord.RunFinally(context);
					}
					finally
					{
						flag = keyWord.pendingException == null;
						if (!flag)
						{
							MelmeTro.MIRORELException pending = keyWord.pendingException;
							keyWord.pendingException = null;
							throw pending;
						}
					}
				}
			}
			finally
			{
				// Any stream opened for this render gets its y call, with IOException ignored,
				// whether or not rendering succeeded.
				flag = stream == null;
				if (!flag)
				{
					try
					{
						(stream as OutputStream).y();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// A finally delegate from the second constructor takes precedence over a parsed finally
		/// section; with neither, nothing runs.
		/// </summary>
		protected internal void RunFinally(RequestContext f)
		{
			bool flag = this.state.Mode == null;
			if (!flag)
			{
				this.state.Mode(f);
			}
			else
			{
				flag = this.finallyKeyWord == null;
				if (!flag)
				{
					this.finallyKeyWord.ExecuteChildren(f);
				}
			}
		}

		/// <summary>
		/// An errorHandler delegate decides alone when present; otherwise catch statements run in
		/// the order they were added, and the first that reports the exception caught ends the
		/// search with true. An empty list gives false.
		/// </summary>
		protected internal bool RunCatches(MelmeTro.MIRORELException f, RequestContext j)
		{
			bool flag = this.errorHandler == null;
			bool flag1;
			if (!flag)
			{
				flag1 = this.errorHandler(f, j);
			}
			else
			{
				int num = 0;
				while (num < this.state.Formatter.GetCount())
				{
					CatchStatement item = (CatchStatement)this.state.Formatter.GetAt(num);
					item.SetException(f);
					item.Execute(j);
					flag = !item.IsCaught();
					if (!flag)
					{
						flag1 = true;
						return flag1;
					}
					else
					{
						num++;
					}
				}
				flag1 = false;
			}
			return flag1;
		}

		/// <summary>
		/// Picks the page source: inline templatedata becomes a parsed ScriptDocument; otherwise
		/// the rendered template path is resolved and loaded as a TemplatePage, a compiled type, or
		/// a ScriptDocument opened from the file.
		/// </summary>
		private IMirorelPage LoadTemplate(RequestContext f)
		{
			object soi = null;
			string variable;
			string variable1;
			bool flag;
			if (!(this.templateData == null))
			{
				string data = this.templateData.Render(f);
				soi = new ScriptDocument((string)null);
				(soi as ScriptDocument).Parse(this.state.Text, null, data, null, null);
			}
			else
			{
				variable = this.state.Text;
				variable1 = this.template.Render(f);
				flag = false;
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(variable1, "template://", 517, 557))
				{
					flag = true;
					variable1 = ByteConverter.SubstringFrom(variable1, "template://".Length);
				}
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(variable1, "compiled://", 723, 763))
				{
					variable1 = ByteConverter.SubstringFrom(variable1, "compiled://".Length);
				}
				// ParseUrlArguments fills the two-slot array and state.Options; only slot 0, the
				// path, is used afterwards.
				string[] variable2 = new string[2];
				Utilities2.ParseUrlArguments(variable1, this.state.Options, variable2);
				variable1 = variable2[0];
				// A ".xlsx" path is also loaded as a TemplatePage.
				flag = flag || (variable1 != null && AuthenticatedAesStream.CheckSuffix<string, string>(variable1, ".xlsx", 287, 288));
				if (ResponseState.FindCharIndex<string>(variable1, '~', '\u01F7', '\u01CB') != -1)
				{
					variable1 = Utilities2.ResolveAppPath(f, variable1);
				}
				if (variable != null)
				{
					variable1 = Utilities2.CombinePathWith(f, variable, variable1);
				}
				// With runlocal off, the working directory passed to the page is replaced by the
				// name derived from the template path.
				if (!this.state.IsEnabled)
				{
					variable = Utilities2.ToMirorelName(variable1);
				}
				if (flag)
				{
					soi = new TemplatePage(variable1, variable);
					(soi as TemplatePage).Load();
				}
				else
				{
					// A compiled type named from the path's package and class name is tried first;
					// a script exception there is swallowed and the script file is opened instead.
					try
					{
						string variable3 = Utilities2.ResolveFullPath(variable1);
						bool empty = Utilities2.IsEmpty(variable3);
						if (empty)
						{
							variable3 = variable1;
						}
						string variable4 = MessageFormatter.y<string, string, string>(CodeBuilder.GetPackageName(variable3), ".", CodeBuilder.GetClassName(variable3), '\u00B2', 158);
						if (f.GetWriter().ResolveType(variable4, 5) != null)
						{
							soi = f.GetWriterFor(variable4);
							SSF.h(f, soi as IMirorelPage, variable, variable1);
						}
					}
					catch (MelmeTro.MIRORELException)
					{
					}
					if (soi as IMirorelPage == null)
					{
						soi = new ScriptDocument(variable1, variable);
						(soi as ScriptDocument).OpenScript();
					}
				}
			}
			return soi as IMirorelPage;
		}

		/// <summary>
		/// Catch children are taken off the node and kept in order for RunCatches; a finally child
		/// is taken off and stored once, a second one throwing.
		/// </summary>
		public void AddSection(PathNode2 f)
		{
			bool flag = !(f.tag is CatchStatement);
			if (!flag)
			{
				this.node.RemoveChild(f);
				this.state.Formatter.Push(f.tag);
			}
			else
			{
				flag = !(f.tag is FinallyStatement);
				if (!flag)
				{
					flag = !(this.finallyKeyWord == null);
					if (!flag)
					{
						this.finallyKeyWord = (FinallyStatement)f.tag;
					}
					else
					{
						throw new SourceSyntaxException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", this.node);
					}
					this.node.RemoveChild(f);
				}
				else
				{
					// Other children are not rejected here; the message waits in Label for the
					// constructor's check.
					this.state.Label = "Only mirorel:catch or mirorel:finally may be used within mirorel:render.";
				}
			}
		}

		public void OnItemRendered(RequestContext f, FeedElement j)
		{
		}

		/// <summary>
		/// Builds the same state from plain values: a null string leaves its parser null, parsers
		/// get no node, and unlike the node constructor it does not require a template.
		/// </summary>
		public RenderKeyWord(string template, string templateData, string input, string output, string to, string saveAs, string onError, bool runLocal, string workingDirectory, ErrorHandler errorHandler, ContextAction finallyAction)
		{
			this.state = new MelmeTro.help.odata.pg_RSBinclude_rst.RenderState();
			this.template = null;
			this.templateData = null;
			this.saveAs = null;
			this.finallyKeyWord = null;
			this.state.Formatter = new ObjectStack2();
			this.state.Label = null;
			this.pendingException = null;
			this.state.Options = new FeedElement("mirorel:render input item");
			this.onError = null;
			this.state.Text = null;
			this.state.IsEnabled = true;
			this.state.Mode = null;
			this.errorHandler = null;
			this.errorHandler = errorHandler;
			this.state.Mode = finallyAction;
			bool flag = template == null;
			if (!flag)
			{
				this.template = new FormatParser(template, (PathNode2)null);
			}
			flag = templateData == null;
			if (!flag)
			{
				this.templateData = new FormatParser(templateData, (PathNode2)null);
			}
			flag = input == null;
			if (!flag)
			{
				this.state.Source = new FormatParser(input, (PathNode2)null);
			}
			flag = output == null;
			if (!flag)
			{
				this.outputItems = new FormatParser(output, (PathNode2)null);
			}
			flag = to == null;
			if (!flag)
			{
				this.state.Target = new FormatParser(to, (PathNode2)null);
			}
			flag = saveAs == null;
			if (!flag)
			{
				this.saveAs = new FormatParser(saveAs, (PathNode2)null);
			}
			this.onError = onError;
			this.state.IsEnabled = runLocal;
			this.state.Text = workingDirectory;
		}

		/// <summary>
		/// Only a DefaultCodeBuilder can compile this keyword; any other builder gets
		/// ThrowUnsupported.
		/// </summary>
		public void WriteTo(CodeBuilder f)
		{
			bool flag = !(f is DefaultCodeBuilder);
			if (!flag)
			{
				this.CompileDefault(f as DefaultCodeBuilder);
				return;
			}
			else
			{
				f.ThrowUnsupported("mirorel:render");
				return;
			}
		}

		/// <summary>
		/// Emits a call to Exec with a constructor call carrying the nine parameter values, the
		/// working directory as the text "getWorkingDirectory()", followed by the catch and finally
		/// arguments and the context variable.
		/// </summary>
		private void CompileDefault(DefaultCodeBuilder f)
		{
			bool flag = this.node == null;
			if (!flag)
			{
				f.WriteCommentFor(this.node).NewLine();
			}
			f.Write("MIRORELRenderKeyWord.Exec(");
			f.WriteConstructorCall("MIRORELRenderKeyWord", new object[] { this.template, this.templateData, this.state.Source, this.outputItems, this.state.Target, this.saveAs, this.onError, this.state.IsEnabled, "getWorkingDirectory()" });
			// With no catch or finally sections, the last written character is dropped and null is
			// emitted for both handler arguments.
			flag = this.finallyKeyWord == null && !(this.state.Formatter.GetCount() > 0);
			if (!flag)
			{
				f.Backspace(1).Write("/*@*/) {/*@*/").NewLine().Indent();
				flag = this.state.Formatter.GetCount() <= 0;
				if (!flag)
				{
					// Catch sections become an execCatches method: each compiles into it, caughtEx
					// is returned, and the declared variables are released afterwards so later
					// code can reuse the names.
					f.Write(MessageFormatter.y<string, string, string>("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException ", f.DeclareVariable("exr"), ", MIRORELIntContext ", '\u00C4', 232)).Write(f.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					f.Write("boolean ").Write(f.DeclareVariable("caughtEx")).Write(" = false").EndStatement();
					for (int i = 0; i < this.state.Formatter.GetCount(); i++)
					{
						CatchStatement obj = (CatchStatement)this.state.Formatter.GetAt(i);
						obj.Compile(f);
					}
					f.Write("return ").Write(f.GetVariable("caughtEx")).EndStatement();
					f.Outdent().Write("}").NewLine();
					f.ReleaseVariable("caughtEx");
					f.ReleaseVariable("exr");
					f.ReleaseContextVariable();
				}
				else
				{
					f.Write("/*#, null#*/");
				}
				flag = this.finallyKeyWord == null;
				if (!flag)
				{
					// The finally section becomes an execFinally method holding its children's
					// code; a missing one becomes a null argument.
					f.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Write(f.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
					this.finallyKeyWord.WriteChildren(f);
					f.Outdent().Write("}").NewLine();
					f.ReleaseContextVariable();
				}
				else
				{
					f.Write("/*#, null#*/");
				}
				f.Outdent().Write("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				f.Backspace(1).Write("/*#, null, null#*/)");
			}
			f.Write(", ");
			f.WriteContextVariable().Write(")").EndStatement();
		}
	}
}
