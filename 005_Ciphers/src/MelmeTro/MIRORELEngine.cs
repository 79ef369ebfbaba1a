using System;
using System.Collections;
using System.IO;
using System.Text;

namespace MelmeTro
{
  /// <summary>
  /// Runs operations, scripts and feed URLs for the console and the web hosts.
  /// </summary>
  public class MIRORELEngine : IDisposable
  {
    private readonly string home;
    private readonly string libdir;
    private bool platformScripts;
    private bool platformOutput;
    private Stream response;
    private Stream template;
    private HttpClientSettings http;
    private Hashtable input = new Hashtable();

    public MIRORELEngine(string home, string libdir)
    {
      this.home = home;
      this.libdir = libdir;
    }

    public void SetPlatformEncodedScripts(bool value) { platformScripts = value; }

    public void SetPlatformEncodedOutput(bool value) { platformOutput = value; }

    public void SetResponseStream(Stream stream) { response = stream; }

    public void SetTemplateStream(Stream stream) { template = stream; }

    public void SetHttpParams(HttpClientSettings settings) { http = settings; }

    public void SetInput(Hashtable inputs) { input = inputs; }

    public void Call(string name)
    {
      throw new MIRORELException("engine:call", "Unknown operation: " + name);
    }

    public void Compile(string file, string encoding, string lang)
    {
      throw new MIRORELException("engine:compile", "Cannot compile: " + file);
    }

    public void Dispose()
    {
      if (response != null) response.Flush();
    }
  }
}
