/*
 * Implements the mirorel:render keyword, which runs another script or template in a child context
 * and decides where its output goes. An instance is configured either from a tag node's keyword
 * parameters or from the programmatic constructor, and IV collects mirorel:catch and
 * mirorel:finally children. Is hands off to the static f. That method loads the script through
 * LoadScript, picks the output (a saveas file, a memory buffer or the caller's own output), wires
 * input and output items into the child context and runs it. It then applies catch handling
 * through w and the finally part through the instance f. Ih emits equivalent generated code
 * instead of running anything.
 */
using System;
using System.IO;

namespace kwo170n
{
    internal sealed class nEQ : uH, Zk, iu
    {
        /// <summary>
        /// The tag node this keyword was built from. It is null when the programmatic constructor
        /// is used, and errors are then raised with a null node.
        /// </summary>
        private vj tag;
        /// <summary>
        /// Expression for the template path. For the node constructor to succeed, either this or
        /// options.R must be set.
        /// </summary>
        private nkH template;
        /// <summary>
        /// Expression from the to parameter. It names the field that receives buffered output.
        /// </summary>
        private nkH target;
        /// <summary>
        /// The single mirorel:finally child, set by IV. A second one is rejected.
        /// </summary>
        internal nkO Q;
        /// <summary>
        /// Merged into the child's "_input" before any in items. LoadScript's CO.V call also
        /// receives it while parsing the template path.
        /// </summary>
        private IFeedElement inputItem;
        /// <summary>
        /// When false, LoadScript replaces the working directory with one taken from the resolved
        /// template path.
        /// </summary>
        private bool runLocal;
        private Za finallyHandler;
        private EQp.W options;

        public nEQ(vj node)
        {
            this.template = null;
            this.options.R = null;
            this.options.J = null;
            this.Q = null;
            this.options.G = new p();
            this.options.I = null;
            this.options.v = null;
            // A new item is created per instance, so values placed in it are not shared between
            // render keywords.
            this.inputItem = new IFeedElement("mirorel:render input item");
            this.options.b = null;
            this.options.Q = null;
            this.runLocal = true;
            this.finallyHandler = null;
            this.options.X = null;
            this.tag = node;
            // The working directory comes from the node's bfd.bgg. A non-string value leaves
            // options.Q null, and LoadScript then skips joining paths with it.
            object workingDirectory = this.tag.bfd.bgg;
            this.options.Q = workingDirectory as string;
            this.options.G = new p();
            // Every keyword parameter on the node is consumed here. Any name not matched below
            // aborts construction.
            a parameters = (a)node.B.GetItemIterator();
            while (parameters.l())
            {
                vH parameter = (vH)parameters.A();
                string name = parameter.K() as string;
                object value = parameter.C();
                if (Ek.p(name, "templatedata"))
                {
                    this.options.R = new nkH((string)value, this.tag);
                }
                else if (Ek.p(name, "in") || Ek.p(name, "input"))
                {
                    this.options.F = new nkH((string)value, this.tag);
                }
                else if (Ek.p(name, "out") || Ek.p(name, "output"))
                {
                    this.options.h = new nkH((string)value, this.tag);
                }
                else if (Ek.p(name, "to"))
                {
                    this.target = new nkH(value as string, this.tag);
                }
                else if (Ek.p(name, "saveas"))
                {
                    this.options.J = new nkH((string)value, this.tag);
                }
                else if (Fwa.K<string, string>(name, "runlocal", 'Ŗ', 277))
                {
                    // runlocal is true only when the value, passed through Http2ConnectionState.T,
                    // equals "true" or "1". Any other value turns local running off.
                    this.runLocal = StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(value as string, 262, 'ġ'), "true", 592, 618) || StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(value as string, 188, '\u009B'), "1", 610, 600);
                }
                else if (Ek.p(name, "onerror"))
                {
                    this.options.b = (string)value;
                }
                else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(name, 440, 'Ɵ'), "template", '\u0083', 192))
                {
                    this.template = new nkH(value as string, this.tag);
                }
                else
                {
                    // An unknown name stops construction rather than being ignored, so a
                    // misspelled parameter is reported with its name.
                    throw new uQ("mirorel:render", RvB.J<string, string, string>("Unknown keyword parameter ", name, ".", '\r', 59), this.tag);
                }
            }
            // A render needs a script source. When both template and templatedata are given,
            // LoadScript uses templatedata.
            if (this.template == null && this.options.R == null)
            {
                throw new uQ("mirorel:render", "The parameter template must be specified.", this.tag);
            }
            // options.I holds the message IV records for a disallowed child. When it is set, that
            // message is raised here as the error.
            if (this.options.I != null)
            {
                throw new uQ("mirorel:render", this.options.I, this.tag);
            }
        }

        public void Is(nnH context)
        {
            // The context's T and yh are called with the tag's bfc before the shared run path. Is
            // therefore needs a keyword built from a node, because tag is null otherwise.
            context.T();
            context.yh(this.tag.bfc);
            f(this, context);
        }

        /// <summary>
        /// Drives one render. The nested try blocks make sure four things happen in this order
        /// whether or not the script fails: the cnr entry is removed, the finally part runs, any
        /// pending error is rethrown and any output created here is closed.
        /// </summary>
        public static void f(nEQ keyword, nnH context)
        {
            nnH renderContext = null;
            Eg output = null;
            try
            {
                nkQ script = keyword.LoadScript(context);
                // cnr tracks the scripts being rendered. The render is refused once x() exceeds
                // 200, and this check happens before this render adds its own entry with y. The
                // matching C call sits in the finally around the script run.
                if (context.cty.cnr.x() > 200)
                {
                    throw new uQ("mirorel:render", "Unable to render template because scripts circular references.", keyword.tag);
                }
                context.cty.cnr.y(script.Rl());
                // saveas takes precedence over to and onerror. Output goes to a new file at the
                // path resolved against the working directory. Any to target is then ignored,
                // because the output is not an Ev.
                if (keyword.options.J != null)
                {
                    string path = CO.E(context, keyword.options.Q, keyword.options.J.v(context));
                    try
                    {
                        output = new ET(path);
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new uQ("mirorel:render", RvB.J<string, string, string>("Unable to render template because: ", EYR.T<Exception>(ex, 1020, 'Μ'), ".", '͜', 874), keyword.tag);
                    }
                    renderContext = context.P((iu)keyword, (Eg)null, output) as nnH;
                }
                else
                {
                    // This condition is equivalent to target != null, or onerror matching "clear".
                    // In those cases output is buffered in an Ev and reaches the caller only after
                    // the script ends normally. Otherwise the child writes straight to the
                    // caller's bC() output. Example: with no to and onerror="clear", a script that
                    // fails part-way leaves the caller's output untouched.
                    if (!(keyword.target == null && (keyword.options.b == null || !StringTools.Fg(keyword.options.b, "clear"))))
                    {
                        output = new Ev();
                        renderContext = context.P((iu)keyword, (Eg)null, output) as nnH;
                    }
                    else
                    {
                        renderContext = context.P((iu)keyword, (Eg)null, context.bC()) as nnH;
                    }
                }
                // The child shares the caller's cty and h, so nested renders see the cnr entries
                // added above.
                renderContext.cty = context.cty;
                renderContext.h = context.h;
                IFeedElement input = renderContext.yk("_input") as IFeedElement;
                // The keyword's own input item is merged first, then each in item in list order.
                input.RU(keyword.inputItem);
                if (keyword.options.F != null)
                {
                    // The in value is evaluated in the caller's context and turned into a list of
                    // item names. Each named item must already exist there, and a missing one
                    // stops the render.
                    p names = (p)CO.Ug(StringTools.KI(keyword.options.F.v(context)), null);
                    for (int index = 0; index < names.R(); index++)
                    {
                        IFeedElement item = (IFeedElement)context.ys((string)names.e(index));
                        if (item == null)
                        {
                            throw new uQ("mirorel:render", RvB.J<string, string, string>("Item ", (string)names.e(index), " used as an input item does not exist.", 'ʗ', 673), keyword.tag);
                        }
                        input.RU(item);
                    }
                }
                if (keyword.options.h != null)
                {
                    // For each out name, the caller's item from yy is registered in the child's
                    // ctz under that item's b name.
                    p names = (p)CO.Ug(StringTools.KI(keyword.options.h.v(context)), null);
                    for (int index = 0; index < names.R(); index++)
                    {
                        IFeedElement item = (IFeedElement)context.yy((string)names.e(index));
                        renderContext.ctz.R(item.b, item);
                    }
                }
                try
                {
                    try
                    {
                        script.Ro(renderContext);
                        // Only a buffered Ev output is handled afterwards. A saveas file was
                        // written directly, and the caller's own output needs nothing more.
                        if (output is Ev)
                        {
                            byte[] data = (byte[])(object)((Ev)output).f();
                            try
                            {
                                // A null or empty buffer writes nothing, so a to field is left
                                // unchanged.
                                if (data != null && data.Length > 0)
                                {
                                    // Without to, the buffered bytes reach the caller's output
                                    // only here, after the script has succeeded.
                                    if (keyword.target == null)
                                    {
                                        context.bC().c(data);
                                    }
                                    else
                                    {
                                        string targetName = keyword.target.v(context);
                                        // A to value with a dot is read as item.field. For
                                        // example, "order.total" gives dot 5, the item "order"
                                        // from yy and the field "total". With no dot, or with a
                                        // dot at index 0 as in ".x", the whole text is a field
                                        // name on the current item from bm().
                                        int dot = StringIndexOfProxy.V<string>(targetName, '.', 'Ț', 599);
                                        IFeedElement targetItem = null;
                                        if (dot > 0)
                                        {
                                            targetItem = context.yy(Ek.M(targetName, 0, dot)) as IFeedElement;
                                            targetName = Ek.n(targetName, dot + 1);
                                        }
                                        else
                                        {
                                            targetItem = context.bm() as IFeedElement;
                                        }
                                        targetItem.xo(targetName, Su.ho(data));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while storing the result, such as a missing target
                                // item, is rewrapped as a render error on this keyword's tag.
                                throw new uQ("mirorel:render", vk.L(ex), keyword.tag);
                            }
                        }
                    }
                    catch (uB)
                    {
                    }
                    catch (ua ex)
                    {
                        // A uB ends the script silently. A ua goes to the catch handling in w. If
                        // nothing catches it, or if a handler throws (which leaves handled false),
                        // the original error is stored in options.v and thrown after the finally
                        // part.
                        bool handled = false;
                        try
                        {
                            handled = keyword.w(ex, context);
                        }
                        catch (ua handlerError)
                        {
                            keyword.options.v = handlerError;
                        }
                        if (!handled)
                        {
                            keyword.options.v = ex;
                        }
                    }
                }
                finally
                {
                    // Removes the entry that was added to cnr before rendering.
                    context.cty.cnr.C();
                    try
                    {
                        // The finally part runs even when no handler caught the error. The pending
                        // error is thrown only after it.
                        keyword.f(context);
                    }
                    finally
                    {
                        if (keyword.options.v != null)
                        {
                            // options.v is cleared before the throw so the same keyword instance
                            // starts its next run without a stale error. A throw here also
                            // replaces any exception raised by the finally part.
                            ua pending = keyword.options.v;
                            keyword.options.v = null;
                            throw pending;
                        }
                    }
                }
            }
            finally
            {
                // Only outputs created by this method are closed. When the child wrote to the
                // caller's bC(), output stays null and that stream is left open. An IOException on
                // close is ignored.
                if (output != null)
                {
                    try
                    {
                        output.I();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// A delegate finally handler takes the place of an mirorel:finally child; only one of them
        /// runs.
        /// </summary>
        protected internal void f(nnH context)
        {
            if (this.finallyHandler != null)
            {
                this.finallyHandler.Invoke(context);
            }
            else
            {
                // Q is null when no mirorel:finally child was added, and then nothing runs.
                if (this.Q != null)
                {
                    this.Q.Is(context);
                }
            }
        }

        /// <summary>
        /// X, the catch delegate from the programmatic constructor, replaces the catch children
        /// entirely. Otherwise each ZR in G is given the error with a, run with Is, and asked with
        /// r whether it caught the error. The first one that did ends the loop, and later handlers
        /// do not run. An empty list returns false.
        /// </summary>
        protected internal bool w(ua error, nnH context)
        {
            bool handled;
            if (this.options.X != null)
            {
                handled = this.options.X.Invoke(error, context);
            }
            else
            {
                handled = false;
                for (int index = 0; index < this.options.G.R(); index++)
                {
                    ZR handler = (ZR)this.options.G.e(index);
                    handler.a(error);
                    handler.Is(context);
                    if (handler.r())
                    {
                        handled = true;
                        break;
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// Builds the script to run. Inline templatedata always becomes an nkB loaded from the data
        /// string. A template path is first normalised through the prefix, CO.V, ~ and
        /// working-directory steps. It is then opened as an EwS template, or else tried as a
        /// compiled script before falling back to an nkB script.
        /// </summary>
        private nkQ LoadScript(nnH context)
        {
            object script = null;
            if (this.options.R != null)
            {
                string data = this.options.R.v(context);
                script = new nkB((string)null);
                ((nkB)script).j(this.options.Q, null, data, null, null);
            }
            else
            {
                string workingDirectory = this.options.Q;
                string path = this.template.v(context);
                bool isTemplate = false;
                if (Fwa.K<string, string>(path, "template://", 'Ƥ', 487))
                {
                    isTemplate = true;
                    path = Ek.n(path, aR.h<string>("template://", 'Õ', '°'));
                }
                if (Fwa.K<string, string>(path, "compiled://", 'ư', 499))
                {
                    path = Ek.n(path, aR.h<string>("compiled://", 'Ɗ', 'ǯ'));
                }
                // CO.V fills parts from the path and inputItem. Only parts[0] is used afterwards,
                // as the path.
                string[] parts = new string[2];
                CO.V(path, this.inputItem, parts);
                path = parts[0];
                // A path matching .xlsx is handled as a template even without the prefix.
                if (!isTemplate && path != null && FRC.F<string, string>(path, ".xlsx", 254, 196))
                {
                    isTemplate = true;
                }
                if (StringIndexOfProxy.V<string>(path, '~', 'ȷ', 634) != -1)
                {
                    path = CO.UV(context, path);
                }
                if (workingDirectory != null)
                {
                    path = CO.E(context, workingDirectory, path);
                }
                // With runLocal off, the script's working directory is taken from its own resolved
                // path rather than from the caller.
                if (!this.runLocal)
                {
                    workingDirectory = CO.bh(path);
                }
                if (isTemplate)
                {
                    script = new EwS(path, workingDirectory);
                    ((EwS)script).y();
                }
                else
                {
                    // In the compiled lookup, the key is the SD and SA parts of the class name
                    // joined by a dot. A ua during the lookup is ignored and leaves script null,
                    // so the path is then loaded as an nkB script.
                    try
                    {
                        string className = CO.bW(path);
                        // When CO.m holds for the name from bW, the whole path serves as the class
                        // name.
                        if (CO.m(className))
                        {
                            className = path;
                        }
                        string key = RvB.J<string, string, string>(Cp.SD(className), ".", Cp.SA(className), '´', 130);
                        // A non-null result from ex with 5 means a script exists under the key. It
                        // is fetched with yU and set up by nEn.a with the working directory and
                        // path.
                        if (context.O().ex(key, 5) != null)
                        {
                            script = context.yU(key);
                            nEn.a(context, script as nkQ, workingDirectory, path);
                        }
                    }
                    catch (ua)
                    {
                    }
                    if (script == null)
                    {
                        script = new nkB(path, workingDirectory);
                        ((nkB)script).a();
                    }
                }
            }
            return script as nkQ;
        }

        /// <summary>
        /// Only mirorel:catch and a single mirorel:finally may be nested here; other children are recorded
        /// and rejected by the constructor.
        /// </summary>
        public void IV(vj child)
        {
            // Catch children are appended in the order they arrive, which is the order w tries
            // them. Each accepted child is also handed to the tag's FR.
            if (child.t is ZR)
            {
                this.tag.FR(child);
                this.options.G.l(child.t);
            }
            else
            {
                if (child.t is nkO)
                {
                    if (this.Q == null)
                    {
                        this.Q = (nkO)child.t;
                    }
                    else
                    {
                        // A second finally is rejected immediately. Other disallowed children are
                        // only recorded in options.I.
                        throw new uQ("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", this.tag);
                    }
                    this.tag.FR(child);
                }
                else
                {
                    this.options.I = "Only mirorel:catch or mirorel:finally may be used within mirorel:render.";
                }
            }
        }

        public void lq(nnH context, IFeedElement item)
        {
        }

        /// <summary>
        /// Builds the keyword from plain strings, with every expression created without a node.
        /// Unlike the node constructor, it does not check that template or templateData is given
        /// and does not validate parameter names. catchHandler and finallyHandler take the place of
        /// catch and finally children.
        /// </summary>
        public nEQ(string template, string templateData, string input, string output, string to, string saveAs, string onError, bool runLocal, string workingDirectory, ZQ catchHandler, Za finallyHandler)
        {
            this.template = null;
            this.options.R = null;
            this.options.J = null;
            this.Q = null;
            this.options.G = new p();
            this.options.I = null;
            this.options.v = null;
            this.inputItem = new IFeedElement("mirorel:render input item");
            this.options.b = null;
            this.options.Q = null;
            this.runLocal = true;
            this.finallyHandler = null;
            this.options.X = null;
            this.options.X = catchHandler;
            this.finallyHandler = finallyHandler;
            if (template != null)
            {
                this.template = new nkH(template, (vj)null);
            }
            if (templateData != null)
            {
                this.options.R = new nkH(templateData, (vj)null);
            }
            if (input != null)
            {
                this.options.F = new nkH(input, (vj)null);
            }
            if (output != null)
            {
                this.options.h = new nkH(output, (vj)null);
            }
            if (to != null)
            {
                this.target = new nkH(to, (vj)null);
            }
            if (saveAs != null)
            {
                this.options.J = new nkH(saveAs, (vj)null);
            }
            this.options.b = onError;
            this.runLocal = runLocal;
            this.options.Q = workingDirectory;
        }

        /// <summary>
        /// Only a CT writer gets full generated code. Any other Cp writer receives just the keyword
        /// name through SR.
        /// </summary>
        public void Ih(Cp writer)
        {
            if (writer is CT)
            {
                this.GenerateCode((CT)writer);
            }
            else
            {
                writer.SR("mirorel:render");
            }
        }

        /// <summary>
        /// Emits a MIRORELRenderKeyWord.Exec call. Its nine leading arguments follow the
        /// programmatic constructor's parameter order, and the working directory comes from a
        /// getWorkingDirectory() call in the emitted code. Catch children and the finally child
        /// become execCatches and execFinally method bodies. A missing part is replaced by a null
        /// placeholder so the argument list keeps its shape.
        /// </summary>
        private void GenerateCode(CT writer)
        {
            if (this.tag != null)
            {
                writer.v(this.tag).w();
            }
            writer.S("MIRORELRenderKeyWord.Exec(");
            object[] arguments = new object[9];
            arguments[0] = this.template;
            arguments[1] = this.options.R;
            arguments[2] = this.options.F;
            arguments[3] = this.options.h;
            arguments[4] = this.target;
            arguments[5] = this.options.J;
            arguments[6] = this.options.b;
            arguments[7] = this.runLocal;
            arguments[8] = "getWorkingDirectory()";
            writer.L("MIRORELRenderKeyWord", arguments);
            if (this.Q != null || this.options.G.R() > 0)
            {
                writer.X(1).S("/*@*/) {/*@*/").w().a();
                if (this.options.G.R() > 0)
                {
                    // execCatches declares caughtEx as false, lets each ZR write its own code in
                    // list order, and returns caughtEx. The names obtained from N are passed to L
                    // once the method is closed.
                    writer.S(RvB.J<string, string, string>("/*@*/protected boolean execCatches/*@*//*#, delegate#*/(MIRORELException ", writer.N("exr"), ", MIRORELIntContext ", '͆', 880)).S(writer.f()).S(") throws MIRORELException {").w().a();
                    writer.S("boolean ").S(writer.N("caughtEx")).S(" = false").O();
                    for (int index = 0; index < this.options.G.R(); index++)
                    {
                        ZR handler = (ZR)this.options.G.e(index);
                        handler.Ih(writer);
                    }
                    writer.S("return ").S(writer.y("caughtEx")).O();
                    writer.B().S("}").w();
                    ((Cp)writer).L("caughtEx");
                    ((Cp)writer).L("exr");
                    writer.i();
                }
                else
                {
                    writer.S("/*#, null#*/");
                }
                if (this.Q != null)
                {
                    writer.S("/*@*/protected void execFinally/*@*//*#, delegate#*/(MIRORELIntContext ").S(writer.f()).S(") throws MIRORELException {").w().a();
                    this.Q.Ih(writer);
                    writer.B().S("}").w();
                    writer.i();
                }
                else
                {
                    writer.S("/*#, null#*/");
                }
                writer.B().S("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                // With neither catches nor finally, both null placeholders are written at once.
                writer.X(1).S("/*#, null, null#*/)");
            }
            writer.S(", ");
            writer.N().S(")").O();
        }

        internal static FileAttributes i<T0>(T0 path, int key, int seed) where T0 : class
        {
            FileAttributes attributes = (FileAttributes)0;
            if (((key ^ seed) - 73) == 0)
            {
                attributes = File.GetAttributes((string)(object)path);
            }
            Mj.Du[67] = (byte)((Mj.Du[67] - seed) & 46);
            return attributes;
        }
    }
}
