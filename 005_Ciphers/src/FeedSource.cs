/*
 * Resolves a feed path to a loader script and runs that script in a child context. The constructor
 * strips an optional scheme prefix (resource, jar, compiled, database, template) and parses the
 * rest. Names[0] is the script name and Names[1] is an optional fragment; the query goes into the
 * parameters. It then picks a loader for that kind of source. Run pushes the loader's document,
 * clones the context, seeds "_input", and executes. The loaded script calls back into Commit for
 * each output item. Commit fills the caller's pending row, keeps one merged item pushed, forwards
 * to the caller's handler, and captures items for a memory cache. Run stores those captures after
 * the script finishes.
 */
namespace Ciphers
{
  internal partial class FeedSource : FunctionCall, IMetadataHandler
  {
    private FeedContext context;

    private AnnotationSource currentRow;

    private AnnotationSource currentItem;

    private bool itemPushed;

    private string source;

    protected internal CompiledScript loader;

    protected internal ObjectList messages;

    protected internal AnnotationSource parameters;

    private Asn1BitStringElement.NameGroup state;

    public FeedSource(FeedContext owner, string path, string basePath)
    {
      this.state = new Asn1BitStringElement.NameGroup();
      // Names[0] receives the script name and Names[1] the fragment that Run applies to the
      // child's output options.
      this.state.Names = new string[2];
      this.state.Header = null;
      this.context = null;
      this.currentRow = null;
      this.currentItem = null;
      this.state.Details = null;
      this.itemPushed = false;
      this.source = "";
      this.messages = new ObjectList();
      this.parameters = new AnnotationSource();
      bool isResource;
      bool isJar;
      bool isCompiled;
      bool isDatabase;
      bool isTemplate;
      isResource = false;
      isJar = false;
      isCompiled = false;
      isDatabase = false;
      isTemplate = false;
      // Only the first matching prefix is stripped; a path with none of them is parsed as it
      // stands.
      if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "resource://", 214, 167))
      {
        this.source = ByteConverter.SubstringFromIndex(path, AtomFeedWriter3.GetStringLength<string>("resource://", 'Ȣ', 606));
        isResource = true;
      }
      else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "jar://", 215, 166))
      {
        this.source = ByteConverter.SubstringFromIndex(path, AtomFeedWriter3.GetStringLength<string>("jar://", '˔', 680));
        isJar = true;
      }
      else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "compiled://", 795, 874))
      {
        this.source = ByteConverter.SubstringFromIndex(path, AtomFeedWriter3.GetStringLength<string>("compiled://", 'İ', 332));
        isCompiled = true;
      }
      else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "database://", 693, 708))
      {
        this.source = ByteConverter.SubstringFromIndex(path, AtomFeedWriter3.GetStringLength<string>("database://", '\u009A', 230));
        isDatabase = true;
      }
      else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "template://", 365, 284))
      {
        this.source = ByteConverter.SubstringFromIndex(path, AtomFeedWriter3.GetStringLength<string>("template://", 'Ī', 342));
        isTemplate = true;
      }
      else
      {
        this.source = path;
      }
      StringUtil.ParseQueryString(this.source, this.parameters, this.state.Names);
      // A script name ending in ".xlsx" is handled as a template even without the template prefix.
      if (isTemplate || (this.state.Names[0] != null && TransformHost.HasSuffix<string, string>(this.state.Names[0], ".xlsx", 80, 55)))
      {
        isTemplate = true;
      }
      // A compiled feed gets no script parsing here; EnsureLoaded looks its inner script up when
      // it is first run or queried.
      if (isCompiled)
      {
        this.loader = new ExternalFeed(this.state.Names[0], basePath);
        return;
      }
      if (isDatabase)
      {
        // A database source is parsed from the script text that StringUtil.LoadScript returns for
        // the whole stripped source, with no base path.
        this.loader = new ScriptFeedParser((string)null);
        ((ScriptFeedParser)this.loader).ParseScript(null, this.state.Names[0], StringUtil.LoadScript(this.source), null, null);
      }
      else if (isTemplate)
      {
        this.loader = new UnsupportedRichTemplate(this.state.Names[0], basePath);
        ((UnsupportedRichTemplate)this.loader).Initialize();
      }
      else if (!isResource)
      {
        // For other sources, the order is: script text from the owner, then a readable file, then
        // a compiled type under the same "file.class" name that ExternalFeed uses. If none of
        // these apply, it falls back to a file parser anyway.
        string text;
        text = owner.LoadScript(this.state.Names[0]);
        if (text != null)
        {
          this.loader = new ScriptFeedParser((string)null);
          ((ScriptFeedParser)this.loader).ParseScript(basePath, this.state.Names[0], text, null, null);
        }
        else if (new Asn1Codec.FileItem(this.state.Names[0]).IsAccessible())
        {
          this.loader = StringUtil.IsNullOrEmpty(basePath) ? new ScriptFeedParser(this.state.Names[0]) : new ScriptFeedParser(this.state.Names[0], basePath);
          ((ScriptFeedParser)this.loader).LoadScriptFile();
        }
        else
        {
          string resolved;
          resolved = StringUtil.ResolveAppPath(this.state.Names[0]);
          if (owner.GetRenderer().ResolveType(Pbkdf2.JoinStrings<string, string, string>(CodeBuilder.GetFileName(resolved), ".", CodeBuilder.GetClassName(resolved), 'ǥ', 'ǭ'), 5) != null)
          {
            this.loader = new ExternalFeed(resolved, basePath);
          }
          else
          {
            this.loader = StringUtil.IsNullOrEmpty(basePath) ? new ScriptFeedParser(this.state.Names[0]) : new ScriptFeedParser(this.state.Names[0], basePath);
            ((ScriptFeedParser)this.loader).LoadScriptFile();
          }
        }
      }
    }

    /// <summary>
    /// Builds a source with no base path, so file-based loaders use the single-argument parser.
    /// </summary>
    public FeedSource(FeedContext owner, string path) : this(owner, path, null)
    {
    }

    /// <summary>
    /// Only the parameters are rebuilt, from the stored source plus the suffix; the script name and
    /// fragment parsed in the constructor stay as they were.
    /// </summary>
    public void ReloadFeeds(string suffix)
    {
      this.parameters = new AnnotationSource();
      StringUtil.ParseQueryString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings(this.source, suffix, 209, 170), this.parameters, null);
    }

    /// <summary>
    /// Captures the caller's pending row, current row, current function and current item before
    /// running, because Commit uses them while the script runs. The node stack push is always
    /// paired with the pop in finally.
    /// </summary>
    public virtual void Run(FeedContext context, bool keepStreams)
    {
      this.EnsureLoaded(context);
      object content;
      content = null;
      object baseStream;
      baseStream = null;
      this.state.Details = context.GetPendingRow();
      this.currentRow = context.GetCurrentRow();
      this.state.Header = (IMetadataHandler)context.GetCurrentFunction();
      this.currentItem = context.GetCurrentItem();
      this.context = context;
      this.context.OutputOptions.NodeStack.Push(this.loader.GetDocument());
      // With keepStreams the child writes into the caller's content and base stream, and the
      // finally block hands the child's streams back to the caller.
      if (keepStreams)
      {
        content = context.Content;
        baseStream = context.GetBaseStream();
      }
      FeedContext child;
      child = this.context.CloneContext(this, content as StreamWrapper, baseStream as StreamWrapper);
      child.OutputOptions = this.context.OutputOptions;
      int i;
      // Only shared item names that hold a value in the parent are copied into the child.
      for (i = 0; i < child.OutputOptions.SharedItems.GetCount(); i++)
      {
        object name;
        name = this.context.OutputOptions.SharedItems.Get(i);
        if (this.context.Items.Get((string)name) != null)
        {
          child.Items.Set((string)name, this.context.Items.Get((string)name));
        }
      }
      if (this.state.Names[1] != null)
      {
        child.OutputOptions.Fragment = this.state.Names[1];
      }
      // The child's "_input" gets the parsed parameters first and then the current row, so on a
      // clash the row's merge comes last.
      object input;
      input = child.GetOrCreateItem("_input");
      ((AnnotationSource)input).Merge(this.parameters);
      ((AnnotationSource)input).Merge(this.currentRow);
      child.ApplyFormatDirectives();
      child.IsReady = context.IsReady;
      // Captured messages are reset per run, so a cache store only holds items from this run.
      this.messages = new ObjectList();
      try
      {
        this.loader.Execute(child);
        if (this.messages != null && this.messages.GetCount() > 0)
        {
          this.loader.GetDocument().GetCacheDirective().StoreOutput(context, this.messages);
        }
      }
      finally
      {
        // Pops the item that Commit pushed, so the caller's item stack is back to its earlier
        // depth even if the script threw.
        if (this.itemPushed)
        {
          this.context.PopItem();
          this.itemPushed = false;
        }
        this.context.OutputOptions.NodeStack.Pop();
        if (keepStreams)
        {
          context.Content = child.Content;
          context.SetBaseStream(child.GetBaseStream());
        }
      }
    }

    /// <summary>
    /// Called for each item the script writes. The item's attributes go into the caller's pending
    /// row, whose name is cleared before and after. A previously pushed item is popped before the
    /// new top is pushed, so at most one item from this feed sits on the stack.
    /// </summary>
    public virtual void Commit(FeedContext context, AnnotationSource item)
    {
      this.state.Details.SetName(null);
      this.state.Details.CopyAttributes(item, false);
      AnnotationSource top;
      top = context.PeekItem();
      AnnotationSource current;
      current = context.GetCurrentItem();
      if (top != current)
      {
        top.Merge(current);
      }
      if (this.itemPushed)
      {
        this.context.PopItem();
      }
      this.context.PushItem(top);
      this.itemPushed = true;
      this.state.Header.WriteEntry(this.context, this.state.Details);
      this.state.Details.SetName(null);
      if (this.loader.GetDocument() != null && this.loader.GetDocument().GetCacheDirective() != null)
      {
        CacheKeywordHandler handler;
        handler = (CacheKeywordHandler)this.loader.GetDocument().GetCacheDirective();
        // For an unwritten memory cache, the first commit also captures the item that was current
        // when Run started; after that, each committed item is appended.
        if (!handler.IsCacheWritten() && handler.IsMemoryCache)
        {
          if (this.messages.GetCount() == 0)
          {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.messages, AnnotationSource.Capture(this.currentItem, false), 892, '̹');
          }
          FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.messages, AnnotationSource.Capture(item, false), 816, '͵');
        }
      }
    }

    public OperationInfo GetResult(FeedContext context)
    {
      // A compiled feed's inner script is resolved first, because its document is read through it.
      this.EnsureLoaded(context);
      return this.loader.GetDocument().GetOperationInfo() as OperationInfo;
    }

    /// <summary>
    /// Only ExternalFeed loaders need lazy loading, and a loaded one is not looked up again.
    /// </summary>
    private void EnsureLoaded(FeedContext context)
    {
      if (this.loader is ExternalFeed)
      {
        ExternalFeed feed;
        feed = (ExternalFeed)this.loader;
        if (!feed.IsInnerLoaded())
        {
          feed.LoadInner(context);
        }
      }
    }

    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        Commit(context, item);
    }
    void FunctionCall.Load(string path)
    {
        ReloadFeeds(path);
    }

    void FunctionCall.Execute(FeedContext context, bool includeOutput)
    {
        Run(context, includeOutput);
    }

    OperationInfo FunctionCall.GetInfo(FeedContext context)
    {
        return GetResult(context);
    }
  }
}
