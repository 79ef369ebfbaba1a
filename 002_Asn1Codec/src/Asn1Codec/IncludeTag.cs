/*
 * Implements the mirorel:include element. The node constructor reads the include attributes into
 * one state object and can load the target page while parsing. Run and ExecuteScript load and
 * execute the target page for each request, and WriteTo emits code that rebuilds the element
 * through MIRORELIncludeKeyWord. A single per-instance cache holds both page objects keyed by
 * script name and file text keyed by combined path. When a language value is set, no script is
 * ever executed; that value only feeds GetLanguage and the generated code.
 */
namespace Asn1Codec {
    using System;
    using System.Collections;
    using MelmeTro;
    internal sealed class IncludeTag : ElementBase {
        /// <summary>
        /// Explicit interface members that forward to the public Run and WriteTo, so callers
        /// holding either type reach the same logic.
        /// </summary>
        void ElementBase.Execute(RequestContext scriptProcess) { this.Run(scriptProcess); }
        void ElementBase.Compile(CodeBuilder w) { this.WriteTo(w); }
        /// <summary>
        /// Null when built through the string constructor, so every use of node in getScript and
        /// WriteTo checks it first.
        /// </summary>
        private PathNode2 node;
        private ObjectHashtable cache = new ObjectHashtable();
        private SspiNameResolver.IncludeState state = new SspiNameResolver.IncludeState();

        /// <summary>
        /// Every attribute is read before the two checks below, so the checks see the final values
        /// whatever order the attributes come in.
        /// </summary>
        public IncludeTag(PathNode2 m) {
            state.O = null;
            state.kjj = null;
            node = m;
            IEnumerable attributes = node.owner.emptyText;
            state.kjj = attributes as string;

            ArrayListEnumerator iter = node.conditions.CreateCursor();
            var resolvelocal = false;
            while (iter.HasNext()) {
                var current = (SettingEntry)iter.Next();
                var key = current.GetKey();
                var value = current.GetValue();
                // The key part tested for "file" or "document" comes from GetPathPart, not from
                // the raw key. A later matching attribute replaces state.S, so the last one wins.
                if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 1023, 968).StartsWith("file")
                    || MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 121, 78).StartsWith("document")) {
                    state.S = new FormatParser(value, node);
                } else if (key.StartsWith("resolvelocal")) {
                    // resolvelocal only takes effect when the extracted value equals "true"; any
                    // other value leaves it off without an error.
                    if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 557, 538) == "true") {
                        resolvelocal = true;
                    }
                } else if (key.StartsWith("language")) {
                    state.O = value;
                }
                else
                {
                    // Any key outside the recognised prefixes stops construction. Prefix matching
                    // also accepts longer keys such as "languageX".
                    throw new SourceSyntaxException("mirorel:include", "Unknown attribute "
                            + key + ".", node);
                }
            }
            // A language value with no source, or with a source that renders as an empty string,
            // is rejected here instead of failing later.
            if (state.O != null && (state.S == null || state.S.ToString() == String.Empty)) {
                throw new SourceSyntaxException("mirorel:include", "The file to be included must be specified when language is set.", node);
            }
            // The target is loaded at parse time only when resolvelocal is on, no language is set
            // and a source exists. The call passes a null context and forceCompile true, and the
            // loaded page's root keyword becomes the parent node's tag.
            if (resolvelocal && state.O == null && state.S != null) {
                IMirorelPage page = getScript(null, state.S.ToString(), true);
                if (page != null) {
                    node.GetParent().tag = page.GetRootKeyWord();
                }
            }
        }

        public void Run(RequestContext scriptProcess) {
            if (state.O != null) {
                return;
            }

            // The executor is notified and the depth set from node.flags before ExecuteScript
            // runs.
            scriptProcess.NotifyExecutor();
            scriptProcess.SetDepth(node.flags);
            ExecuteScript(this, scriptProcess);
        }

        /// <summary>
        /// Static so generated code can pass in a rebuilt instance. It repeats the language check,
        /// so calling it directly without Run keeps the same rule.
        /// </summary>
        public static void ExecuteScript(IncludeTag inc, RequestContext scriptProcess) {

            // The include runs only when no language was set.
            if (inc.state.O != null) {
                return;
            }

            // The source is rendered against the current request, so the included name can differ
            // from one request to the next. Only the parse-time constructor call uses the raw
            // text.
            var result = inc.getScript(scriptProcess, inc.state.S.Render(scriptProcess), false);
            if (result != null) {
                // When V.E() returns more than 200, the include is refused with a
                // circular-reference error before anything is pushed.
                if (scriptProcess.output.V.E() > 200) {
                    throw new SourceSyntaxException("mirorel:include", "Unable to include file because scripts circular references.", inc.node);
                }

                // The push and the pop in the finally must stay paired; an exception in ExecMIROREL
                // would otherwise leave the depth counter raised and break later includes on the
                // same request.
                scriptProcess.output.V.K(result);
                try {
                    result.ExecMIROREL(scriptProcess);
                } finally {
                    scriptProcess.output.V.L();
                }
            }
        }

        public string GetLanguage() {
            string returnVal;

            returnVal = state.O;

            return returnVal;
        }

        /// <summary>
        /// Combines the working directory in state.kjj with the source text, using no request
        /// context. Convert.ToString turns a null source into an empty string.
        /// </summary>
        public string ReadContent() {

            string filename;
            String tmpFlieName = Utilities2.CombinePathWith((RequestContext)null, state.kjj, Convert.ToString(state.S));

            // The same cache object also holds IMirorelPage values keyed by script name; a name that
            // collides with a combined path here would fail the string cast.
            if (cache.ContainsKey(tmpFlieName)) {
                filename = (String) cache.Get(tmpFlieName);
            } else {
                string returnValue = null;
                try {
                    returnValue = Utilities2.ReadFileText(null, tmpFlieName);
                } catch (MIRORELException MIRORELEx) {
                    // Read failures are rethrown as syntax errors for this node, with the inner
                    // exception's text appended. Nothing is cached on failure, so the next call
                    // tries again.
                    throw new SourceSyntaxException("mirorel:include",
                        "Unable to read the file specified in include."
                        + MimeCodecException.GetExceptionText(MIRORELEx), node);
                }
                cache.Put(tmpFlieName, returnValue);
                filename = returnValue;
            }
            return filename;
        }

        // first arg can be null
        IMirorelPage getScript(RequestContext scriptProcess, string cname, bool forceCompile) {
            IMirorelPage sol = null;
            string originalName = cname;
            string pathName = cname;
            try {
                if (cache.ContainsKey(originalName)) {
                    return (IMirorelPage) cache.Get(originalName);
                }
                // A null or empty name skips all loading and returns null.
                if ((cname != null) && (cname != String.Empty)) {
                    var localcwd = state.kjj;
                    if (cname.StartsWith("compiled://")) {
                        cname = ByteConverter.SubstringFrom(cname, "compiled://".Length);
                    }
                    if (cname.IndexOf('~') != -1) {
                        // A '~' name is resolved against the application and also replaces
                        // pathName. Otherwise pathName keeps the caller's name while cname is
                        // combined with the working directory.
                        pathName = cname = Utilities2.ResolveAppPath(scriptProcess, cname);
                    } else if (localcwd != null) {
                        cname = Utilities2.CombinePathWith(scriptProcess, localcwd, cname);
                    }

                    string colLan = cname;
                    string colScheme = Utilities2.ToMirorelName(cname);

                    if (scriptProcess != null) {
                        // With a request context, the resolved file supplies both the name and the
                        // scheme, replacing the defaults computed just above.
                        ProfileEntry p = Utilities2.ResolveFile(scriptProcess, cname);
                        colScheme = p.Value;
                        colLan = p.Name;
                    }

                    if (forceCompile) {
                        // Parse-time loads use the working directory as the scheme in place of the
                        // value computed above.
                        colScheme = localcwd;
                    }

                    try {
                        var s = Utilities2.ResolveFullPath(cname);
                        if (Utilities2.IsEmpty(s)) {
                            s = cname;
                        }
                        // The compiled type key joins the package and class names derived from the
                        // full path, or from cname when the full path comes back empty.
                        var key = CodeBuilder.GetPackageName(s) + "." + CodeBuilder.GetClassName(s);

                        if (scriptProcess != null && scriptProcess.GetWriter().ResolveType(key, 5) != null) {
                            sol = scriptProcess.GetWriterFor(key);
                            if (sol != null)
                                CompiledPage.SetLocation(scriptProcess, sol, state.kjj, pathName);
                        }
                    } catch (MIRORELException) {
                    }

                    // If the script is still null, load it as a single resource.
                    if (sol == null) {
                        ScriptDocument z;
                        var reader = scriptProcess != null ? scriptProcess.ReadContent(colLan) : null;
                        // Text returned by the request is parsed directly. Otherwise, including
                        // when there is no request context, the document opens the script itself.
                        if (reader is string) {
                            z = new ScriptDocument((string) null);
                            z.Parse(colScheme, colLan, (string)reader, null, null);
                        } else {
                            z = new ScriptDocument(colLan, colScheme);
                            z.OpenScript();
                        }
                        sol = z;
                        if (node != null) {
                            // The loaded root is attached both ways, as a child of this node and
                            // with this node as its parent.
                            node.AppendChild(z.RootElement);
                            z.RootElement.SetParent(node);
                        }
                    }
                    if (sol != null) {
                        cache.Put(originalName, sol);
                        return sol;
                    }
                }
            } catch (Exception e) {
                // Every failure, including the ones raised above, is wrapped with the name at the
                // point of failure, which may already be the resolved path.
                throw new SourceSyntaxException("mirorel:include", "Could not include file " + cname + ". " + MimeCodecException.GetExceptionText(e), node);
            }

            return null;
        }

        /// <summary>
        /// Builds an element with no syntax node. The source parser gets a null node, and a null
        /// name leaves state.S unset.
        /// </summary>
        public IncludeTag(string n, string l, string w) {
            state.O = null;
            state.kjj = null;
            if (n != null) {
                state.S = new FormatParser(n, (PathNode2)null);
            }
            state.O = l;
            state.kjj = w;
        }

        public void WriteTo(CodeBuilder w) {
            // Only DefaultCodeBuilder can emit this element; any other builder reports it as
            // unsupported.
            if (w is DefaultCodeBuilder) {
                WriteTo((DefaultCodeBuilder) w);
            } else {
                w.ThrowUnsupported("mirorel:include");
            }
        }

        private void WriteTo(DefaultCodeBuilder m) {
            if (node != null) {
                m.WriteCommentFor(node).NewLine();
            }
            m.Write("MIRORELIncludeKeyWord").Write(".Exec(");
            // The constructor arguments follow the order of the string constructor: source,
            // language, then the literal "getWorkingDirectory()" as the directory.
            m.WriteConstructorCall("MIRORELIncludeKeyWord", new object[] { state.S, state.O, "getWorkingDirectory()" }).Write(", ");
            m.WriteContextVariable().Write(")").EndStatement();
        }

    }
}
