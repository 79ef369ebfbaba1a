/*
 * Compiles another script and runs it inside the current feed context, keeping a per-directive
 * cache of compiled scripts and file text. The node constructor reads the file/document,
 * resolvelocal and language attributes. When resolvelocal is on and no language is set, the
 * constructor compiles the target at once and stores its document on the parent node's tag. When a
 * language is set, Process and ExecuteInclude do nothing, and GetContent serves the raw file text
 * instead. Running a script pushes it onto the NodeStack of the output options, under a depth
 * limit, and pops it afterwards; compiled output emits a call to MIRORELIncludeKeyWord.
 */
using System;

using MelmeTro;

namespace Ciphers {
  /// Handles the mirorel:include keyword, which compiles and runs another script.
  internal sealed partial class IncludeDirective : Directive {
    private FormatTemplate itsValueProxy;
    private string itsLanguage;
    /// <summary>
    /// itsState holds the node, the base path and one cache, which stores both compiled scripts
    /// (keyed by the unresolved path) and file text (keyed by the resolved path).
    /// </summary>
    private DateTimeProvider.IncludeState itsState;

    public IncludeDirective(FeedNode node) {
      itsState.Cache = new ArgumentTable();
      itsLanguage = null;
      itsState.Node = node;
      itsState.BasePath = itsState.Node.context.BaseDirectory;

      ListEnumerator attributes = (ListEnumerator)itsState.Node.entries.Enumerate();
      bool resolveLocal = false;
      while (attributes.HasNext()) {
        NamedValue attribute = (NamedValue)attributes.Next();
        string attName = attribute.GetLocalName();
        string attValue = attribute.GetContent();

        if (ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(attName, 355, 377), "file", 444, 461) || ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(attName, 484, 510), "document", 386, 499)) {
          itsValueProxy = new FormatTemplate(attValue, itsState.Node);
        }
        else if (ZipEntryMetadata.EvaluateStringCondition(attName, "resolvelocal", 440, 457)) {
          // resolvelocal is switched on only when the transformed value equals "true"; any other
          // value leaves it off.
          if (CsvWriter.TransformValue(attValue, 362, 368) == "true") {
            resolveLocal = true;
          }
        }
        else if (ZipEntryMetadata.EvaluateStringCondition(attName, "language", 830, 847)) {
          itsLanguage = attValue;
        }
        else {
          throw new LocatedMirorelException("mirorel:include", "Unknown attribute " + attName + ".", itsState.Node);
        }
      }

      // A language makes the file mandatory, so the template must exist and its string form must
      // not be empty.
      if (itsLanguage != null && (itsValueProxy == null || Convert.ToString(itsValueProxy) == "")) {
        throw new LocatedMirorelException("mirorel:include", "The file to be included must be specified when language is set.", itsState.Node);
      }

      if (resolveLocal && itsLanguage == null && itsValueProxy != null) {
        // The compile here passes a null context, so no precompiled type lookup and no LoadScript
        // take place. Because useBasePath is true, the script base becomes the directive's base
        // path.
        CompiledScript script = Compile(null, itsValueProxy.ToString(), true);
        if (script != null) {
          itsState.Node.GetParent().tag = script.GetDocument();
        }
      }
    }

    public IncludeDirective(string file, string language, string basePath) {
      itsState.Cache = new ArgumentTable();
      itsState.BasePath = null;
      if (file != null) {
        itsValueProxy = new FormatTemplate(file, (FeedNode)null);
      }
      itsLanguage = language;
      itsState.BasePath = basePath;
    }

    public void Process(FeedContext context) {
      // With a language set, Process does nothing; the content is meant to be fetched through
      // GetContent.
      if (itsLanguage == null) {
        context.NotifyListener();
        context.SetDepth(itsState.Node.kind);
        ExecuteInclude(this, context);
      }
    }

    public static void ExecuteInclude(IncludeDirective directive, FeedContext context) {
      if (directive.itsLanguage != null) {
        return;
      }

      CompiledScript script = directive.Compile(context, directive.itsValueProxy.Render(context), false);
      if (script != null) {
        // The check runs before the push, so the stack can grow to 201 entries. A further nested
        // include, such as a script that includes itself, finds 201 entries and throws.
        if (context.OutputOptions.NodeStack.Size() > 200) {
          throw new LocatedMirorelException("mirorel:include", "Unable to include file because scripts circular references.", directive.itsState.Node);
        }

        // The pop sits in finally, which keeps NodeStack balanced even when the included script
        // throws.
        context.OutputOptions.NodeStack.Push(script);
        try {
          script.Execute(context);
        }
        finally {
          context.OutputOptions.NodeStack.Pop();
        }
      }
    }

    public string GetLanguage() {
      return itsLanguage;
    }

    /// <summary>
    /// Resolves the template's string form against the base path without a context. It returns
    /// cached text when there is some; otherwise it reads the file as UTF-8 and caches it under
    /// that resolved path.
    /// </summary>
    public string GetContent() {
      string path = StringUtil.ResolvePathAgainst(null, itsState.BasePath, Convert.ToString(itsValueProxy));
      if (RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(itsState.Cache, path, 93, '%')) {
        return (string)itsState.Cache.GetValue(path);
      }

      string content = null;
      try {
        content = StringUtil.ReadFileUtf8(null, path);
      }
      catch (MelmeTro.MIRORELException e) {
        throw new LocatedMirorelException("mirorel:include", "Unable to read the file specified in include." + CodecException.GetMessage(e), itsState.Node);
      }
      itsState.Cache.SetValue(path, content);
      return content;
    }

    /// <summary>
    /// Looks up the cache by the path exactly as passed, before any resolution, so a repeated path
    /// returns the same script object whatever context is supplied. On a miss it resolves the path
    /// and tries a precompiled type first. If that gives nothing, it parses the source instead,
    /// then caches and returns the script.
    /// </summary>
    private CompiledScript Compile(FeedContext context, string path, bool useBasePath) {
      try {
        string originalPath = path;
        string cacheKey = path;
        if (RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(itsState.Cache, cacheKey, 229, '\u009D')) {
          return (CompiledScript)itsState.Cache.GetValue(cacheKey);
        }

        if (!string.IsNullOrEmpty(path)) {
          string basePath = itsState.BasePath;
          if (ZipEntryMetadata.EvaluateStringCondition(path, "compiled://", 134, 247)) {
            path = path.Substring("compiled://".Length);
          }

          if (path.IndexOf('~') != -1) {
            // A tilde path also replaces originalPath, so ReportOutcome receives the resolved
            // form.
            originalPath = path = StringUtil.ResolveFullPath(context, path);
          }
          else if (basePath != null) {
            path = StringUtil.ResolvePathAgainst(context, basePath, path);
          }

          string resolvedPath = path;
          string scriptBase = StringUtil.NormalizeUrlPath(path);
          // By default the script base is the normalized path; the constructor's eager compile
          // asks for the directive's base path instead.
          if (useBasePath) {
            scriptBase = basePath;
          }

          CompiledScript script = null;
          try {
            string appPath = StringUtil.ResolveAppPath(path);
            if (StringUtil.IsNullOrEmpty(appPath)) {
              appPath = path;
            }
            // The type name joins the file name and class name that the code builder derives from
            // the application path, or from the plain path when the application path is empty.
            string typeName = CodeBuilder.GetFileName(appPath) + "." + CodeBuilder.GetClassName(appPath);
            if (context != null && context.GetRenderer().ResolveType(typeName, 5) != null) {
              script = (CompiledScript)context.GetTransformer(typeName);
              ExternalFeed.ReportOutcome(context, script, itsState.BasePath, originalPath);
            }
          }
          catch (MelmeTro.MIRORELException) {
          }

          if (script == null) {
            ScriptFeedParser parser;
            // Source returned by the context is parsed from text. Otherwise, including when there
            // is no context, the parser loads the file itself.
            string source = context != null ? context.LoadScript(resolvedPath) : null;
            if (source != null) {
              parser = new ScriptFeedParser((string)null);
              parser.ParseScript(scriptBase, resolvedPath, source, null, null);
            }
            else {
              parser = new ScriptFeedParser(resolvedPath, scriptBase);
              parser.LoadScriptFile();
            }
            script = parser;
            // The parsed document is linked to the include node in both directions, as a child and
            // through its parent.
            if (itsState.Node != null) {
              itsState.Node.AppendChild(parser.documentNode);
              parser.documentNode.SetParent(itsState.Node);
            }
          }

          if (script != null) {
            // The script is cached under the original key rather than the resolved path, matching
            // the lookup at the top of the method.
            itsState.Cache.SetValue(cacheKey, script);
            return script;
          }
        }
      }
      catch (Exception e) {
        throw new LocatedMirorelException("mirorel:include", "Could not include file " + path + ". " + CodecException.GetMessage(e), itsState.Node);
      }
      // Null is reached only when the path is null or empty.
      return null;
    }

    public void WriteElement(CodeBuilder builder) {
      if (builder is DefaultCodeBuilder) {
        this.WriteCode((DefaultCodeBuilder)builder);
      }
      else {
        builder.ThrowUnsupported("mirorel:include");
      }
    }

    /// <summary>
    /// Writes the node expression first when there is one. Then it emits MIRORELIncludeKeyWord.Exec
    /// with two arguments: a constructor call given the template, the language and the literal
    /// getWorkingDirectory(), and the builder's context expression.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder builder) {
      if (itsState.Node != null) {
        builder.WriteExpression(itsState.Node).NewLine();
      }
      builder.Write("MIRORELIncludeKeyWord").Write(".Exec(");
      builder.WriteConstructorCall("MIRORELIncludeKeyWord", new object[] { itsValueProxy, itsLanguage, "getWorkingDirectory()" }).Write(", ");
      builder.WriteContext().Write(")").EndStatement();
    }

    internal static void SetSocketOption<T0>(T0 socket, System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value, int marker, int variant) where T0 : System.Net.Sockets.Socket {
      socket.SetSocketOption(level, name, value);
    }

    internal static int AddParameter<T0, T1>(T0 parameters, T1 value, int marker, short variant) where T0 : System.Data.Common.DbParameterCollection {
      return parameters.Add((object)value);
    }

    internal sealed class EntryMetadata {
      internal long StartOffset;
      internal long EndOffset;
      internal string Name;
      internal bool IsHidden;
      internal bool IsReadOnly;
      internal string MimeType;
      internal string Title;
      internal string Path;
      internal string Owner;
      internal bool IsCompressed;
      internal bool IsEncrypted;
      internal string Comment;
      internal long Size;
      internal int Revision;
      internal byte[] Checksum;
      internal bool IsDirectory;
      internal int Index;
      internal bool IsLinked;
      internal bool IsVisible;

      internal EntryMetadata() {
      }
    }
    void Directive.Execute(FeedContext context)
    {
        Process(context);
    }

    void Directive.Compile(CodeBuilder builder)
    {
        WriteElement(builder);
    }
  }

}
