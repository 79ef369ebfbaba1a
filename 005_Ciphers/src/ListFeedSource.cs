/*
 * Runs the loader script in the caller's context instead of a child context. It registers itself
 * as the current function so that the script's writes reach its Commit. Each Commit is counted and
 * passed on to the function that was current before Run. Items are also captured for a memory
 * cache when one is present.
 */
namespace Ciphers
{
  internal sealed class ListFeedSource : FeedSource
  {
    private ScanState scan;

    public ListFeedSource(FeedContext owner, string path, string basePath) : base(owner, path, basePath)
    {
      this.scan = new ScanState();
      this.scan.Position = 0;
      this.scan.Owner = null;
    }

    public ListFeedSource(FeedContext owner, string path) : base(owner, path)
    {
      this.scan = new ScanState();
      this.scan.Position = 0;
      this.scan.Owner = null;
    }

    public override void Run(FeedContext context, bool keepStreams)
    {
      // Unlike FeedSource.Run, there is no cloned context: parameters are merged straight into the
      // caller's "_input", and the function and node stacks are restored in finally.
      context.OutputOptions.NodeStack.Push(this.loader.GetDocument());
      object input;
      input = context.GetOrCreateItem("_input");
      (input as AnnotationSource).Merge(this.parameters);
      this.messages = new ObjectList();
      try
      {
        this.scan.Owner = context.GetCurrentFunction() as IMetadataHandler;
        context.PushFunction(this);
        // A current row carrying "@info" switches the output into info mode; nothing here resets
        // the mode afterwards.
        if (context.GetCurrentRow() != null && context.GetCurrentRow().GetAttribute("@info") != null)
        {
          context.OutputOptions.Mode = "info";
        }
        this.loader.Execute(context);
        if (this.messages != null && this.messages.GetCount() > 0)
        {
          this.loader.GetDocument().GetCacheDirective().StoreOutput(context, this.messages);
        }
      }
      finally
      {
        context.PopFunction();
        context.OutputOptions.NodeStack.Pop();
      }
    }

    public override void Commit(FeedContext context, AnnotationSource item)
    {
      // Counts committed items; the forward is skipped when the previous function was not an
      // IMetadataHandler.
      this.scan.Position += 1;
      if (this.scan.Owner != null)
      {
        this.scan.Owner.Commit(context, item);
      }
      if (this.loader.GetDocument() != null && this.loader.GetDocument().GetCacheDirective() != null)
      {
        CacheKeywordHandler handler;
        handler = (CacheKeywordHandler)this.loader.GetDocument().GetCacheDirective();
        if (!handler.IsCacheWritten() && handler.IsMemoryCache)
        {
          // On the first capture, the context's current item is stored ahead of the committed one.
          if (this.messages.GetCount() == 0)
          {
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.messages, AnnotationSource.Capture(context.GetCurrentItem(), false), 377, 'ļ');
          }
          FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.messages, AnnotationSource.Capture(item, false), 110, '+');
        }
      }
    }

    /// <summary>How many items were listed and the handler that takes each one.</summary>
    private sealed class ScanState
    {
      internal int Position;
      internal IMetadataHandler Owner;
    }
  }
}
