namespace Asn1Codec {
    using System;
    using MelmeTro;

    /// <summary>
    /// The mirorel:script keyword: the root keyword of every script and the base of the compiled
    /// pages (*.rst, *.rsd, *.rsc). A compiled page overrides Exec; a script read from source runs
    /// the keywords under its node; a nested script block (method="get", "post", ...) runs its
    /// body only when the request's HTTP method is one of the block's methods.
    /// </summary>
    internal partial class KeywordBase : ElementBase {
        protected internal PathNode2 element;
        protected internal string method;
        protected internal string language;
        protected internal string source;
        protected internal string inputMask;

        private ContextAction body;
        private ErrorHandler onError;
        private ContextAction onFinally;

        private string directory;
        private string path;
        private OperationInfo info;
        private CacheKeyword cache;
        private ElementBase restriction;

        /// <summary>
        /// Builds the keyword from a parsed mirorel:script node; method and language come from
        /// its attributes.
        /// </summary>
        public KeywordBase(PathNode2 node) {
            element = node;
            ArrayListEnumerator attributes = node.conditions.CreateCursor();
            while (attributes.HasNext()) {
                SettingEntry attribute = (SettingEntry)attributes.Next();
                string name = attribute.GetKey();
                if (ByteConverter.EqualsOrdinalIgnoreCase(name, "method")) {
                    method = attribute.GetValue();
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "language")) {
                    language = attribute.GetValue();
                }
            }
        }

        /// <summary>
        /// Compiled form: the attributes of mirorel:script as the code generator wrote them.
        /// </summary>
        public KeywordBase(string method, string language, string source, string inputMask) {
            this.method = method;
            this.language = language;
            this.source = source;
            this.inputMask = inputMask;
        }

        /// <summary>
        /// Compiled form of a nested script block: body runs when the method matches, onError may
        /// handle a MIRORELException raised by the body, onFinally runs after the body in any case.
        /// </summary>
        public KeywordBase(string method, string language, string source, string inputMask, ContextAction body, ErrorHandler onError, ContextAction onFinally)
            : this(method, language, source, inputMask) {
            this.body = body;
            this.onError = onError;
            this.onFinally = onFinally;
        }

        /// <summary>
        /// Runs the keyword when the request's method is accepted: the restriction first, then the
        /// body, with the error handler and the finally action around it.
        /// </summary>
        public static void B(KeywordBase keyword, RequestContext context) {
            if (!keyword.AcceptsMethod(context)) {
                return;
            }
            if (keyword.restriction != null) {
                // A page's allow directive (top level): the page runs only for an authorized request;
                // the check answers the others (401/403).
                RestrictKeyword allow = keyword.restriction as RestrictKeyword;
                if (allow != null && allow.Mode == RestrictKeyword.TopLevel) {
                    if (!allow.IsDenied(context)) {
                        return;
                    }
                } else {
                    keyword.restriction.Execute(context);
                }
            }
            // A request for the info (@infocon, @info) is answered with the script's mirorel:info; the body does not run.
            if (context.output.Format == "info" && keyword.GetInfo() != null) {
                keyword.GetInfo().WriteResponse(context);
                return;
            }
            // Otherwise the info gives the script's inputs their defaults and required checks, as
            // an operation's info does (OperationInvoker): the info item is read after the inputs given.
            if (keyword.GetInfo() != null) {
                FeedElement input = context.GetOrAddItem("_input");
                input.RemoveChild(keyword.GetInfo().BuildInfoItem(input, context));
            }
            try {
                keyword.Exec(context);
            } catch (MIRORELException ex) {
                if (keyword.onError == null || !keyword.onError(ex, context)) {
                    throw;
                }
            } finally {
                if (keyword.onFinally != null) {
                    keyword.onFinally(context);
                }
            }
        }

        /// <summary>
        /// The page body. A compiled page overrides it; otherwise the compiled delegate or the
        /// keywords under the script node run.
        /// </summary>
        protected internal virtual void Exec(RequestContext context) {
            if (body != null) {
                body(context);
                return;
            }
            if (element == null) {
                return;
            }
            ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
            while (cursor.HasNext()) {
                ElementBase child = (ElementBase)((PathNode2)cursor.Next()).tag;
                if (child != null) {
                    child.Execute(context);
                    // A mirorel:cache that served the output from its cache ends the script here.
                    if (child is CacheKeyword && ((CacheKeyword)child).HasCompleted()) {
                        return;
                    }
                }
            }
        }

        public void Execute(RequestContext context) {
            B(this, context);
        }

        public void Compile(CodeBuilder builder) {
            if (!(builder is DefaultCodeBuilder)) {
                builder.ThrowUnsupported("mirorel:script");
                return;
            }
            DefaultCodeBuilder code = (DefaultCodeBuilder)builder;
            code.Write("KeywordBase.B(new KeywordBase(" + Quote(method) + ", " + Quote(language) + ", null, \"*\", delegate(RequestContext ");
            code.WriteContextVariable().Write(") {").NewLine().Indent();
            ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
            while (cursor.HasNext()) {
                ElementBase child = (ElementBase)((PathNode2)cursor.Next()).tag;
                if (child != null) {
                    child.Compile(builder);
                }
            }
            code.Outdent().Write("}, null, null), ");
            code.WriteContextVariable().Write(")").EndStatement();
        }

        private static string Quote(string value) {
            return value == null ? "null" : "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// True when the block names no method, or "*", or the request's method is in its
        /// comma-separated list.
        /// </summary>
        protected internal bool AcceptsMethod(RequestContext context) {
            if (method == null || method.Trim() == "*") {
                return true;
            }
            // The runtime keeps the request's method (X-HTTP-Method or @x-http-method applied) on the request's own meta item.
            FeedElement meta = context.GetCurrentItem();
            string requestMethod = meta == null ? null : meta.GetValue("data:httpmethod");
            if (string.IsNullOrEmpty(requestMethod)) {
                requestMethod = "GET";
            }
            foreach (string name in method.Split(',')) {
                if (ByteConverter.EqualsOrdinalIgnoreCase(name.Trim(), requestMethod)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Directory of the script, which relative includes and calls resolve against.</summary>
        public string GetScriptPath() {
            return directory;
        }

        /// <summary>Full path of the script file.</summary>
        public string GetScriptName() {
            return path;
        }

        public string U() {
            return path;
        }

        public void SetDirectory(string directory) {
            this.directory = directory;
        }

        public void SetPath(string path) {
            this.path = path;
            // The page's allow directive was made in its constructor, before the page knew its name.
            RestrictKeyword allow = restriction as RestrictKeyword;
            if (allow != null) {
                allow.SetScriptName(path);
            }
        }

        /// <summary>
        /// The info of the page, or of the mirorel:info keyword directly under the script node or under
        /// a mirorel:script element there (the form of the resource scripts the admin pages write).
        /// </summary>
        public OperationInfo GetInfo() {
            if (info == null && element != null) {
                ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
                while (info == null && cursor.HasNext()) {
                    object tag = ((PathNode2)cursor.Next()).tag;
                    if (tag is InfoKeywordExecutor) {
                        info = ((InfoKeywordExecutor)tag).GetResult();
                    } else if (tag is KeywordBase) {
                        info = ((KeywordBase)tag).GetInfo();
                    }
                }
                // The methods of a script are those of its nested script blocks (method="get", ...),
                // as a compiled page has them set.
                if (info != null && string.IsNullOrEmpty(info.GetMethods())) {
                    string methods = "";
                    cursor = element.GetDescendants().CreateCursor();
                    while (cursor.HasNext()) {
                        KeywordBase block = ((PathNode2)cursor.Next()).tag as KeywordBase;
                        if (block != null && !string.IsNullOrEmpty(block.method)) {
                            methods = methods.Length == 0 ? block.method : methods + ", " + block.method;
                        }
                    }
                    info.SetMethods(methods);
                }
            }
            return info;
        }

        public OperationInfo x() {
            return info;
        }

        public void SetInfo(OperationInfo info) {
            this.info = info;
        }

        /// <summary>The mirorel:cache keyword directly under the script node, if there is one.</summary>
        public CacheKeyword GetCache() {
            if (cache == null && element != null) {
                ArrayListEnumerator cursor = element.GetDescendants().CreateCursor();
                while (cache == null && cursor.HasNext()) {
                    cache = ((PathNode2)cursor.Next()).tag as CacheKeyword;
                }
            }
            return cache;
        }

        public void XV(ElementBase restriction) {
            this.restriction = restriction;
        }
    }
}
