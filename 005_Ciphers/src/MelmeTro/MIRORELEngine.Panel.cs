using System.Web;

namespace MelmeTro
{
  /// <summary>What the template panel (MIRORELTemplatePanel) calls on the engine: its items go to a callback.</summary>
  public partial class MIRORELEngine
  {
    private MIRORELCallback callback;

    /// <summary>An engine with no home or library folder given: the runtime's defaults.</summary>
    public MIRORELEngine() : this(null, null)
    {
    }

    /// <summary>Takes the inputs from the request of that HTTP context.</summary>
    public void SetInput(HttpContext httpContext)
    {
      SetInput(httpContext.Request);
    }

    /// <summary>Adds the item's attributes to the inputs, after the values already there.</summary>
    public void SetInput(MIRORELItem item)
    {
      // The context keeps its input item read-only; it is opened for these values only.
      MIRORELItem inputs = GetContext().GetInputItem();
      bool writable = inputs.IsWritable();
      inputs.SetWritable(true);
      try
      {
        foreach (string name in item.ListAttrs())
        {
          for (int i = 0; i < item.GetAttrCount(name); i++)
            inputs.AppendAttr(name, item.GetAttr(name, i));
        }
      }
      finally
      {
        inputs.SetWritable(writable);
      }
    }

    /// <summary>The items of the next Call go to this callback instead of the response stream.</summary>
    public void SetResponseCallBack(MIRORELCallback value)
    {
      callback = value;
      // What the request context runs by itself (a script called by its path) writes to it too.
      if (context != null && value != null)
        ((Asn1Codec.OperationContext)context).GetSource().PushOperation(new Asn1Codec.FeedRequestHandler(value));
    }
  }
}
