/*
 * Wraps a compiled script that is found by name at run time and passes document and execute calls
 * through to it. The constructor builds the lookup name from the path's file name and class name
 * joined by a dot. LoadInner asks the feed context for a transformer under that name and, when it
 * is a CompiledScript, keeps it and stamps its document with a directory and path. LoadInner must
 * have found a script before GetInnerResult, Initialize or the CompiledScript members are called,
 * so callers check IsInnerLoaded first.
 */
using System;

namespace Ciphers
{
  internal sealed class ExternalFeed : CompiledScript
  {
    private string path;

    private string basePath;

    private CommonScratch inner;

    public ExternalFeed(string path, string basePath)
    {
      this.inner = new CommonScratch();
      this.inner.Data = null;
      this.path = path;
      this.basePath = basePath;
      object typeName;
      typeName = Pbkdf2.JoinStrings<string, string, string>(CodeBuilder.GetFileName(path), ".", CodeBuilder.GetClassName(path), 'ΐ', 'Θ');
      this.inner.FeedName = typeName as string;
    }

    public bool IsInnerLoaded()
    {
      bool res;
      res = this.inner.Data != null;
      return res;
    }

    public void LoadInner(FeedContext context)
    {
      object transformer;
      transformer = context.GetTransformer(this.inner.FeedName);

      // The `as` cast leaves the inner script null when the transformer is missing or is not a
      // CompiledScript, so IsInnerLoaded stays false and a later call can retry.
      this.inner.Data = transformer as CompiledScript;
      if (this.inner.Data != null)
      {
        ExternalFeed.ReportOutcome(context, this.inner.Data, this.basePath, this.path);
      }
    }

    public ODataSessionInfo GetInnerResult()
    {
      return this.inner.Data.GetDocument();
    }

    public void Initialize(FeedContext context)
    {
      this.inner.Data.Execute(context);
    }

    public static void ReportOutcome(FeedContext context, CompiledScript script, string directory, string path)
    {
      try
      {
        int index;
        // Any failure in resolving or splitting is swallowed: directory and path then keep
        // whatever values they held before the failing step.
        path = StringUtil.NormalizeSeparators(StringUtil.ResolvePathAgainst(context, directory, path));
        index = MelmeTro.MIRORELItemEventArgs.J<string>(path, '/', 'E', 0);
        // A position of zero or less gives an empty directory.
        if (index > 0)
        {
          directory = ByteConverter.Substring(path, 0, index);
        }
        else
        {
          directory = "";
        }
      }
      catch (System.Exception)
      {
      }
      script.GetDocument().SetDirectory(directory);
      script.GetDocument().SetPath(path);
    }

    ODataSessionInfo CompiledScript.GetDocument()
    {
      return GetInnerResult();
    }

    void CompiledScript.Execute(FeedContext context)
    {
      Initialize(context);
    }

    /// <summary>The name of the compiled script the feed runs and the script once found.</summary>
    private sealed class CommonScratch
    {
      internal string FeedName;
      internal CompiledScript Data;
    }
  }
}
