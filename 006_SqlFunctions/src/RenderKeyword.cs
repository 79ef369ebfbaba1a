/*
 * Parses a render element's attributes into templates, then at run time loads a template as a
 * handler and runs it in a fresh child context that shares the parent's response and globals.
 * Output goes to a file (saveas), to a memory buffer (to, or onerror=clear) or straight to the
 * parent's stream. Buffered bytes are copied to the target attribute or the parent stream only
 * after the template returns normally, so a failure drops them. Errors go to the catch blocks
 * gathered by AddChild, the finally block runs afterwards, and an error that was not handled is
 * rethrown after it. GenerateCode emits an equivalent call for compiled scripts.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Processes a template in a subrequest.
    /// 
    /// USAGE:
    /// &lt;mirorel:render template=&quot;index.html&quot;/&gt;
    /// 
    /// ATTRIBUTES:
    /// <ul>
    /// <li>template - path to a file (relative to current working path) to use as template.</li>
    /// <li>templatedata - plain text will be used as a template to process.</li>
    /// <li>in|input - name(s) of items to use as input data.</li>
    /// <li>out|output - name(s) of items shared with the subrequest.</li>
    /// <li>to - item attribute (item.attribute) that receives the rendered output.</li>
    /// <li>saveas - name of a file to create with the rendered output.</li>
    /// <li>runlocal - when false, the folder of the template is used as working directory. Default: <i>true</i>.</li>
    /// <li>onerror - can be <b><u>clear</u></b>, which indicates that the rendered output is dropped when an exception is thrown.</li>
    /// </ul>
    /// </summary>
    internal sealed class RenderKeyword : KeywordBase, CallHandler, ISchemaApplier
    {
        /// <summary>
        /// The source element; used as the location in every LocatedMirorelException and as the
        /// description in generated code.
        /// </summary>
        private XmlElementNode element;
        private FormatTemplate inputItems;
        private FormatTemplate outputItems;
        private FormatTemplate toItem;
        private FormatTemplate template = null;
        private FormatTemplate templateData = null;
        private FormatTemplate saveAs = null;
        /// <summary>
        /// At most one; AddChild throws if a second finally child arrives.
        /// </summary>
        internal FinallyElement FinallyBlock = null;
        /// <summary>
        /// Kept in the order they were added; HandleCatch tries them in that order.
        /// </summary>
        private ObjectList catchBlocks = new ObjectList();
        /// <summary>
        /// Set by AddChild when a child other than catch or finally is added; the constructor
        /// throws it if it is already set by the end.
        /// </summary>
        private string parseError = null;
        /// <summary>
        /// The error to rethrow after the finally step. It is stored on the instance and cleared
        /// just before throwing, so a later render does not rethrow a stale error.
        /// </summary>
        private NamedException pendingError = null;
        /// <summary>
        /// LoadTemplate passes this item to ParseQueryInto with the template file name, and
        /// RenderTemplate always adds it as the first parent of the subrequest's "_input" item.
        /// </summary>
        private AttributeItem inputItem = new AttributeItem("mirorel:render input item");
        private string onError = null;
        private string workingDirectory = null;
        /// <summary>
        /// When false, LoadTemplate makes the template's own folder the working directory.
        /// </summary>
        private bool runLocal = true;
        /// <summary>
        /// When set, takes precedence over FinallyBlock in RunFinally.
        /// </summary>
        private ChildAction finallyAction = null;
        /// <summary>
        /// When set, takes precedence over the catch blocks in HandleCatch.
        /// </summary>
        private ExceptionDelegate catchHandler = null;

        public RenderKeyword(XmlElementNode keyWord)
        {
            this.element = keyWord;
            this.inputItems = null;
            this.outputItems = null;
            this.toItem = null;
            this.template = null;
            this.templateData = null;
            this.saveAs = null;
            this.FinallyBlock = null;
            this.catchBlocks = new ObjectList();
            this.parseError = null;

            this.pendingError = null;

            this.inputItem = new AttributeItem("mirorel:render input item");

            this.onError = null;
            // The document's folder; the base for relative template and saveas paths.
            this.workingDirectory = element.Document.bnl;
            this.runLocal = true;
            this.finallyAction = null;
            this.catchHandler = null;

            // The order of tests matters. Exact names are matched first, then the "runlocal"
            // prefix (tested without lowering the name), then any name starting with "template" in
            // any case. So "templatedata" is caught earlier and "templatefile" counts as template.
            ListEnumerator it = keyWord.Attributes.CreateReader();
            while (it.HasMore())
            {
                XmlAttributeNode attr = (XmlAttributeNode)it.NextItem();
                string keyWord1 = attr.GetLocalName();
                string value = attr.GetValue();
                if (StringUtil.n(keyWord1, "templatedata"))
                {
                    this.templateData = (new FormatTemplate(value, element));
                }
                else if (StringUtil.n(keyWord1, "in") || StringUtil.n(keyWord1, "input"))
                {
                    this.inputItems = (new FormatTemplate(value, element));
                }
                else if (StringUtil.n(keyWord1, "out") || StringUtil.n(keyWord1, "output"))
                {
                    this.outputItems = (new FormatTemplate(value, element));
                }
                else if (StringUtil.n(keyWord1, "to"))
                {
                    this.toItem = (new FormatTemplate(value, element));
                }
                else if (StringUtil.n(keyWord1, "saveas"))
                {
                    this.saveAs = (new FormatTemplate(value, element));
                }
                else if (keyWord1.StartsWith("runlocal"))
                {
                    // Only "true" or "1", in any case, enable it; any other value, such as "yes",
                    // disables it.
                    this.runLocal = (value.ToLower().Equals("true") || value.ToLower().Equals("1"));
                }
                else if (StringUtil.n(keyWord1, "onerror"))
                {
                    this.onError = value;
                }
                else if (keyWord1.ToLower().StartsWith("template"))
                {
                    this.template = (new FormatTemplate(value, element));
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:render", "Unknown keyword parameter " + keyWord1 + ".", element);
                }
            }
            // One of template or templatedata is required; when both are given, LoadTemplate uses
            // templatedata.
            if (template == null && templateData == null)
            {
                throw new LocatedMirorelException("mirorel:render", "The parameter template must be specified.", element);
            }
            if (this.parseError != null)
            {
                throw new LocatedMirorelException("mirorel:render", this.parseError, element);
            }
        }
        /// <summary>
    /// Executes a processing item. The request object, the document result and other
    /// details will be executed.
    /// </summary>
    ///   <param name="context">the context has information about environment as
    /// a current folder for executing and all other details.</param>
    public void Render(RequestContext context)
        {
            // Flushes settings and passes the element's depth to SetStatusCode before running the
            // shared render path.
            context.FlushSettings();
            context.SetStatusCode(element.Depth);
            RenderTemplate(this, context);
        }
        public static void RenderTemplate(RenderKeyword keyword, RequestContext context)
        {
            RequestContext current = context;
            RequestContext inner = null;
            StreamWrapper output = null;
            try
            {
                Handler content = keyword.LoadTemplate(context);
                // A count above 200 from Children.g() is treated as a circular reference and
                // aborts before any output is opened.
                if (context.response.Children.g() > 200)
                {
                    throw new LocatedMirorelException("mirorel:render", "Unable to render template because scripts circular references.", keyword.element);
                }
                context.response.Children.C(content.pK());
                // Output target priority: saveas first, then a buffer for to or onerror=clear,
                // otherwise the parent's own stream.
                if (keyword.saveAs != null)
                {
                    string outFile = keyword.workingDirectory;
                    // The saveas value is resolved against the working directory; a
                    // FileNotFoundException while opening it is wrapped with the element's
                    // location.
                    string filepath = StringHelpers2.ResolveRelativePath(context, outFile, keyword.saveAs.Evaluate(context));
                    try
                    {
                        output = new FileTemplateSource(filepath);
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new LocatedMirorelException("mirorel:render", "Unable to render template because: " + ex.Message + ".", keyword.element);
                    }
                    inner = context.CreateCleanContext(keyword, null, output);
                }
                else if (keyword.toItem != null || (keyword.onError != null && Utilities.EqualsIgnoreCase2(keyword.onError, "clear")))
                {
                    // Buffering means a template that fails writes nothing to the parent; with
                    // onerror=clear and no to, the buffer goes to the parent stream only on
                    // success.
                    output = new MemoryBuffer();
                    inner = context.CreateCleanContext(keyword, null, output);
                }
                else
                {
                    inner = context.CreateCleanContext(keyword, null, current.GetStreamField());
                }

                // The inner context receives the same response and globals objects as the parent,
                // so changes made through them inside the template are visible to the caller.
                inner.response = current.response;
                inner.globals = current.globals;

                // The parents of "_input" are the query item first, then each named input item in
                // the listed order.
                AttributeItem inputs = inner.GetOrAddItem("_input");
                inputs.AddParent(keyword.inputItem);
                if (keyword.inputItems != null)
                {
                    // Input names are lower-cased invariantly before lookup, so in="Orders" looks
                    // up "orders"; a missing item aborts with its name in the message.
                    ObjectList inputNames = StringHelpers2.SplitTokens(Utilities.ToLowerInvariant2(keyword.inputItems.Evaluate(context)), null);
                    for (int i = 0; i < inputNames.GetCount(); i++)
                    {
                        AttributeItem inputValue = context.m((string)inputNames.GetAt(i));
                        if (inputValue == null)
                        {
                            throw new LocatedMirorelException("mirorel:render", "Item " + (string)inputNames.GetAt(i) + " used as an input item does not exist.", keyword.element);
                        }
                        inputs.AddParent(inputValue);
                    }
                }

                if (keyword.outputItems != null)
                {
                    ObjectList outputNames = StringHelpers2.SplitTokens(Utilities.ToLowerInvariant2(keyword.outputItems.Evaluate(context)), null);
                    for (int i = 0; i < outputNames.GetCount(); i++)
                    {
                        // Each output item is fetched or created in the parent context and handed
                        // to the inner items under its own name.
                        AttributeItem outputValue = current.GetOrCreateItem((string)outputNames.GetAt(i));
                        inner.items.a(outputValue.Name, outputValue);
                    }
                }

                // A BreakOutsideLoopException from the template is swallowed, so the render ends
                // quietly; the finally step still runs.
                try
                {
                    content.pA(inner);
                    if (output is MemoryBuffer)
                    {
                        byte[] bytes = ((MemoryBuffer)output).S();
                        try
                        {
                            // An empty buffer writes nothing and leaves any target attribute
                            // unchanged.
                            if (bytes != null && bytes.Length > 0)
                            {
                                if (keyword.toItem == null)
                                {
                                    current.GetStreamField().Write(bytes);
                                }
                                else
                                {
                                    string path = keyword.toItem.Evaluate(context);
                                    // fdot is the index of the first dot. A value with no dot, or
                                    // with a leading dot (fdot 0), such as "html" or ".html",
                                    // keeps the whole value as the attribute name and writes to
                                    // context.PeekMeta(). Otherwise the item comes from
                                    // GetOrCreateItem and path is replaced before SetAttr.
                                    int fdot = path.IndexOf('.');
                                    AttributeItem target = null;
                                    if (fdot > 0)
                                    {
                                        target = context.GetOrCreateItem(StringUtil.h(path, 0, fdot));
                                        path = StringUtil.u(path, fdot + 1);
                                    }
                                    else
                                    {
                                        target = context.PeekMeta();
                                    }
                                    target.SetAttr(path, ByteConverter.l(bytes));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while copying the buffered output is wrapped with the
                            // element's location.
                            throw new LocatedMirorelException("mirorel:render", ErrorFormatter.k(ex), keyword.element);
                        }
                    }
                }
                catch (BreakOutsideLoopException)
                {
                }
                catch (NamedException ex)
                {
                    // If a catch block itself throws, ex1 is stored, but processed stays false, so
                    // pendingError is then set back to ex and the original exception is the one
                    // rethrown.
                    bool processed = false;
                    try
                    {
                        processed = keyword.HandleCatch(ex, context);
                    }
                    catch (NamedException ex1)
                    {
                        keyword.pendingError = ex1;
                    }
                    if (!processed)
                    {
                        keyword.pendingError = ex;
                    }
                }
                finally
                {
                    // Runs whether the template completed, broke out or failed, and before the
                    // finally block.
                    context.response.Children.q();
                    try
                    {
                        keyword.RunFinally(context);
                    }
                    finally
                    {
                        // The error is rethrown only after RunFinally, even when RunFinally itself
                        // throws.
                        if (keyword.pendingError != null)
                        {
                            NamedException error = keyword.pendingError;
                            keyword.pendingError = null;
                            throw error;
                        }
                    }
                }
            }
            finally
            {
                // Closes a file or buffer opened here even after an exception, and ignores
                // IOException on close. The parent's stream is never closed, because output stays
                // null in that branch.
                if (output != null)
                {
                    try
                    {
                        output.Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        } // end of render

        protected internal void RunFinally(RequestContext context)
        {
            // The delegate wins over FinallyBlock; with neither, nothing runs.
            if (this.finallyAction != null)
            {
                this.finallyAction(context);
            }
            else if (FinallyBlock != null)
            {
                FinallyBlock.RunChildren(context);
            }
        }
        protected internal bool HandleCatch(NamedException error, RequestContext context)
        {
            // Each catch block receives the error and renders in turn; the first that reports the
            // error caught stops the loop and returns true, and false means no block caught it.
            if (catchHandler != null)
                return catchHandler(error, context);
            for (int i = 0; i < catchBlocks.GetCount(); i++)
            {
                CatchElement exception = (CatchElement)catchBlocks.GetAt(i);
                exception.SetError(error);
                exception.Render(context);
                if (exception.IsErrorCaught())
                    return true;
            }
            return false;
        }
        private Handler LoadTemplate(RequestContext context)
        {
            Handler result = null;
            // direct attribute
            if (this.templateData != null)
            {
                string content = templateData.Evaluate(context);
                result = new ScriptParser((string)null);
                ((ScriptParser)result).ParseDocument(this.workingDirectory, null, content, null, null);
            }
            else
            {
                string working = this.workingDirectory;
                string filename = template.Evaluate(context);
                bool forceNotRemote = false;
                if (filename.StartsWith("template://"))
                {
                    forceNotRemote = true;
                    filename = StringUtil.u(filename, "template://".Length);
                }
                if (filename.StartsWith("compiled://"))
                {
                    filename = StringUtil.u(filename, "compiled://".Length);
                }
                string[] special = new string[2];
                // ParseQueryInto receives the name, inputItem and a two-slot array, and special[0]
                // becomes the file name used from here on.
                StringHelpers2.ParseQueryInto(filename, inputItem, special);
                filename = special[0];
                if (!forceNotRemote && filename != null && filename.EndsWith(".xlsx"))
                {
                    // Excel files parsed only locally!
                    forceNotRemote = true;
                }
                // Names containing '~' are resolved first, then the result is resolved relative to
                // the working directory.
                if (filename.IndexOf('~') != -1)
                {
                    filename = StringHelpers2.ResolvePath(context, filename);
                }
                if (working != null)
                {
                    filename = StringHelpers2.ResolveRelativePath(context, working, filename);
                }
                // With runlocal off, the working directory becomes the folder of the resolved
                // template path.
                if (!runLocal)
                {
                    working = StringHelpers2.GetParentDirectory(filename);
                }
                if (forceNotRemote)
                {
                    result = new UnsupportedRichTemplate(filename, working);
                    ((UnsupportedRichTemplate)result).Run();
                }
                else
                {
                    // First tries a compiled component whose name is built from the relative
                    // path's namespace and class name. A NamedException during that attempt is
                    // ignored, and the script file is parsed whenever no component was found.
                    try
                    {
                        // resolve the path
                        string resolved_filename = StringHelpers2.ToRelativePath(filename);
                        if (StringHelpers2.IsNullOrEmpty(resolved_filename))
                            resolved_filename = filename;
                        string pkg_filename = CodeBuilderBase.ToNamespace(resolved_filename) + "." + CodeBuilderBase.GetClassName(resolved_filename);
                        if (context.GetFilterChain().rH(pkg_filename, 5) != null)
                        {
                            result = context.GetComponent(pkg_filename);
                            ScriptReference.Configure(context, result, working, filename);
                        }
                    }
                    catch (NamedException) { }
                    if (result == null)
                    {
                        result = new ScriptParser(filename, working);
                        ((ScriptParser)result).LoadScriptFile();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Catch children accumulate and only one finally child is allowed; both are removed from
        /// the element. Any other child only records parseError, without throwing here.
        /// </summary>
        public void AddChild(XmlElementNode child)
        {
            if (child.UserData is CatchElement)
            {
                element.RemoveChild(child);
                catchBlocks.AddItem(child.UserData);
                return;
            }

            if (child.UserData is FinallyElement)
            {
                if (FinallyBlock == null)
                {
                    FinallyBlock = (FinallyElement)child.UserData;
                }
                else throw new LocatedMirorelException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", element);

                element.RemoveChild(child);
            }
            else this.parseError = "Only mirorel:catch or mirorel:finally may be used within mirorel:render.";
        }

        //##  compiling
        public void ApplySchema(RequestContext context, AttributeItem item)
        {
            // do nothing
        }
        /// <summary>
        /// Only DefaultCodeBuilder is supported; other builders get ThrowNotSupported.
        /// </summary>
        public void GenerateCode(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                GenerateExec((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:render");
            }
        }
        /// <summary>
        /// Emits an Exec call whose first argument is a constructor call with the parsed templates
        /// and options, and whose last argument is the context. When catch or finally blocks exist,
        /// a body holding execCatches and execFinally methods is emitted between them.
        /// </summary>
        private void GenerateExec(DefaultCodeBuilder builder)
        {
            if (element != null)
            {
                builder.WriteDescription(element).NewLine();
            }
            builder.Write("MIRORELRenderKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELRenderKeyWord", template, templateData, inputItems, outputItems, toItem, saveAs, onError, runLocal, "getWorkingDirectory()");
            if (FinallyBlock != null || catchBlocks.GetCount() > 0)
            {
                // RemoveChars(1) takes back the last character written by WriteConstructorCall, so
                // the body, or the trailing null arguments below, can follow it.
                builder.RemoveChars(1).Write("/*@*/) {/*@*/").NewLine().Indent();

                if (catchBlocks.GetCount() > 0)
                {
                    builder.Write("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException " + builder.CreateVariable("exr") + ", MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    // Each compiled catch block writes into the caughtEx variable declared here,
                    // and the generated method returns it.
                    builder.Write("boolean " + builder.CreateVariable("caughtEx") + " = false").EndStatement();
                    for (int i = 0; i < catchBlocks.GetCount(); i++)
                    {
                        CatchElement exception = (CatchElement)catchBlocks.GetAt(i);
                        exception.Compile(builder);
                    }
                    builder.Write("return " + builder.GetVariableName("caughtEx")).EndStatement();
                    builder.Outdent().Write("}").NewLine();
                    // The variables and the context pushed by NewContextVariable are released
                    // after the method body, pairing with their creation above.
                    builder.ReleaseVariable("caughtEx");
                    builder.ReleaseVariable("exr");
                    builder.PopContext();
                }
                else
                {
                    // A null placeholder takes the place of the missing catch method.
                    builder.Write("/*#, null#*/");
                }
                if (FinallyBlock != null)
                {
                    builder.Write("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    FinallyBlock.EmitTo(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.PopContext();
                }
                else
                {
                    // A null placeholder takes the place of the missing finally method.
                    builder.Write("/*#, null#*/");
                }

                builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                builder.RemoveChars(1).Write("/*#, null, null#*/)");
            }

            builder.Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
    } // end of class

} // end of namespace
