/*
 * Two XML keyword classes handle include tags. CompiledIncludeTag copies a file's raw bytes into
 * the request's input stream at request time. IncludeTag turns another script into a Handler and
 * runs it. That Handler comes from a compiled component when the filter chain reports one, and
 * otherwise from parsing the script; it is cached per tag. Both constructors turn the
 * file/document attribute into a FormatTemplate and reject unknown attributes. Both Emit methods
 * flush settings and set the status code from the element depth before delegating to a static
 * worker. Both Generate methods only support DefaultCodeBuilder.
 */
using System;
using EvdeFen.MySQL;

/// <summary>
///   This class implements the include tag.
/// </summary>
namespace SqlFunctions
{
    sealed class CompiledIncludeTag : KeywordBase
    {
        /// <summary>
        /// Each attribute whose lowercased local name starts with "file" or "document" replaces
        /// fileTemplate, so the last one wins. Any other attribute throws at once. With no
        /// attributes, fileTemplate stays null.
        /// </summary>
        public CompiledIncludeTag(XmlElementNode node)
        {
            element = node;
            directory = element.Document.bnl;

            ListEnumerator vLIterator =  element.Attributes.S();
            while (vLIterator.HasMore())
            {
                XmlAttributeNode wKeyWord = (XmlAttributeNode) vLIterator.NextItem() ;
                string name = wKeyWord.GetLocalName();
                string sValue = wKeyWord.GetValue();

                // This is a case-insensitive prefix test, so "File", "filename" and "documentPath"
                // all count as the source attribute.
                if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
                {
                    fileTemplate = new FormatTemplate(sValue, element);
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:includec",
                      "Unknown attribute " + name + ".", element);
                }
            }
        }

        public void Emit(RequestContext context)
        {
            // Settings are flushed and the status code set before any file bytes are written.
            context.FlushSettings();
            context.SetStatusCode(element.Depth);

            InlineIncludedFile(this, context);
        }

        public static void InlineIncludedFile(CompiledIncludeTag tag, RequestContext context)
        {
            // With no input stream the method returns before evaluating the template, so nothing
            // is read or written.
            StreamWrapper iWriter = context.GetInputStream();

            if (iWriter == null)
            {
                return;
            }

            String filename = tag.fileTemplate.Evaluate(context);
            StreamWrapper fIn = null;

            try
            {
                // A null or empty evaluated filename is skipped silently rather than treated as an
                // error.
                if ((filename != null) && (!(filename.Equals(""))))
                {
                    String baseDirectory = tag.directory;

                    // A '~' anywhere in the name sends it through ResolvePath and ignores the
                    // document directory. Otherwise it is resolved against that directory, or used
                    // unchanged when the directory is null.
                    if (filename.IndexOf('~') != -1)
                    {
                        filename = StringHelpers2.ResolvePath(context, filename);
                    }
                    else if (baseDirectory != null)
                    {
                        filename = StringHelpers2.ResolveRelativePath(context, baseDirectory, filename);
                    }
                    try
                    {
                        fIn = (StreamWrapper) new FileServiceRouter(context).OpenRead(filename, "r", false);
                        byte[] inbuff = new byte[DEFAULT_BUFFER_SIZE];
                        int len;

                        // The file is copied in chunks of at most 10240 bytes, stopping at the
                        // first count of zero or less. For example, a 25000-byte file gives reads
                        // of 10240, 10240 and 4520.
                        while ((len = fIn.ReadRange(inbuff, 0, DEFAULT_BUFFER_SIZE))
                            > 0)
                        {
                            // Only the first len bytes are converted, so leftover bytes from an
                            // earlier, larger read are never written.
                            iWriter.Write(ByteConverter.k(inbuff, 0, len));
                        }
                    }
                    finally
                    {
                        try
                        {
                            // Close failures are swallowed, so they neither mask an exception from
                            // the copy nor fail an include that finished copying.
                            if (fIn != null)
                            {
                                fIn.Close();
                            }
                        }
                        catch (Exception) {};
                    }
                }
            }
            catch(Exception ex)
            {
                // Every failure, including a failed open, is rewrapped with the filename and the
                // tag's element for location reporting.
                throw new LocatedMirorelException("mirorel:includec",
                  "Could not include file " + filename + ". " + ErrorFormatter.k(ex), tag.element);
            }
        }



        /// <summary>
        ///   Translator method. Translates
        ///   this tag object into generated code.
        /// </summary>
        /// <param name="baseTag"> The translator which is to receive the translated generated code.</param>
        public void Generate(CodeBuilderBase baseTag)
        {
            // Any builder other than DefaultCodeBuilder is rejected through ThrowNotSupported.
            if (baseTag is DefaultCodeBuilder)
            {
                GenerateDefault((DefaultCodeBuilder) baseTag);
            }
            else
            {
                baseTag.ThrowNotSupported("mirorel:includec");
            }
        }

        private void GenerateDefault(DefaultCodeBuilder builder)
        {
            if (element != null)
            {
                builder.WriteDescription(element).NewLine();
            }
            // The generated statement calls Exec on MIRORELIncludecKeyWord. Its arguments are a
            // constructor call built from the file template and getWorkingDirectory(), followed by
            // the context.
            builder.Write("MIRORELIncludecKeyWord").Write(".Exec(");
            builder.WriteConstructorCall("MIRORELIncludecKeyWord", fileTemplate, "getWorkingDirectory()")
               .Write(", ").WriteContext().Write(")").EndStatement();
        }

        private const int DEFAULT_BUFFER_SIZE = 10240;

        private XmlElementNode element;
        private FormatTemplate fileTemplate;
        private string directory = null;
    }

    sealed class IncludeTag : KeywordBase
    {
        private const int MAX_STACK_SIZE = 200;

        private XmlElementNode element;
        private FormatTemplate fileTemplate;
        /// <summary>
        /// The cache lives as long as the tag and holds two kinds of values. ReadText stores
        /// strings keyed by resolved path, and LoadHandler stores Handlers keyed by the name it was
        /// given.
        /// </summary>
        private ExtraInfoMap cache = new ExtraInfoMap();
        private string language = null;
        private string documentDirectory = null;

        public IncludeTag(XmlElementNode node)
        {
            element = node;

            documentDirectory = element.Document.bnl;

            ListEnumerator vLIterator = element.Attributes.S();
            bool resolveLocal_1_0 = false;
            while (vLIterator.HasMore())
            {
                XmlAttributeNode wKeyWord = (XmlAttributeNode) vLIterator.NextItem();
                string name = wKeyWord.GetLocalName();
                string sValue = wKeyWord.GetValue();

                if(name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
                {
                    fileTemplate = new FormatTemplate(sValue, element);
                }
                else if(name.StartsWith("resolvelocal"))
                {
                    // Only the value "true", in any case, enables local resolution; every other
                    // value leaves it off.
                    if(sValue.ToLower().Equals("true"))
                        resolveLocal_1_0 = true;
                }
                else if(name.StartsWith("language"))
                {
                    language = sValue;
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:include",
                      "Unknown attribute " + name + ".", element);
                }
            }
            // A language attribute needs a file template whose text is non-empty.
            if ((language != null) && ((fileTemplate == null) || (fileTemplate.ToString().Equals(""))))
            {
                throw new LocatedMirorelException("mirorel:include",
                  "The file to be included must be specified when language is set.", element);
            }

            // At construction, local resolution loads the handler from the template's raw,
            // unevaluated text with no context and localOnly set. The result is cached, and its
            // pK() value is stored as the parent element's UserData.
            if ((resolveLocal_1_0) && (language == null) && (fileTemplate != null))
            {
                Handler fContentInfo = LoadHandler(null, fileTemplate.ToString(), true);
                if (fContentInfo != null)
                {
                    element.GetParent().UserData = fContentInfo.pK();
                }
            }
        }

        public void Emit(RequestContext context)
        {
            // A tag with a language does nothing at request time: it flushes nothing and runs
            // nothing.
            if (language != null)
            {
                return;
            }
            context.FlushSettings();
            context.SetStatusCode(element.Depth);

            ExecuteScript(this, context);
        }

        public static void ExecuteScript(IncludeTag tag, RequestContext context)
        {
            // The same guard is repeated here because this static method can be called directly,
            // bypassing Emit.
            if (tag.language != null)
            {
                return;
            }

            // Unlike the constructor path, this uses the evaluated filename and the request
            // context.
            Handler fContentInfo = tag.LoadHandler(context, tag.fileTemplate.Evaluate(context), false);

            if (fContentInfo != null)
            {
                // The check on axn.g() against 200 happens before C is called, so a refused
                // include leaves axn untouched.
                if (context.response.axn.g() > MAX_STACK_SIZE)
                {
                    throw new LocatedMirorelException("mirorel:include",
                        "Unable to include file because scripts circular references.", tag.element);
                }
                // C is paired with q in the finally block, so q runs even when pA throws.
                context.response.axn.C(fContentInfo);
                try
                {
                    fContentInfo.pA(context);
                }
                finally
                {
                    context.response.axn.q();
                }
            }
        }

        public string GetLanguage()
        {
            string result = language;
            return result;
        }

        public string ReadText()
        {
            // The template's raw text is used, not an evaluated value, and it is resolved against
            // the document directory without a context.
            string filename = StringHelpers2.ResolveRelativePath(null, documentDirectory, fileTemplate.ToString());
            string result;

            if (cache.ContainsKey(filename))
            {
                result = (string) cache.l(filename);
            }
            else
            {
                string s = null;
                try
                {
                    s = StringHelpers2.ReadFileContent(null, filename);
                }
                catch (NamedException ex)
                {
                    // Only NamedException is rewrapped; other exceptions from reading propagate
                    // unchanged and leave nothing cached.
                    throw new LocatedMirorelException("mirorel:include",
                      "Unable to read the file specified in include." + ErrorFormatter.k(ex), element);
                }
                cache.a(filename, s);
                result = s;
            }
            return result;
        }

        private Handler LoadHandler(RequestContext context, String filename, bool localOnly)
        {
            try
            {
                string filenameToInclude = filename;
                string name = filename;

                if (cache.ContainsKey(name))
                {
                    return (Handler) cache.l(name);
                }

                if ((filename != null) && (!(filename.Equals(""))))
                {
                    String baseDirectory = documentDirectory;
                    if (filename.StartsWith("compiled://"))
                    {
                        filename = filename.Substring("compiled://".Length);
                    }
                    if (filename.IndexOf('~') != -1)
                    {
                        // filenameToInclude follows the resolved name only in the '~' branch.
                        // Otherwise it keeps the caller's original text, prefix included, for
                        // ScriptReference.Configure.
                        filenameToInclude = filename = StringHelpers2.ResolvePath(context, filename);
                    }
                    else if (baseDirectory != null)
                    {
                        filename = StringHelpers2.ResolveRelativePath(context, baseDirectory, filename);
                    }

                    // Despite its name, relativePath holds the resolved path, which is then used
                    // for parsing.
                    String relativePath = filename;

                    String contextUri = StringHelpers2.GetParentDirectory(filename);
                    // localOnly makes nested scripts resolve against the including document's
                    // directory instead of the included file's own directory.
                    if(localOnly)
                        contextUri = baseDirectory;
                    Handler fContentInfo = null;

                    try
                    {
                        // The component key is the path's namespace plus "." plus its class name.
                        // When ToRelativePath gives nothing, the resolved filename is used
                        // instead. A NamedException anywhere in this lookup is swallowed, and
                        // loading falls through to parsing.
                        String normalizedFilename =
                            StringHelpers2.ToRelativePath(filename);
                        if (StringHelpers2.IsNullOrEmpty(normalizedFilename))
                        {
                            normalizedFilename = filename;
                        }
                        String fileKey = CodeBuilderBase.ToNamespace(normalizedFilename) + "."
                            + CodeBuilderBase.GetClassName(normalizedFilename);
                        // The compiled lookup needs a context, so the constructor's
                        // local-resolution path always parses.
                        if (context != null && context.GetFilterChain().rH(fileKey, 5) != null)
                        {
                            fContentInfo = context.GetComponent(fileKey);
                            ScriptReference.Configure(context, fContentInfo, baseDirectory, filenameToInclude);
                        }
                    }
                    catch (NamedException)
                    {
                    }

                    if (fContentInfo == null)
                    {
                        ScriptParser fContent = null;

                        // Text supplied by the context for the path takes priority over reading
                        // the script file.
                        string contents = context != null ? context.GetItemText(relativePath) : null;
                        if (contents != null)
                        {
                            fContent = new ScriptParser((string) null);
                            fContent.ParseDocument(contextUri, relativePath, contents, null, null);
                        }
                        else
                        {
                            fContent = new ScriptParser(relativePath, contextUri);
                            fContent.LoadScriptFile();
                        }

                        fContentInfo = fContent;

                        // Only parsed scripts get their root attached under this tag's element;
                        // compiled components are not attached.
                        if (element != null)
                        {
                            element.AppendChild(fContent.RootElement);
                            fContent.RootElement.SetParent(element);
                        }
                    }

                    if (fContentInfo != null)
                    {
                        // Caching under the original name lets later calls with the same text skip
                        // resolution and parsing.
                        cache.a(name, fContentInfo);
                        return fContentInfo;
                    }
                }

                // A null or empty filename yields null, which callers treat as nothing to include.
                return null;
            }
            catch (Exception ex)
            {
                // By this point filename may already hold the stripped or resolved path, so the
                // message can differ from the name the caller passed.
                throw new LocatedMirorelException("mirorel:include",
                  "Could not include file " + filename + ". " + ErrorFormatter.k(ex), element);
            }
        }


        /// <summary>
        ///   Translator method. Translates
        ///   this tag object into generated code.
        /// </summary>
        /// <param name="baseTag"> The translator which is to receive the translated generated code.</param>
        public void Generate(CodeBuilderBase baseTag)
        {
            if (baseTag is DefaultCodeBuilder)
            {
                GenerateDefault((DefaultCodeBuilder) baseTag);
            }
            else
            {
                baseTag.ThrowNotSupported("mirorel:include");
            }
        }

        private void GenerateDefault(DefaultCodeBuilder builder)
        {
            if (element != null)
            {
                builder.WriteDescription(element).NewLine();
            }
            builder.Write("MIRORELIncludeKeyWord").Write(".Exec(");
            // Unlike the compiled variant, the generated constructor call also receives the
            // language value.
            builder.WriteConstructorCall("MIRORELIncludeKeyWord", fileTemplate, language, "getWorkingDirectory()")
               .Write(", ").WriteContext().Write(")").EndStatement();
        }
    }
}
