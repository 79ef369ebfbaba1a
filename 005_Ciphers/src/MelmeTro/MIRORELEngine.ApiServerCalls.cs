using Asn1Codec;

namespace MelmeTro
{
  /// <summary>What the data access of the API server's connection (Asn1Codec.DataAccessBase, CommandBase) calls on the engine.</summary>
  public partial class MIRORELEngine
  {
    /// <summary>An engine whose request contexts resolve type names through the resolver first (ReflectionResolver).</summary>
    public MIRORELEngine(string home, string libdir, ErrorInfo resolver) : this(home, libdir)
    {
      host.SetErrorContext(resolver);
    }

    /// <summary>The callback the items of the next Call go to (SetResponseCallBack), as the query commands read it back.</summary>
    public ResponseCallback M
    {
      get { return callback as ResponseCallback; }
      set { callback = value; }
    }

    /// <summary>A fresh request context and no callback, so nothing of an earlier request is carried over.</summary>
    public void Reset()
    {
      input = new System.Collections.Hashtable();
      callback = null;
      SetUp();
    }

    /// <summary>Each item is an item of the request, under its connection key, whose attributes are the item's properties.</summary>
    public void SetSpecialItems(SpecialItem[] items)
    {
      RequestContext source = ((OperationContext)GetContext()).GetSource();
      foreach (SpecialItem item in items)
        AddItem(source, item.GetConnectionKey(), new DynamicTempItem(item));
    }

    /// <summary>Runs the operation with the inputs; its items go to the callback where one is set.</summary>
    public void Call(MIRORELOperation operation)
    {
      GetContext().Call(operation, GetContext().GetInputItem(), callback);
    }
  }
}
