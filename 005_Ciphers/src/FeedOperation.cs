/*
 * Wraps an MIROREL operation as a function call. The operation is given either directly or by a
 * path whose query string supplies parameters and the operation name. The operation is resolved
 * from the context on first use. Its OperationInfo is built once from the operation's Info text
 * and then reused. ExecuteWithContext either writes the info response or builds input, output and
 * current items, marks the current item with "_path" for the call, and invokes the operation.
 * Errors come out as MIROREL exceptions. Commit forwards each written item to the function that
 * was current when the operation ran.
 */
using System;

namespace Ciphers
{
  internal sealed class FeedOperation : FunctionCall, IMetadataHandler
  {
    private string infoName;

    private string operationName;

    private string source;

    private MelmeTro.MIRORELOperation operation;

    private OperationInfo info;

    private DigestAlgorithms.AlgorithmEntry entry;

    public FeedOperation(string path)
    {
      this.entry = new DigestAlgorithms.AlgorithmEntry();
      this.source = "";
      this.entry.Oid = "";
      this.entry.Parameters = new AnnotationSource();
      this.info = null;
      this.entry.Digest = null;
      this.source = path;
      string[] parts;
      parts = new string[1];
      // ParseQueryString fills the parameters from the path's query, and its first slot becomes
      // the operation name; the info is named after the operation too.
      StringUtil.ParseQueryString(path, this.entry.Parameters, parts);
      this.operationName = parts[0];
      this.infoName = this.operationName;
    }

    public FeedOperation(MelmeTro.MIRORELOperation operation)
    {
      this.entry = new DigestAlgorithms.AlgorithmEntry();
      this.source = "";
      this.entry.Oid = "";
      this.entry.Parameters = new AnnotationSource();
      this.info = null;
      this.entry.Digest = null;
      this.operation = operation;
      this.operationName = StringUtil.GetOperationName(operation);
      // When built from an operation object, the info always carries this fixed name and there is
      // no source path to reparse.
      this.infoName = "MIRORELOperation";
    }

    /// <summary>
    /// Resolves the operation by name only if none is held yet. The info is created once and
    /// cached: later calls return the same instance. A null Info text leaves it holding only its
    /// name.
    /// </summary>
    public OperationInfo GetResult(FeedContext context)
    {
      OperationInfo result;
      if (this.operation == null)
      {
        this.operation = context.GetOperation(this.operationName);
      }
      if (this.info == null)
      {
        this.info = new OperationInfo(this.infoName);
        string text;
        text = this.operation.Info();
        if (text != null)
        {
          this.info.LoadFromText(text);
        }
      }
      result = this.info;
      return result;
    }

    public void SetSource(string suffix)
    {
      // The suffix is only used by Execute, and only when the operation came from a path.
      this.entry.Oid = suffix;
    }

    public void Execute(FeedContext context, bool keepStreams)
    {
      // Parameters are reset on every run, so values from an earlier Execute do not carry over.
      this.entry.Parameters = new AnnotationSource();
      if (this.operation == null)
      {
        this.operation = context.GetOperation(this.operationName);
      }
      if (!StringUtil.IsNullOrEmpty(this.source))
      {
        // The query is parsed again here only when the operation was given by path, combining
        // the stored path with any suffix set through SetSource.
        StringUtil.ParseQueryString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings(this.source, this.entry.Oid, 435, 456), this.entry.Parameters, null);
      }
      this.ExecuteWithContext(this.operation, context);
    }

    /// <summary>
    /// FeedSession.FindOperationIndex returns -1 for an operation it has not recorded, and then the
    /// operation runs normally. Otherwise the recorded items at that index are replayed instead of
    /// executing. A new input item selected with "*" from the call's input source is stored at the
    /// index. Then each recorded item is copied into the output and pushed, one PushItem per item.
    /// </summary>
    private void Invoke(MelmeTro.MIRORELOperation operation, MirorelCallContext call)
    {
      int index;
      index = FeedSession.FindOperationIndex(operation);
      if (index != -1)
      {
        MelmeTro.MIRORELItem[] items;
        MelmeTro.MIRORELItem output;
        MelmeTro.MIRORELItem input;
        // The cast holds because ExecuteWithContext always builds the call's input as an
        // ItemAccessor.
        input = new ItemAccessor(((ItemAccessor)call.GetInputItem()).GetSource().Select("*", true));
        FeedSession.SetItemAt(input, index);
        items = FeedSession.GetItemsAt(index);
        int i;
        for (i = 0; i < items.Length; i++)
        {
          output = call.GetOutputItem();
          output.CopyFrom(items[i]);
          call.PushItem();
        }
      }
      else
      {
        operation.Exec(call);
      }
    }

    public void ExecuteWithContext(MelmeTro.MIRORELOperation operation, FeedContext context)
    {
      // The info is built here as well, because a caller may execute without ever asking for
      // GetResult first.
      if (this.info == null)
      {
        this.info = new OperationInfo(this.infoName);
        string text;
        text = operation.Info();
        if (text != null)
        {
          this.info.LoadFromText(text);
        }
      }
      // In "info" mode only the operation's description is written and the operation itself does
      // not run.
      if (context.OutputOptions.Mode != null && ObjectStack.AreStringsEqual<string, string>(context.OutputOptions.Mode, "info", 184, 198))
      {
        this.info.WriteResponse(context);
        return;
      }
      // The current row's values are merged into the parameters before the input item is built
      // from them.
      this.entry.Parameters.Merge(context.GetCurrentRow());
      object result;
      result = this.info.BuildInfoItem(this.entry.Parameters, context);
      // A non-strict info also passes through the raw parameters, including ones it does not
      // declare.
      if (!this.info.IsStrict)
      {
        (result as AnnotationSource).Merge(this.entry.Parameters);
      }
      ItemAccessor input;
      input = new ItemAccessor(result as AnnotationSource);
      ItemAccessor output;
      output = new ItemAccessor(context.GetPendingRow());
      ItemAccessor current;
      current = new ItemAccessor(context.GetCurrentItem());
      AnnotationSource item;
      item = context.GetCurrentItem();
      object prefix;
      prefix = this.info.GetLastPrefix();
      // The function current at call time is kept so Commit can forward written items to it; it is
      // null if that function is not an IMetadataHandler.
      this.entry.Digest = context.GetCurrentFunction() as IMetadataHandler;
      if (!StringUtil.IsNullOrEmpty(prefix as string))
      {
        output.SetPrefix((string)prefix);
      }
      try
      {
        // "_path" is set from the top of the CurrentUser stack for the duration of the call, and
        // the finally block clears it even when the call throws.
        item.SetAttribute("_path", (string)context.CurrentUser.Peek());
        MirorelCallContext call;
        call = new MirorelCallContext(context, input, output, current, this);
        this.Invoke(operation, call);
      }
      catch (Exception ex)
      {
        // Located MIROREL errors and read-only item errors are rethrown unchanged, before the
        // general MIROREL case can re-wrap them.
        if (ex is LocatedMirorelException)
        {
          throw (LocatedMirorelException)ex;
        }
        if (ex is ItemReadOnlyException)
        {
          throw (ItemReadOnlyException)ex;
        }
        if (ex is MelmeTro.MIRORELException)
        {
          // An MIROREL error that has no usable detail text is rethrown under this operation's routed
          // name so the log shows where it came from.
          if (LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>((MelmeTro.MIRORELException)ex, 'Ϟ', 941) == null || AtomFeedWriter3.GetStringLength<string>(LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>((MelmeTro.MIRORELException)ex, 'Ʌ', 566), '\u0011', 109) == 0)
          {
            throw new MelmeTro.MIRORELException(StringUtil.ToRoutedName(this.operationName), UshortKeyEncryptor.ReadErrorMessage<MelmeTro.MIRORELException>((MelmeTro.MIRORELException)ex, 330, 347), LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>((MelmeTro.MIRORELException)ex, 'ͭ', 793));
          }
          throw (MelmeTro.MIRORELException)ex;
        }
        // Any other exception is wrapped as an MIROREL error carrying the original message and stack
        // trace.
        throw new MelmeTro.MIRORELException(StringUtil.ToRoutedName(this.operationName), ex.Message, ex.StackTrace);
      }
      finally
      {
        item.SetAttribute("_path", (ObjectList)null);
      }
    }

    /// <summary>
    /// Nothing is written unless ExecuteWithContext recorded a handler. If the current item differs
    /// from the top of the item stack, it is merged into the top first.
    /// </summary>
    public void Commit(FeedContext context, AnnotationSource item)
    {
      if (this.entry.Digest != null)
      {
        AnnotationSource top, current;
        top = context.PeekItem();
        current = context.GetCurrentItem();
        if (top != current)
        {
          top.Merge(current);
        }
        this.entry.Digest.WriteEntry(context, item);
      }
    }
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        Commit(context, item);
    }
    void FunctionCall.Load(string path)
    {
        SetSource(path);
    }

    OperationInfo FunctionCall.GetInfo(FeedContext context)
    {
        return GetResult(context);
    }
  }
}
