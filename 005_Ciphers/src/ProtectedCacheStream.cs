/*
 * Copies every write to an output stream and to a CacheEntryWriter, so the same bytes go to the
 * caller and into storage. By default errors from the cache writer are logged through the context
 * and swallowed, so the output keeps working. Flush ends both targets, while ReleaseStream ends
 * only the cache side.
 */
using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers
{
  using MelmeTro;
  using System;

  internal sealed class ProtectedCacheStream : StreamWrapper
  {
    /// <summary>
    /// When true, a failing cache write is logged and skipped; when false, the exception reaches
    /// the caller.
    /// </summary>
    public bool IgnoreErrors;

    private StreamWrapper output;

    /// <summary>
    /// Signer holds the cache writer and TargetStream holds the context used for logging.
    /// </summary>
    private ManifestWriter.WriterContext targets;

    public ProtectedCacheStream(StreamWrapper output, CacheEntryWriter cacheWriter, FeedContext context)
    {
      this.targets = new ManifestWriter.WriterContext();
      this.targets.TargetStream = null;
      this.IgnoreErrors = true;
      this.output = null;
      this.targets.Signer = null;
      this.output = output;
      this.targets.Signer = cacheWriter;
      this.targets.TargetStream = context;
    }

    public override void Flush()
    {
      if (this.output != null)
      {
        this.output.Flush();
        // Both targets are dropped after flushing, so later writes and Finish do nothing.
        this.output = null;
      }
      if (this.targets.Signer != null)
      {
        this.targets.Signer.Flush();
        this.targets.Signer = null;
      }
    }

    /// <summary>
    /// Stores the cached bytes now and detaches the cache writer while the output stays in use.
    /// </summary>
    public void ReleaseStream()
    {
      if (this.targets.Signer != null)
      {
        this.targets.Signer.Flush();
        this.targets.Signer = null;
      }
    }

    public CacheEntryWriter GetStream()
    {
      return this.targets.Signer;
    }

    /// <summary>
    /// Unlike Flush, Finish keeps both targets attached.
    /// </summary>
    public override void Finish()
    {
      if (this.output != null)
      {
        this.output.Finish();
      }
      if (this.targets.Signer != null)
      {
        this.targets.Signer.Finish();
      }
    }

    /// <summary>
    /// The output is written first; if it throws, the cache writer does not get the bytes.
    /// </summary>
    public override void Write(byte[] F)
    {
      if (this.output != null)
      {
        this.output.Write(F);
      }
      if (this.targets.Signer != null)
      {
        if (!this.IgnoreErrors)
        {
          this.targets.Signer.Write(F);
          return;
        }
        try
        {
          this.targets.Signer.Write(F);
        }
        catch (Exception exception1)
        {
          Exception exception = exception1;
          this.targets.TargetStream.Runtime.D("Could not write to cache stream.", exception);
        }
      }
    }

    public override void Write(int d)
    {
      if (this.output != null)
      {
        this.output.Write(d);
      }
      if (this.targets.Signer != null)
      {
        if (!this.IgnoreErrors)
        {
          this.targets.Signer.Write(d);
          return;
        }
        try
        {
          this.targets.Signer.Write(d);
        }
        catch (Exception exception1)
        {
          Exception exception = exception1;
          this.targets.TargetStream.Runtime.D("Could not write to cache stream.", exception);
        }
      }
    }
  }
}
