/*
 * Collects every byte written into an in-memory buffer and only stores it when Flush is called,
 * either into the ASP.NET cache or into a file. Which of the two Flush takes is decided by the
 * state flag that each constructor sets (exposed by IsFileStorage). The cache path can attach a
 * file dependency built by CreateDependency from a comma-separated list. The file path writes
 * through the "file.service" service obtained from the context.
 */
using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers
{
  using MelmeTro;
  using System;
  using System.IO;
  using System.Web;
  using System.Web.Caching;
  internal sealed class CacheEntryWriter : StreamWrapper
  {
    /// <summary>
    /// Grows with every Write and is never cleared, so each Flush stores all bytes written since
    /// construction.
    /// </summary>
    private ByteBuffer buffer;
    private string priority;
    private string dependencies;
    private string fileName;
    /// <summary>
    /// Position holds the expiry in minutes; IsDone selects the Flush target, true meaning the file
    /// branch.
    /// </summary>
    private PasswordKeyReader.ParseState state;

    /// <summary>
    /// Sets IsDone to true and stores minutes in Position, so for example minutes 5 later gives an
    /// absolute expiry five minutes after Flush.
    /// </summary>
    public CacheEntryWriter(string cacheKey, int minutes, string priority, string dependencies)
    {
      this.state = new PasswordKeyReader.ParseState();
      this.buffer = null;
      int num = 0;
      this.state.Position = num;
      this.priority = "";
      this.dependencies = null;
      this.Label = null;
      this.state.IsDone = true;
      this.Options = null;
      this.fileName = null;
      this.buffer = new ByteBuffer();
      int num1 = minutes;
      this.state.Position = num1;
      this.dependencies = dependencies;
      this.Label = cacheKey;
      this.priority = priority;
    }

    /// <summary>
    /// Leaves Position at 0 and sets IsDone to false, so Flush takes the cache branch with no
    /// absolute expiry, using the priority instead.
    /// </summary>
    public CacheEntryWriter(string fileName, FeedContext context)
    {
      this.state = new PasswordKeyReader.ParseState();
      this.buffer = null;
      int num = 0;
      this.state.Position = num;
      this.priority = "";
      this.dependencies = null;
      this.Label = null;
      this.state.IsDone = true;
      this.Options = null;
      this.fileName = null;
      this.state.IsDone = false;
      this.buffer = new ByteBuffer();
      this.Options = context;
      this.fileName = fileName;
    }

    public string GetFileName()
    {
      return this.fileName;
    }

    public string GetCacheKey()
    {
      return this.Label;
    }

    public bool IsFileStorage()
    {
      return this.state.IsDone;
    }

    public void SetFileName(string f)
    {
      this.fileName = f;
    }

    public void SetCacheKey(string d)
    {
      this.Label = d;
    }

    /// <summary>
    /// Splits fileNames on commas and resolves each part against the context to a full path, so
    /// "a.xml,b.xml" gives one dependency on both resolved files.
    /// </summary>
    public static CacheDependency CreateDependency(string fileNames, FeedContext context)
    {
      ObjectList parts = StringUtil.SplitTokens(fileNames, ",");
      string[] strArrays1 = new string[parts.GetCount()];
      int num = 0;
      while (num < parts.GetCount())
      {
        strArrays1[num] = StringUtil.ResolveFullPath(context, (string)parts.ItemAt(num));
        num++;
      }
      return new CacheDependency(strArrays1);
    }

    /// <summary>
    /// The buffer is read once up front and the same array is used by whichever branch runs; with
    /// no key or no file name nothing is stored.
    /// </summary>
    public override void Flush()
    {
      byte[] numArray = (byte[])this.buffer.B();
      if (!this.state.IsDone)
      {
        if (this.Label != null)
        {
          CacheDependency cacheDependency = null;
          if (this.dependencies != null)
          {
            cacheDependency = CacheEntryWriter.CreateDependency(this.dependencies, this.Options);
          }
          // A positive minute count gives a fixed expiry from now; zero or less stores with no
          // expiry and the parsed priority.
          if (this.state.Position > 0)
          {
            HttpContext.Current.Cache.Insert(this.Label, numArray, cacheDependency, DateTime.Now.Add(new TimeSpan(0, this.state.Position, 0)), Cache.NoSlidingExpiration);
          }
          else
          {
            HttpContext.Current.Cache.Insert(this.Label, numArray, cacheDependency, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheKeywordHandler.ParseCachePriority(this.priority), null);
          }
        }
      }
      else if (this.fileName != null)
      {
        MIRORELFileService fileService = (MIRORELFileService)this.Options.CreateService("file.service");
        try
        {
          // Opens the file in "wf" mode, writes the whole buffer, then flushes it.
          StreamWrapper output = (StreamWrapper)fileService.OpenWrite(this.fileName, "wf", true);
          output.WriteRange(numArray, 0, numArray.Length);
          output.Flush();
        }
        catch (MIRORELException melmeTroException)
        {
          // Service errors surface to callers as IOException carrying the same message.
          throw new IOException(melmeTroException.GetMessage());
        }
      }
    }

    /// <summary>
    /// Writes only append to the buffer; nothing reaches cache or file until Flush.
    /// </summary>
    public override void Write(byte[] E)
    {
      this.buffer.I(E);
    }

    public override void Write(int I)
    {
      this.buffer.D(I);
    }

    internal sealed class CacheEntryState
    {
      internal byte[] Bytes;

      internal StreamWrapper Stream;

      internal CompressionInputStream Context;

      internal ByteBuffer Buffer;

      internal StreamBuffer Settings;

      // the decoded bytes waiting to be read (CodecStream's input side)
      internal ByteBufferStream D;

      internal int Length;

      internal CacheEntryState()
      {
      }
    }
  }
}
