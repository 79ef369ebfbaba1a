using Asn1Codec;

namespace MelmeTro
{
  /// <summary>Runs operations on the runtime's request handler and request context (Asn1Codec).</summary>
  public partial class MIRORELEngine
  {
    private MirorelRequestHandler host;
    private FeedRequestHandler writer;

    /// <summary>
    /// A request context writing to the response stream, with the inputs in its input item and the
    /// @ switches in its output settings; the writer those settings choose gets the items.
    /// </summary>
    partial void Open()
    {
      host = new MirorelRequestHandler(home, libdir);
    }

    partial void SetUp()
    {
      writer = new FeedRequestHandler(null);
      // The writers write the feed to the request's source, the script's text goes to its buffer: both the
      // response, or the text alone to the template stream where one is set (a template page writes no feed).
      OutputStream stream = response == null ? null : new OutputStream(response);
      OutputStream text = template == null ? stream : new OutputStream(template);
      context = host.CreateContext(writer, stream, text);
      // The context takes the writer off the request's operation stack for its own items; the
      // request keeps it under the operations it runs, for what they write to it (info items).
      ((OperationContext)context).GetSource().PushOperation(writer);
      // The console's HTTP settings, under the empty key: they serve every URL no call set its own for.
      if (http != null)
        ((OperationContext)context).GetSource().RegisterHandler(new ConnectionSettings7 { Password = http.url, TimeoutSeconds = http.timeout, Host = http.method });
      host.ApplyParameters(context, input);
    }

    partial void Run(string name, ref bool ran)
    {
      // With a callback (the template panel) the items go to it, through the context's own call.
      if (callback != null)
      {
        GetContext().Call(name, GetContext().GetInputItem(), callback);
        ran = true;
        return;
      }
      RequestContext request = ((OperationContext)GetContext()).GetSource();
      // Run by the name it was called by, so that its info, its items' titles and its error
      // codes carry that name (file:listdir), not the class's.
      request.RunOperation(name, null, writer, null, null);
      // A request for the info is answered by the info document the operation's info made
      // (output.M); no feed is written.
      if (request.output.Format != "info")
        writer.CompleteRequest(request);
      else
        new ResponseWriter2().CompleteWriting(request);
      ran = true;
    }

    /// <summary>
    /// The handler's event worker (the log entries it posts) is a foreground thread: stopped here,
    /// the process ends when the call is done instead of when the worker idles out.
    /// </summary>
    partial void Release()
    {
      if (host != null)
        host.ReleaseResources();
    }
  }
}
