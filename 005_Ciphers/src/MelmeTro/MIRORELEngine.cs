using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace MelmeTro
{
  /// <summary>
  /// Runs operations, scripts and feed URLs for the console and the web hosts.
  /// </summary>
  public partial class MIRORELEngine : IDisposable
  {
    private readonly string home;
    private readonly string libdir;
    /// <summary>The name of this build, as the loggers report it: the version of the assembly.</summary>
    public static readonly string BUILD_NAME = typeof(MIRORELEngine).Assembly.GetName().Version.ToString();

    /// <summary>Scripts are read in the platform's encoding instead of UTF-8 (@platform-encoded scripts).</summary>
    public static bool usePlatformEncodedScripts;

    /// <summary>Output strings are written in the platform's encoding instead of UTF-8.</summary>
    public static bool outputPlatformEncodedStrings;
    private Stream response;
    private Stream template;
    private HttpClientSettings http;
    private Hashtable input = new Hashtable();

    /// <summary>The context of the last operation run; the web hosts read the request behind it.</summary>
    public MIRORELContext context;

    /// <summary>Operation types by name (fileListDir), built once from this assembly and the ones in libdir.</summary>
    private static Hashtable operations;

    /// <summary>The home folder of the last engine made: the application's root outside a web request.</summary>
    private static string appRoot;

    public MIRORELEngine(string home, string libdir)
    {
      this.home = home;
      this.libdir = libdir;
      appRoot = home;
      Open();
    }

    public static string GetAppRoot()
    {
      return appRoot;
    }

    public void SetPlatformEncodedScripts(bool value) { usePlatformEncodedScripts = value; }

    public void SetPlatformEncodedOutput(bool value) { outputPlatformEncodedStrings = value; }

    public void SetResponseStream(Stream stream) { response = stream; }

    public void SetTemplateStream(Stream stream) { template = stream; }

    public void SetHttpParams(HttpClientSettings settings) { http = settings; }

    /// <summary>
    /// Takes the inputs into the request context, which is set up for them when there is none yet;
    /// one already made keeps what was set on it.
    /// </summary>
    public void SetInput(Hashtable inputs)
    {
      input = inputs;
      if (context == null)
        SetUp();
      else
        host.ApplyParameters(context, input);
    }

    /// <summary>The context operations run in; made for the inputs given so far when there is none yet.</summary>
    public MIRORELContext GetContext()
    {
      if (context == null)
        SetUp();
      if (context == null)
        throw new MIRORELException("mirorel:context", "The runtime that runs operations is not in this build.");
      return context;
    }

    public MIRORELItem CreateItem()
    {
      return GetContext().CreateItem();
    }

    /// <summary>
    /// Calls an operation by its name: it runs with the inputs and its items go to the response
    /// stream, or with the help flag (@infocon) its info is written instead.
    /// </summary>
    public void Call(string name)
    {
      MIRORELOperation operation = FindOperation(name);
      // A script file or a feed URL is opened by the runtime, as mirorel:call opens them.
      if (operation == null && !File.Exists(name) && name.IndexOf("://") < 0)
      {
        throw new MIRORELException("mirorel:call", "Unknown operation: " + name);
      }

      bool ran = false;
      Run(name, ref ran);
      if (ran)
        return;
      // Without the runtime, the help flag still gets the operation's info as it stands.
      if (input.ContainsKey("@infocon"))
      {
        Write(operation.Info() + "\n");
        return;
      }
      throw new MIRORELException("mirorel:call", "The runtime that runs operations is not in this build; " + name + " cannot run.");
    }

    /// <summary>Makes the runtime's request handler, which reads the settings (the event operations' names) (MIRORELEngine.Run.cs).</summary>
    partial void Open();

    /// <summary>Creates the runtime's request context for the inputs (MIRORELEngine.Run.cs).</summary>
    partial void SetUp();

    /// <summary>Runs the operation of that name in the request context (MIRORELEngine.Run.cs).</summary>
    partial void Run(string name, ref bool ran);

    public void Compile(string file, string encoding, string lang)
    {
      Write(((Asn1Codec.OperationContext)GetContext()).GetSource().Render(file, encoding, lang));
    }

    public void Dispose()
    {
      if (response != null) response.Flush();
      Release();
    }

    /// <summary>Stops the runtime's request handler: its event worker (MIRORELEngine.Run.cs).</summary>
    partial void Release();

    private void Write(string text)
    {
      if (response == null) return;
      byte[] bytes = (outputPlatformEncodedStrings ? Encoding.Default : new UTF8Encoding(false)).GetBytes(text);
      response.Write(bytes, 0, bytes.Length);
      response.Flush();
    }

    private MIRORELOperation FindOperation(string name)
    {
      return CreateOperation(name, libdir);
    }

    /// <summary>
    /// A new instance of the operation of that name; a full type name (MelmeTro.FileOps.ListDir) is
    /// accepted as well. Null when there is none.
    /// </summary>
    internal static MIRORELOperation CreateOperation(string name, string libdir)
    {
      if (name == null) return null;
      Hashtable table = GetOperations(libdir);
      Type type = (Type)table[name];
      if (type == null)
      {
        foreach (Type t in table.Values)
        {
          if (t.FullName == name) { type = t; break; }
        }
      }
      return type == null ? null : (MIRORELOperation)Activator.CreateInstance(type);
    }

    /// <summary>
    /// The operations of this assembly and of the assemblies in libdir. The name of an operation is the
    /// prefix of its namespace (FileOps: file, the BeldeVio namespace: mirorel) followed by the class name.
    /// </summary>
    private static Hashtable GetOperations(string libdir)
    {
      lock (typeof(MIRORELEngine))
      {
        if (operations != null) return operations;
        Hashtable table = new Hashtable();
        List<Assembly> assemblies = new List<Assembly>();
        assemblies.Add(Assembly.GetExecutingAssembly());
        if (libdir != null && Directory.Exists(libdir))
        {
          foreach (string file in Directory.GetFiles(libdir, "*.dll"))
          {
            try
            {
              assemblies.Add(Assembly.LoadFrom(file));
            }
            catch (Exception)
            {
              // A file that is not a loadable assembly holds no operations.
            }
          }
        }
        foreach (Assembly assembly in assemblies)
        {
          Type[] types;
          try
          {
            types = assembly.GetTypes();
          }
          catch (ReflectionTypeLoadException e)
          {
            types = e.Types;
          }
          foreach (Type type in types)
          {
            if (type == null || !type.IsClass || type.IsAbstract || !typeof(MIRORELOperation).IsAssignableFrom(type)
                || type.GetConstructor(Type.EmptyTypes) == null)
              continue;
            string name = OperationName(type);
            if (name != null && !table.ContainsKey(name))
              table[name] = type;
          }
        }
        operations = table;
        return operations;
      }
    }

    /// <summary>MelmeTro.FileOps.ListDir gives fileListDir; a namespace without "Ops" gives no name.</summary>
    private static string OperationName(Type type)
    {
      string ns = type.Namespace;
      if (ns == null) return null;
      string last = ns.Substring(ns.LastIndexOf('.') + 1);
      string prefix;
      if (last == "BeldeVio")
      {
        prefix = "mirorel";
      }
      else
      {
        int ops = last.IndexOf("Ops");
        if (ops <= 0) return null;
        prefix = char.ToLower(last[0]) + last.Substring(1, ops - 1);
      }
      return prefix + type.Name;
    }
  }
}
