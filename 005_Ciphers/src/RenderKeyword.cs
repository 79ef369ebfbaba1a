/*
 * Runs a template script, or inline template data, in a cloned context and routes what it
 * produces. The constructors collect the parameters as FormatTemplates. ExecuteRender resolves the
 * script through getTemplateItem and pushes its document on the node stack as a nesting guard. It
 * then chooses a file, buffer or base stream and fills the child context's "_input" and output
 * items before executing. Buffered output goes to the base stream or into an item field named by
 * "to". MIRORELExceptions pass through the catch handlers or an errorHandler delegate; the pending
 * exception is rethrown only after the stack pop and the finally logic. WriteCode emits a
 * generated call carrying the same parameters and any catch or finally bodies.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MelmeTro;

namespace Ciphers {

  /// <summary>
  ///  Instruction that renders the contents of a template or a data set.
  /// </summary>
  internal sealed partial class RenderKeyword : Directive, ICallNode, IMetadataHandler {
    /// <summary>
    /// Source node; it is null when the delegate-based constructor is used, and toCode then skips
    /// the node expression.
    /// </summary>
    private FeedNode        node;
    private FormatTemplate  template;
    private FormatTemplate  templatedata;
    private FormatTemplate  input;
    private FormatTemplate  output;
    private FormatTemplate  to;
    private FormatTemplate  saveas;
    /// <summary>
    /// At most one finally section; AddScriptSection rejects a second.
    /// </summary>
    internal FinallyElement finallyBlock;
    /// <summary>
    /// CatchKeyword instances, kept in the order they were added; TryHandleError tries them in that
    /// order.
    /// </summary>
    private ObjectList      handlers = new ObjectList();
    /// <summary>
    /// Set by AddScriptSection for a child that is neither catch nor finally. The first constructor
    /// throws it if it is already set when parameter parsing ends.
    /// </summary>
    private string          sectionError;
    /// <summary>
    /// Exception waiting to be rethrown after the finally logic. It is cleared just before the
    /// throw so that the next run starts empty.
    /// </summary>
    private MIRORELException    mirorelException;
    /// <summary>
    /// Handed to ParseQueryString for the template path in getTemplateItem, which runs before
    /// ExecuteRender passes it to inputs.vN.
    /// </summary>
    private AnnotationSource inputItem = new AnnotationSource("mirorel:render input item");
    private string          error;
    private string          workingDirectory;
    private ErrorHandler    errorHandler;
    /// <summary>
    /// Defaults to true unless a runlocal parameter says otherwise.
    /// </summary>
    private bool            runLocal = true;
    /// <summary>
    /// Delegate alternative to finallyBlock. When set, it takes precedence in RunFinally.
    /// </summary>
    private EnumCallback    finallyHandler;

    /// <summary>
    /// Constructs the render keyword instruction from the operation parameters.
    /// </summary>
    /// <param name="line"></param>
    /// <exception cref="MIRORELException">The template parameter is missing.</exception>
    public RenderKeyword(FeedNode line) {
      node = line;
      workingDirectory = node.context.i;
      ListEnumerator entries = line.entries.CreateEnumerator();
      while (entries.HasNext()) {
        NamedValue param = (NamedValue)entries.Next();
        string name = param.GetLocalName();
        string val  = param.GetContent();
        // Most parameter names match case-insensitively. "in"/"input" and "out"/"output" are
        // aliases, and any other name throws.
        if (ByteConverter.EqualsIgnoreCase(name, "templatedata")) {
          templatedata = new FormatTemplate(val, node);
        } else if (ByteConverter.EqualsIgnoreCase(name, "in") || ByteConverter.EqualsIgnoreCase(name, "input")) {
          input = new FormatTemplate(val, node);
        } else if (ByteConverter.EqualsIgnoreCase(name, "out") || ByteConverter.EqualsIgnoreCase(name, "output")) {
          output = new FormatTemplate(val, node);
        } else if (ByteConverter.EqualsIgnoreCase(name, "to")) {
          to = new FormatTemplate(val, node);
        } else if (ByteConverter.EqualsIgnoreCase(name, "saveas")) {
          saveas = new FormatTemplate(val, node);
        } else if (ZipEntryMetadata.EvaluateStringCondition(name, "runlocal", 186, 203)) {
          // runLocal is true only when the transformed value equals "true" or "1". Any other
          // value, including an empty one, turns it off.
          runLocal = ObjectStack.AreStringsEqual(CsvWriter.TransformValue(val, 935, 957), "true", 629, 523) ||
              ObjectStack.AreStringsEqual(CsvWriter.TransformValue(val, 527, 533), "1", 109, 19);
        } else if (ByteConverter.EqualsIgnoreCase(name, "onerror")) {
          error = val;
        } else if (ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(name, 887, 877), "template", 260, 373)) {
          template = new FormatTemplate(val, node);
        } else {
          throw new LocatedMirorelException("mirorel:render", "Unknown keyword parameter " +
              name + ".", node);
        }
      }
      // One of template or templatedata is required; when both are given, templatedata wins in
      // getTemplateItem.
      if (template == null && templatedata == null) {
        throw new LocatedMirorelException("mirorel:render", "The parameter template must be " +
            "specified.", node);
      }
      if (sectionError != null) {
        throw new LocatedMirorelException("mirorel:render", sectionError, node);
      }
    }

    public void RenderInto(FeedContext context) {
      // The listener is notified and the depth set before rendering starts.
      context.NotifyListener();
      context.SetDepth(node.kind);
      ExecuteRender(this, context);
    }

    public static void ExecuteRender(RenderKeyword keyword, FeedContext context) {
      StreamWrapper stream = null;
      try {
        // The script is resolved before the depth check, so resolution errors surface first.
        CompiledScript templateItem = keyword.getTemplateItem(context);

        // Each nested render pushes one document and pops it in the finally below. The 201st
        // nested level therefore exceeds 200 and is reported as a circular reference.
        if (context.OutputOptions.NodeStack.Size() > 200) {
          throw new LocatedMirorelException("mirorel:render", "Unable to render template " +
              "because scripts circular references.", keyword.node);
        }
        context.OutputOptions.NodeStack.Push(templateItem.GetDocument());

        FeedContext scriptResult;

        // Stream choice: saveas writes to a file resolved against the working directory.
        // Otherwise, a "to" target or an error value that passes the ol test with "clear" uses an
        // in-memory ExecBuffer. Everything else renders straight into the caller's base stream.
        if (keyword.saveas != null) {
          string file = StringUtil.ResolvePathAgainst(
              context, keyword.workingDirectory, keyword.saveas.Render(context));
          try {
            stream = new FileStreamWrapper(file);
          } catch (FileNotFoundException e) {
            throw new LocatedMirorelException("mirorel:render", "Unable to render template " +
                "because: " + Cipher64Algorithm.GetExceptionMessage(e, 'H', 28) + ".", keyword.node);
          }
          scriptResult = context.CloneContext(keyword, null, stream);
        } else if (keyword.to != null || (keyword.error != null && ExpressionEvaluator.ol(keyword.error, "clear"))) {
          stream = new ExecBuffer();
          scriptResult = context.CloneContext(keyword, null, stream);
        } else {
          scriptResult = context.CloneContext(keyword, null, context.GetBaseStream());
        }

        // The clone shares the caller's output options and scratch items, so the node stack and
        // scratch data are common to both contexts.
        scriptResult.OutputOptions = context.OutputOptions;
        scriptResult.ScratchItems = context.ScratchItems;

        AnnotationSource inputs = scriptResult.GetOrCreateItem("_input");
        inputs.vN(keyword.inputItem);
        // Each name that the rendered "in" value splits into must already exist in the caller's
        // context; a missing one throws before the script runs.
        if (keyword.input != null) {
          ObjectList names = StringUtil.SplitTokens(ExpressionEvaluator.Am(
              keyword.input.Render(context)), null);
          for (int n = 0; n < names.GetCount(); n++) {
            AnnotationSource item = context.TryGetItem((string)names.ItemAt(n));
            if (item == null) {
              throw new LocatedMirorelException("mirorel:render", "Item " + (string)names.ItemAt(n) +
                  " used as an input item does not exist.", keyword.node);
            }
            inputs.vN(item);
          }
        }
        // Output names are created in the caller's context and registered in the child's Items
        // under their m key, so the script writes into items the caller keeps.
        if (keyword.output != null) {
          ObjectList names = StringUtil.SplitTokens(ExpressionEvaluator.Am(
              keyword.output.Render(context)), null);
          for (int n = 0; n < names.GetCount(); n++) {
            AnnotationSource item = context.CreateNamedItem((string)names.ItemAt(n));
            scriptResult.Items.K(item.m, item);
          }
        }

        try {
          try {
            templateItem.Execute(scriptResult);

            // Only buffered output is post-processed. File and base-stream output has already been
            // written by the script.
            if (stream is ExecBuffer) {
              object result = ((ExecBuffer)stream).p();
              try {
                // An empty or non-byte result is dropped silently.
                if (result is byte[] && ((byte[])result).Length > 0) {
                  if (keyword.to == null) {
                    context.GetBaseStream().Write((byte[])result);
                  } else {
                    string str = keyword.to.Render(context);
                    // The "to" value is split at its last dot: "report.body" creates item "report"
                    // and sets field "body". A value without a dot, or with its only dot at index
                    // 0, uses the pending row and keeps the whole string as the field name.
                    int    pos = str.LastIndexOf('.');
                    AnnotationSource fi;
                    if (pos > 0) {
                      fi = context.CreateNamedItem(ByteConverter.Substring(str, 0, pos));
                      str = ByteConverter.SubstringFromIndex(str, pos + 1);
                    } else {
                      fi = context.GetPendingRow();
                    }
                    fi.kT(str, Asn1Codec.PemEncodingHelper.DecodeTrimmedNull((byte[])result));
                  }
                }
              } catch (Exception e) {
                // Any failure while routing the result is rewrapped as a located render exception.
                throw new LocatedMirorelException("mirorel:render", CodecException.GetMessage(e), keyword.node);
              }
            }
          } catch (BreakException2) {
          } catch (MIRORELException e) {
            bool caught = false;
            try {
              caught = keyword.TryHandleError(e, context);
            } catch (MIRORELException e2) {
              keyword.mirorelException = e2;
            }
            // When no handler reports the exception as handled, the original exception is recorded
            // for rethrow.
            if (!caught) {
              keyword.mirorelException = e;
            }
          }
        } finally {
          // The pop runs on every path, matching the push above, so the circular-reference count
          // stays accurate.
          context.OutputOptions.NodeStack.Pop();
          try {
            keyword.RunFinally(context);
          } finally {
            // The recorded exception is thrown only after the finally logic has run, even when
            // that logic itself throws.
            if (keyword.mirorelException != null) {
              MIRORELException e = keyword.mirorelException;
              keyword.mirorelException = null;
              throw e;
            }
          }
        }
      } finally {
        // The stream is flushed last, after any rethrow path, and IO errors from the flush are
        // ignored.
        if (stream != null) {
          try {
            stream.Flush();
          } catch (IOException) {}
        }
      }
    }

    protected internal void RunFinally(FeedContext context) {
      // The delegate and the finally block are not both run; the delegate wins.
      if (finallyHandler != null) {
        finallyHandler.Invoke(context);
      } else if (finallyBlock != null) {
        finallyBlock.Render(context);
      }
    }

    protected internal bool TryHandleError(MIRORELException e, FeedContext context) {
      // An errorHandler delegate replaces the catch handlers entirely, and its return value
      // decides whether the exception is handled.
      if (errorHandler != null) {
        return errorHandler.Invoke(e, context);
      }
      for (int h = 0; h < handlers.GetCount(); h++) {
        // Each handler receives the exception and is emitted in the caller's context. The loop
        // stops at the first one that reports IsHandled.
        CatchKeyword handler = (CatchKeyword)handlers.ItemAt(h);
        handler.SetException(e);
        handler.Emit(context);
        if (handler.IsHandled()) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Obtains the template object handle based on the operation parameters.
    /// </summary>
    /// <param name="context">Context to obtain the template object.</param>
    /// <returns>The template object.</returns>
    private CompiledScript getTemplateItem(FeedContext context) {
      CompiledScript item = null;
      // Inline template data is parsed as script text against the working directory, with no file
      // lookup.
      if (this.templatedata != null) {
        string str = this.templatedata.Render(context);
        item = new ScriptFeedParser((string)null);
        ((ScriptFeedParser)item).ParseScript(workingDirectory, null, str, null, null);
      } else {
        string impl = workingDirectory;
        string temp = template.Render(context);
        bool isTemplateURI = false;
        if (ZipEntryMetadata.EvaluateStringCondition(temp, "template://", 419, 466)) {
          isTemplateURI = true;
          temp = ByteConverter.SubstringFromIndex(temp, "template://".Length);
        }
        if (ZipEntryMetadata.EvaluateStringCondition(temp, "compiled://", 174, 223)) {
          temp = ByteConverter.SubstringFromIndex(temp, "compiled://".Length);
        }

        // parms[0] receives the path part returned by ParseQueryString, and that path is used from
        // here on.
        string[] parms = new string[2];
        StringUtil.ParseQueryString(temp, inputItem, parms);
        temp = parms[0];
        // A path containing ".xlsx", in any letter case, is also treated as a rich template.
        if (!isTemplateURI && temp != null && temp.ToLower().IndexOf(".xlsx") != -1) {
          isTemplateURI = true;
        }
        if (temp.IndexOf('~') != -1) {
          temp = StringUtil.ResolveFullPath(context, temp);
        }
        if (impl != null) {
          temp = StringUtil.ResolvePathAgainst(context, impl, temp);
        }
        // When runLocal is off, impl becomes the normalized URL form of the resolved path instead
        // of the working directory.
        if (!runLocal) {
          impl = StringUtil.NormalizeUrlPath(temp);
        }
        if (isTemplateURI) {
          item = new UnsupportedRichTemplate(temp, impl);
          ((UnsupportedRichTemplate)item).Initialize();
        } else {
          try {
            // Try looking for compiled file
            string groups = StringUtil.ResolveAppPath(temp);
            if (StringUtil.IsNullOrEmpty(groups)) {
              groups = temp;
            }
            // The compiled lookup name is the file name and class name derived from the app path
            // (or from the raw path when that comes back empty), joined by a dot.
            string compiledName = CodeBuilder.GetFileName(groups) + "." + CodeBuilder.GetClassName(groups);
            if (context.GetRenderer().ResolveType(compiledName, 5) != null) {
              item = context.GetTransformer(compiledName);
              ExternalFeed.ReportOutcome(context, item, impl, temp);
            }
          }
          catch (MIRORELException) {}
          if (item == null) {
            item = new ScriptFeedParser(temp, impl);
            ((ScriptFeedParser)item).LoadScriptFile();
          }
        }
      }
      return item;
    }

    public void AddScriptSection(FeedNode item) {
      // Catch and finally children are detached from the node and kept here. Any other child only
      // sets sectionError and does not throw at this point.
      if (item.tag is CatchKeyword) {
        node.RemoveNode(item);
        handlers.AddItem(item.tag);
      } else if (item.tag is FinallyElement) {
        if (finallyBlock == null) {
          finallyBlock = (FinallyElement)item.tag;
        } else {
          throw new LocatedMirorelException("mirorel:script", "mirorel:finally can not be " +
              "repeated within a mirorel:script section.", node);
        }
        node.RemoveNode(item);
      } else {
        sectionError = "Only mirorel:catch or mirorel:finally may be used within " +
            "mirorel:render.";
      }
    }

    public void ApplyInputItem(FeedContext context, AnnotationSource owner) {
    }

    /// <summary>
    /// Builds the keyword from plain strings and delegates. Each non-null string becomes a
    /// FormatTemplate with no source node.
    /// </summary>
    public RenderKeyword(string template, string templatedata, string input,
        string output, string to, string saveas, string error, bool runLocal,
        string workingDirectory, ErrorHandler errorHandler, EnumCallback finallyHandler) {
      this.errorHandler = errorHandler;
      this.finallyHandler = finallyHandler;
      if (template != null) {
        this.template = new FormatTemplate(template, (FeedNode)null);
      }
      if (templatedata != null) {
        this.templatedata = new FormatTemplate(templatedata, (FeedNode)null);
      }
      if (input != null) {
        this.input = new FormatTemplate(input, (FeedNode)null);
      }
      if (output != null) {
        this.output = new FormatTemplate(output, (FeedNode)null);
      }
      if (to != null) {
        this.to = new FormatTemplate(to, (FeedNode)null);
      }
      if (saveas != null) {
        this.saveas = new FormatTemplate(saveas, (FeedNode)null);
      }
      this.error     = error;
      this.runLocal  = runLocal;
      this.workingDirectory = workingDirectory;
    }

    /// <summary>
    /// Converts the keyword into code.
    /// </summary>
    /// <param name="csc"></param>
    public void WriteCode(CodeBuilder csc) {
      // Only DefaultCodeBuilder can emit this keyword; any other builder reports it as
      // unsupported.
      if (csc is DefaultCodeBuilder) {
        this.toCode((DefaultCodeBuilder)csc);
      } else {
        csc.ThrowUnsupported("mirorel:render");
      }
    }

    private void toCode(DefaultCodeBuilder csc) {
      if (node != null) {
        csc.WriteExpression(node).NewLine();
      }

      csc.Write("MIRORELRenderKeyWord.Exec(");
      // The nine constructor arguments mirror the keyword's parameters in order. The last is the
      // literal text "getWorkingDirectory()", so the generated code reads the working directory at
      // run time.
      object[] args = new object[9];
      args[0] = this.template;
      args[1] = this.templatedata;
      args[2] = this.input;
      args[3] = this.output;
      args[4] = this.to;
      args[5] = this.saveas;
      args[6] = this.error;
      args[7] = this.runLocal;
      args[8] = "getWorkingDirectory()";
      csc.WriteConstructorCall("MIRORELRenderKeyWord", args);
      if (handlers.GetCount() > 0 || finallyBlock != null) {
        // With catch or finally sections present, the last character already written is
        // backtracked and replaced by a body holding the generated execCatches and/or execFinally
        // methods.
        csc.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
        if (handlers.GetCount() > 0) {
          csc.Write("/*@*/protected boolean execCatches/*@*//*#, " +
              "delegate#*/(MIRORELException " + csc.NextVariableIndex("exr") +
              ", MIRORELIntContext ").Write(csc.NextContextName()).
              Write(") throws MIRORELException {").NewLine().Indent();
          csc.Write("boolean ").Write(csc.NextVariableIndex("caughtEx")).
              Write(" = false").EndStatement();
          for (int h = 0; h < handlers.GetCount(); h++) {
            CatchKeyword item = (CatchKeyword)handlers.ItemAt(h);
            item.EmitTo(csc);
          }
          csc.Write("return ").Write(csc.GetVariable("caughtEx")).EndStatement();
          csc.Outdent().Write("}").NewLine();

          // The variables are popped in the reverse of their allocation order, caughtEx then exr.
          csc.PopVariable("caughtEx");
          csc.PopVariable("exr");
          // Called after each generated method that took a name from NextContextName.
          csc.GetContextVariable();
        } else {
          csc.Write("/*#, null#*/");
        }
        if (finallyBlock != null) {
          csc.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(" +
              "MIRORELIntContext ").Write(csc.NextContextName()).
              Write(") throws MIRORELException {").NewLine().Indent();
          finallyBlock.Analyze(csc);
          csc.Outdent().Write("}").NewLine();
          csc.GetContextVariable();
        } else {
          csc.Write("/*#, null#*/");
        }
        csc.Outdent().Write("/*@*/}/*@*//*#)#*/");
      } else {
        // Without sections, the last character is backtracked and two null placeholders close the
        // constructor call.
        csc.Backtrack(1).Write("/*#, null, null#*/)");
      }
      csc.Write(", ");
      // Every branch ends by appending the context argument and closing the Exec call.
      csc.WriteContext().Write(")").EndStatement();
    }

    /// <summary>
    /// Returns the length of the captured text; g and l are not read.
    /// </summary>
    internal static int GetCaptureLength<T0>(T0 capture, int g, char l) where T0 : Capture {
      return capture.Length;
    }


    /// <summary>
    /// Both arguments are cast with "as string" before Directory.GetDirectories, which returns the
    /// full paths of matching subdirectories of path.
    /// </summary>
    internal static string[] GetSubdirectories<T0, T1>(T1 path, T0 pattern, short l, char m)
        where T0 : class where T1 : class {
      return Directory.GetDirectories(path as string, pattern as string);
    }
    /// <summary>
    /// The explicit interface members forward to the public methods.
    /// </summary>
    void Directive.Execute(FeedContext context)
    {
        RenderInto(context);
    }

    void Directive.Compile(CodeBuilder builder)
    {
        WriteCode(builder);
    }
    void ICallNode.AddChild(FeedNode child)
    {
        AddScriptSection(child);
    }
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        ApplyInputItem(context, item);
    }
  }
}
