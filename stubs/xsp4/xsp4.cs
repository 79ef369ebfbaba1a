/*
 * Stands in for Debian's xsp4 (mono-xsp4 4.2), which does not start on this Mono (6.8): it needs
 * Mono.Security.Protocol.Tls, which Mono.Security no longer has. Same command line
 * (--address, --port, --root; HTTP only), and the site runs in ASP.NET's own runtime
 * (System.Web.Hosting), reading web.config and loading bin/ as xsp4 does. Build with
 *   mcs -r:System.Web -out:bin/xsp4.exe stubs/xsp4/xsp4.cs
 * and run: mono bin/xsp4.exe --address 127.0.0.1 --port 8080 --root site
 * (it copies itself into <root>/bin, where ASP.NET loads its host class from).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

[Serializable]
public class Answer
{
  public int Status = 200;
  public string Reason = "OK";
  public List<string[]> Headers = new List<string[]>();
  public byte[] Body;
}

public class Xsp4Host : MarshalByRefObject
{
  public static void Main(string[] args)
  {
    string address = "0.0.0.0", root = ".";
    int port = 8080;
    for (int i = 0; i + 1 < args.Length; i++)
    {
      if (args[i] == "--address") address = args[++i];
      else if (args[i] == "--port") port = int.Parse(args[++i]);
      else if (args[i] == "--root") root = args[++i];
    }
    root = Path.GetFullPath(root);
    Directory.CreateDirectory(Path.Combine(root, "bin"));
    File.Copy(typeof(Xsp4Host).Assembly.Location, Path.Combine(root, "bin", Path.GetFileName(typeof(Xsp4Host).Assembly.Location)), true);
    Xsp4Host host = (Xsp4Host)ApplicationHost.CreateApplicationHost(typeof(Xsp4Host), "/", root);
    HttpListener listener = new HttpListener();
    listener.Prefixes.Add("http://" + address + ":" + port + "/");
    listener.Start();
    Console.WriteLine("Listening on address: " + address + "\nListening port: " + port + "\nRoot directory: " + root);
    while (true)
    {
      HttpListenerContext context = listener.GetContext();
      ThreadPool.QueueUserWorkItem(delegate { Serve(host, context); });
    }
  }

  private static void Serve(Xsp4Host host, HttpListenerContext context)
  {
    HttpListenerRequest request = context.Request;
    List<string[]> headers = new List<string[]>();
    foreach (string name in request.Headers.AllKeys)
      headers.Add(new string[] { name, request.Headers[name] });
    MemoryStream body = new MemoryStream();
    request.InputStream.CopyTo(body);
    Answer answer;
    try
    {
      answer = host.Process(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query.TrimStart('?'), headers,
        body.ToArray(), request.RemoteEndPoint.Address.ToString(), request.LocalEndPoint.Address.ToString(), request.LocalEndPoint.Port);
    }
    catch (Exception e)
    {
      answer = new Answer { Status = 500, Reason = "Internal Server Error", Body = Encoding.UTF8.GetBytes(e.ToString()) };
    }
    HttpListenerResponse response = context.Response;
    response.StatusCode = answer.Status;
    response.StatusDescription = answer.Reason;
    foreach (string[] header in answer.Headers)
    {
      if (header[0] == "Content-Length" || header[0] == "Transfer-Encoding") continue;
      if (header[0] == "Content-Type") response.ContentType = header[1];
      else response.AppendHeader(header[0], header[1]);
    }
    if (answer.Body != null && answer.Body.Length > 0)
      response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
    response.Close();
  }

  /// <summary>Runs one request through ASP.NET in the site's application domain.</summary>
  public Answer Process(string verb, string path, string query, List<string[]> headers, byte[] body, string remote, string local, int port)
  {
    Worker worker = new Worker(path, query, verb, headers, body, remote, local, port);
    HttpRuntime.ProcessRequest(worker);
    worker.Done.WaitOne();
    worker.Answer.Body = worker.Output.ToArray();
    return worker.Answer;
  }

  public override object InitializeLifetimeService()
  {
    return null;
  }

  private class Worker : SimpleWorkerRequest
  {
    public readonly ManualResetEvent Done = new ManualResetEvent(false);
    public readonly Answer Answer = new Answer();
    public readonly MemoryStream Output = new MemoryStream();
    private readonly string path, verb, remote, local;
    private readonly List<string[]> headers;
    private readonly byte[] body;
    private readonly int port;

    public Worker(string path, string query, string verb, List<string[]> headers, byte[] body, string remote, string local, int port)
      : base(path.TrimStart('/'), query, TextWriter.Null)
    {
      this.path = path;
      this.verb = verb;
      this.headers = headers;
      this.body = body;
      this.remote = remote;
      this.local = local;
      this.port = port;
    }

    // As xsp does, the file is the path up to its first segment with an extension and the rest is
    // path info (/api.rsc/$metadata: the page api.rsc, path info /$metadata); SimpleWorkerRequest
    // alone takes what follows a page's first '/' as path info.
    public override string GetUriPath() { return path; }
    // The request line's URL, as xsp gives it (SimpleWorkerRequest rebuilds it from page and path info).
    public override string GetRawUrl() { string q = GetQueryString(); return string.IsNullOrEmpty(q) ? path : path + "?" + q; }
    public override string GetFilePath() { return path.Substring(0, FileEnd()); }
    public override string GetPathInfo() { return path.Substring(FileEnd()); }
    public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, GetFilePath().TrimStart('/')); }

    private int FileEnd()
    {
      int start = 0;
      while (start < path.Length)
      {
        int end = path.IndexOf('/', start + 1);
        if (end < 0) break;
        if (path.IndexOf('.', start, end - start) >= 0) return end;
        start = end;
      }
      return path.Length;
    }
    public override string GetHttpVerbName() { return verb; }
    public override string GetRemoteAddress() { return remote; }
    public override string GetLocalAddress() { return local; }
    public override int GetLocalPort() { return port; }
    // As xsp's worker: HTTPS is "off" on a plain HTTP connection (pages build their own URLs from it).
    public override string GetServerVariable(string name) { return name == "HTTPS" ? "off" : base.GetServerVariable(name); }
    public override byte[] GetPreloadedEntityBody() { return body; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }

    public override string GetKnownRequestHeader(int index)
    {
      return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
    }

    public override string GetUnknownRequestHeader(string name)
    {
      foreach (string[] header in headers)
        if (string.Equals(header[0], name, StringComparison.OrdinalIgnoreCase)) return header[1];
      return null;
    }

    public override string[][] GetUnknownRequestHeaders()
    {
      List<string[]> unknown = new List<string[]>();
      foreach (string[] header in headers)
        if (GetKnownRequestHeaderIndex(header[0]) < 0) unknown.Add(header);
      return unknown.ToArray();
    }

    public override void SendStatus(int statusCode, string statusDescription)
    {
      Answer.Status = statusCode;
      Answer.Reason = statusDescription;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
      Answer.Headers.Add(new string[] { GetKnownResponseHeaderName(index), value });
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
      Answer.Headers.Add(new string[] { name, value });
    }

    public override void SendResponseFromMemory(byte[] data, int length)
    {
      Output.Write(data, 0, length);
    }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
      using (FileStream file = File.OpenRead(filename))
      {
        file.Seek(offset, SeekOrigin.Begin);
        byte[] data = new byte[length < 0 ? file.Length - offset : length];
        int read = file.Read(data, 0, data.Length);
        Output.Write(data, 0, read);
      }
    }

    public override void FlushResponse(bool finalFlush) { }

    public override void EndOfRequest()
    {
      Done.Set();
    }
  }
}
