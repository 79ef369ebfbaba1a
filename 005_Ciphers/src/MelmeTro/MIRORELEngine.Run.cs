using System.Collections;
using System.Collections.Generic;
using Asn1Codec;

namespace MelmeTro
{
  /// <summary>Runs an operation on the runtime's request context (Asn1Codec.RequestContext).</summary>
  public partial class MIRORELEngine
  {
    /// <summary>
    /// The inputs go into the request's input item, the @ switches into its output settings, and the
    /// items the operation pushes go to the writer those settings choose (FeedRequestHandler).
    /// </summary>
    partial void Run(MIRORELOperation operation, ref bool ran)
    {
      FeedRequestHandler writer = new FeedRequestHandler(null);
      RequestContext request = new RequestContext(home, libdir, writer, null, response == null ? null : new OutputStream(response));

      FeedElement inputItem = request.FindItem(RequestContext.InputItemName);
      foreach (DictionaryEntry entry in input)
      {
        List<string> values = entry.Value as List<string>;
        if (values == null)
        {
          inputItem.SetAttribute((string)entry.Key, (string)entry.Value);
          continue;
        }
        for (int i = 0; i < values.Count; i++)
        {
          if (i == 0)
            inputItem.SetAttribute((string)entry.Key, values[i]);
          else
            inputItem.SetAttributeAt((string)entry.Key, values[i], i);
        }
      }
      request.ApplyInputDirectives();

      AttributeItem output = new AttributeItem(request.PeekSource());
      AttributeItem meta = new AttributeItem(request.PeekItem());
      context = new OperationContext(request, new AttributeItem(inputItem), output, meta, writer);
      operation.Exec(context);
      writer.CompleteRequest(request);
      ran = true;
    }
  }
}
