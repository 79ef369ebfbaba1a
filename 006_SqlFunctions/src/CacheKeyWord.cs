using System;
using System.IO;


namespace SqlFunctions
{
  /// <summary>
  /// Built from a cache element whose parent must be in the "script" namespace. Execute decides per
  /// request whether to replay a cached file or to capture fresh output, and WriteHeaders and
  /// CompleteWrite finish that capture afterwards.
  /// </summary>
  internal sealed class CacheKeyWord : KeywordBase
  {
    private XmlElementNode element;

    /// <summary>
    /// Set only in Execute when a fresh copy is captured, and closed by CompleteWrite; it stays
    /// null on a hit or a key-based run.
    /// </summary>
    private TeeStream cacheStream = null;

    private String priority = "default";

    /// <summary>
    /// -1 marks that no duration attribute was given; the constructor then requires a dependency
    /// instead whenever a file is used.
    /// </summary>
    internal long durationMinutes = -1;

    private FormatTemplate fileTemplate = null;

    private FormatTemplate dependencyTemplate = null;

    private FormatTemplate keyTemplate = null;

    private FormatTemplate updateTemplate = null;

    private String cacheFilePath = null;

    private String tableName = null;

    private String cacheKey = null;

    public bool Cacheable = true;

    /// <summary>
    /// Becomes true once cached content has been replayed in full or the validity check fails;
    /// WriteHeaders then skips writing.
    /// </summary>
    private bool completed = false;

    private int format = 0;

    private String sourcePath = null;

    public CacheKeyWord(XmlElementNode node) : base()
    {
      element = node;
      sourcePath = element.Document.x;
      KeywordFactory.Create(element.GetParent());
      // The parent check runs before any attribute is parsed, so a misplaced element fails even
      // when its attributes are valid.
      bool ok = element.GetParent().GetNamespaceUri().Equals("script");
      if (!ok)
      {
        throw new LocatedMirorelException("mirorel:cache", "Only results of a script can be cached, mirorel:cache cannot be a child of " + element.GetParent().GetPrefix() + ".", element);
      }
      int index = 0;
      ListEnumerator attributes = element.Attributes.CreateReader();
      while (attributes.HasMore())
      {
        XmlAttributeNode attribute = (XmlAttributeNode) attributes.NextItem();
        String name = attribute.GetLocalName();
        String value = attribute.GetValue();
        ok = name.Equals("duration");
        if (ok)
        {
          try
          {
            // Parsed as int and widened to long; a non-numeric value such as "ten" becomes the
            // located exception below.
            durationMinutes = int.Parse(value);
          }
          catch (Exception)
          {
            throw new LocatedMirorelException("mirorel:cache", "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", element);
          }
        }
        else
        {
          ok = name.Equals("file");
          if (ok)
          {
            fileTemplate = new FormatTemplate(value, element);
          }
          else
          {
            ok = name.Equals("key");
            if (ok)
            {
              keyTemplate = new FormatTemplate(value, element);
            }
            else
            {
              ok = name.Equals("update");
              if (ok)
              {
                this.updateTemplate = new FormatTemplate(value, element);
              }
              else
              {
                ok = name.Equals("priority");
                if (ok)
                {
                  // Matching is case-insensitive and the lowercased value is stored, so "High" is
                  // kept as "high"; both spellings of not-removable are accepted.
                  value = value.ToLower();
                  ok = value.Equals("low") || value.Equals("belownormal") || value.Equals("normal") || value.Equals("abovenormal") || value.Equals("high") || value.Equals("notremovable") || value.Equals("notremoveable");
                  if (!ok)
                  {
                    throw new LocatedMirorelException("mirorel:cache", "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", element);
                  }
                  priority = value;
                }
                else
                {
                  ok = name.Equals("dependency");
                  if (ok)
                  {
                    dependencyTemplate = new FormatTemplate(value, element);
                  }
                  else
                  {
                    ok = name.Equals("format");
                    if (ok)
                    {
                      value = value.ToLower();
                      // rss is the only accepted value, and it maps to 0, the same as the default.
                      ok = value.Equals("rss");
                      if (ok)
                      {
                        format = 0;
                      }
                      else
                      {
                        throw new LocatedMirorelException("mirorel:cache", "Format must be one of the following: Rss.", element);
                      }
                    }
                    else
                    {
                      ok = name.Equals("table");
                      if (ok)
                      {
                        tableName = value;
                      }
                      else
                      {
                        // Any attribute outside the recognised names aborts construction.
                        throw new LocatedMirorelException("mirorel:cache", "Unknown attribute " + name + ".", element);
                      }
                    }
                  }
                }
              }
            }
          }
        }
        index++;
      }
      // A file cache needs an expiry rule: when file is set, duration or dependency must be
      // present as well. A key alone needs neither.
      ok = durationMinutes != -1 || dependencyTemplate != null || fileTemplate == null;
      if (!ok)
      {
        throw new LocatedMirorelException("mirorel:cache", "The 'duration' (in minutes) or dependency must be specified to use the file cache.", element);
      }
      // At least one storage target is required. If both are given, Execute takes the key path and
      // never touches the file.
      ok = fileTemplate != null || keyTemplate != null;
      if (!ok)
      {
        throw new LocatedMirorelException("mirorel:cache", "Either a file or a key must be specified to cache contents.", element);
      }
    }

    public void WriteHeaders(RequestContext context, ObjectList items)
    {
      // Nothing happens after a replay or when Execute set no path or key. Only a file path leads
      // to writing the items, and any failure there is swallowed.
      bool ok = completed || (this.cacheFilePath == null && cacheKey == null);
      if (!ok)
      {
        try
        {
          ok = this.cacheFilePath != null;
          if (ok)
          {
            FeedCacheSource.CacheFeedItems(context, items, this.cacheFilePath);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    private void LookupKeyCache(RequestContext context)
    {
    }

    public void Execute(RequestContext context)
    {
      String fileName = null;
      bool forceUpdate;
      String updateValue;
      FileService fileService;
      long reference, limit;
      bool exists;
      long cacheModified, dependencyModified;
      Exception error;
      String dependencies;
      FileHandle source;
      bool valid;
      FileCacheStream cacheFile;
      TeeStream tee;
      // Cacheable turns false only when the source path ends in .rst or .aspx and the context has
      // a stream. That false value is what later routes a hit to the raw byte copy and a miss to
      // the tee capture.
      bool flag = sourcePath == null || !(sourcePath.EndsWith(".rst") || sourcePath.EndsWith(".aspx")) || (context.GetStreamField() == null);
      if (!flag)
      {
        Cacheable = false;
      }
      flag = keyTemplate != null;
      if (flag)
      {
        // The key is prefixed with the current base URL, so equal keys under different base URLs
        // stay distinct. The key path returns before any file work.
        cacheKey = StringHelpers2.GetCurrentBaseUrl() + "_" + keyTemplate.Evaluate(context);
        LookupKeyCache(context);
        return;
      }
      forceUpdate = false;
      flag = this.updateTemplate != null;
      if (flag)
      {
        updateValue = this.updateTemplate.Evaluate(context);
        // Only an update value matching "true" through this helper forces a rebuild. Forcing skips
        // the existence probe, so exists stays false and the cache is treated as missing.
        flag = StringUtil.n(updateValue, "true");
        if (flag)
        {
          forceUpdate = true;
        }
      }
      // fileTemplate is non-null here because the constructor demands a file or a key, and the key
      // case has already returned.
      fileName = fileTemplate.Evaluate(context);
      this.cacheFilePath = StringHelpers2.ResolvePath(context, fileName);
      fileService = (FileService) context.CreateService("file.service");
      reference = 0;
      limit = 0;
      exists = false;
      cacheModified = 0;
      dependencyModified = 0;
      flag = forceUpdate;
      if (!flag)
      {
        try
        {
          // If this call throws, exists stays false and the exception is only kept in error, so an
          // unreadable or absent cache file counts as a miss, not a failure.
          cacheModified = fileService.Nx(this.cacheFilePath);
          exists = true;
        }
        catch (Exception ex)
        {
          error = ex;
        }
      }
      // With dependencies, the cache stays fresh while the newest dependency value is below
      // cacheModified. The dependency list is evaluated only when the cache exists.
      flag = exists && dependencyTemplate != null;
      if (flag)
      {
        dependencies = dependencyTemplate.Evaluate(context);
        flag = dependencies.Equals("");
        if (flag)
        {
          throw new NamedException("mirorel:cache", "The dependency list should not be empty.");
        }
        else
        {
          dependencyModified = GetDependencyTimestamp(dependencies, fileService);
        }
        reference = dependencyModified;
        limit = cacheModified;
      }
      else
      {
        // Duration rule: with duration 10 and cacheModified 1,000,000 ms, limit is 1,000,000 +
        // 600,000 = 1,600,000, so the cache is served while the current time is below that.
        reference = SystemHelper.NowUnixMillis();
        limit = cacheModified + durationMinutes * 60 * 1000;
      }
      source = new FileHandle(sourcePath);
      // A hit also requires the script source itself to be older than the cache file, so editing
      // the script forces a rebuild.
      flag = exists && reference < limit && source.GetLastModified() < cacheModified;
      if (flag)
      {
        valid = IsCacheValid(context, fileName, cacheModified);
        flag = !valid;
        if (!flag)
        {
          flag = !Cacheable;
          if (!flag)
          {
            FeedCachedContent(context, fileService);
          }
          else
          {
            CopyCachedContent(context, fileService);
          }
        }
        else
        {
          completed = true;
        }
      }
      else
      {
        // On a miss, capture happens only when Cacheable is false. The existing stream is wrapped
        // in a tee that also writes to the cache file, and the tee becomes the input stream.
        flag = Cacheable;
        if (!flag)
        {
          try
          {
            cacheFile = new FileCacheStream(this.cacheFilePath, context);
            tee = new TeeStream(context.GetStreamField(), cacheFile, context);
            cacheStream = tee;
            context.SetInputStream(tee);
          }
          catch (Exception ex)
          {
            error = ex;
            // Failing to open the cache file is reported and the request carries on uncached.
            // cacheStream stays null, so CompleteWrite does nothing.
            context.outputSettings.I("Could not open the cache file " + this.cacheFilePath + ".", error);
          }
        }
      }
    }

    /// <summary>
    /// Returns the larger of latest and the value the service gives for a file, or for each direct
    /// entry of a directory when recurse is true. Children are visited with recurse false, so a
    /// nested subdirectory adds nothing: for dir/a giving 5 and dir/sub/b giving 9, the result is
    /// 5.
    /// </summary>
    private long GetLatestModified(String path, FileService2 service, long latest, bool recurse)
    {
      long result = latest;
      String kind = service.cA(path, "");
      bool flag = kind.Equals("file");
      if (flag)
      {
        long modified = service.Nx(path);
        if (modified > result)
        {
          result = modified;
        }
      }
      else
      {
        flag = kind.Equals("dir") && recurse;
        if (flag)
        {
          FileEntry[] entries = service.sN(path, "*", "");
          if (entries != null)
          {
            for (int index = 0; index < entries.Length; index++)
            {
              long modified = GetLatestModified(entries[index].FullPath, service, result, false);
              if (modified > result)
              {
                result = modified;
              }
            }
          }
        }
      }
      return result;
    }

    private long GetDependencyTimestamp(String dependencies, FileService service)
    {
      long latest = 0;
      // Dependencies are comma-separated. Each is checked in turn, starting from 0, and the
      // largest value wins.
      ObjectList paths = StringHelpers2.SplitTokens(dependencies, ",");
      for (int index = 0; index < paths.GetCount(); index++)
      {
        String dependency = (String) paths.GetAt(index);
        try
        {
          long modified = 0;
          // A FileService2 lets directories contribute their direct entries, while a plain
          // FileService treats each dependency as a single path.
          bool isLoader = service is FileService2;
          if (isLoader)
          {
            modified = GetLatestModified(dependency, (FileService2) service, latest, true);
          }
          else
          {
            modified = service.Nx(dependency);
          }
          if (modified > latest)
          {
            latest = modified;
          }
        }
        catch (Exception ex)
        {
          // The first failing dependency stops the whole check and is named in the error, so
          // Execute throws rather than serving the cache.
          throw new NamedException("mirorel:cache", "Could not check the last modified time for the dependency: " + dependency + ". The error was " + ErrorFormatter.k(ex));
        }
      }
      long result = latest;
      return result;
    }

    /// <summary>
    /// Streams the cache file to the response in 2048-byte chunks until ReadBuffer returns -1.
    /// completed is set only after the last chunk, so an exception leaves it false, and the stream
    /// is still closed in finally.
    /// </summary>
    private void CopyCachedContent(RequestContext context, FileService service)
    {
      StreamWrapper stream = null;
      try
      {
        byte[] buffer = new byte[2048];
        stream = (StreamWrapper) service.sH(this.cacheFilePath, "r", false);
        int count;
        while ((count = stream.ReadBuffer(buffer)) != -1)
        {
          context.GetStreamField().WriteRange(buffer, 0, count);
        }
        completed = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        bool opened = stream != null;
        if (opened)
        {
          try
          {
            stream.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Uses the same read loop as CopyCachedContent, but each chunk is converted and fed to an RSS
    /// parser bound to the context instead of being written as bytes.
    /// </summary>
    private void FeedCachedContent(RequestContext context, FileService service)
    {
      StreamWrapper stream = null;
      RssFeedParser parser = new RssFeedParser(context);
      try
      {
        byte[] buffer = new byte[2048];
        stream = (StreamWrapper) service.sH(this.cacheFilePath, "r", false);
        int count;
        while ((count = stream.ReadBuffer(buffer)) != -1)
        {
          parser.Feed(ByteConverter.I(buffer, 0, count));
        }
        completed = true;
      }
      catch (Exception)
      {
      }
      finally
      {
        bool opened = stream != null;
        if (opened)
        {
          try
          {
            stream.Close();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    private bool IsCacheValid(RequestContext context, String fileName, long modified)
    {
      bool valid = true;
      bool result = valid;
      return result;
    }

    public bool IsComplete()
    {
      bool result = completed;
      return result;
    }

    public void CompleteWrite(RequestContext context, Exception exception)
    {
      try
      {
        // The capture is closed only when one was opened and the request ended without an
        // exception. Close failures are reported, not rethrown.
        bool skip = cacheStream == null || exception != null;
        if (!skip)
        {
          cacheStream.CloseCache();
        }
      }
      catch (Exception ex)
      {
        context.outputSettings.I("Could not write to the cache.", ex);
      }
    }

    /// <summary>
    /// Only the default code builder is supported; any other builder rejects the element itself.
    /// </summary>
    public void Compile(CodeBuilderBase builder)
    {
      bool isDefault = builder is DefaultCodeBuilder;
      if (isDefault)
      {
        CompileDefault((DefaultCodeBuilder) builder);
      }
      else
      {
        builder.ThrowNotSupported("mirorel:cache");
      }
    }

    private void CompileDefault(DefaultCodeBuilder builder)
    {
      // Compiling this element on its own always fails.
      throw new NamedException("mirorel:compile", "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
    }

    public String Serialize(CodeBuilderBase builder)
    {
      String code;
      bool isDefault = builder is DefaultCodeBuilder;
      if (isDefault)
      {
        code = SerializeDefault((DefaultCodeBuilder) builder);
      }
      else
      {
        builder.ThrowNotSupported("mirorel:cache");
        code = null;
      }
      return code;
    }

    private String SerializeDefault(DefaultCodeBuilder builder)
    {
      String variable, result;
      bool hasElement = element != null;
      if (hasElement)
      {
        builder.WriteDescription(element).NewLine();
      }
      // The constructor values are emitted in a fixed order, with the last argument passed as the
      // literal text "getFileBeingParsed()". That order has to match what the emitted code
      // expects.
      variable = builder.DeclareVariable("MIRORELCacheKeyWord", new object[] { durationMinutes, fileTemplate, keyTemplate, priority, dependencyTemplate, format, tableName, this.updateTemplate, "getFileBeingParsed()" });
      builder.EndStatement();
      result = variable;
      return result;
    }

    /// <summary>
    /// Replaces the path taken from the document. Execute reads it both for the Cacheable check and
    /// for the comparison against the source file's last modified value.
    /// </summary>
    public void SetSourcePath(String path)
    {
      sourcePath = path;
    }

  }

  /// <summary>
  /// Turns each applied item into an RSS row and passes it to the event sender.
  /// </summary>
  internal sealed class CacheResponseFilter : ISchemaApplier
  {
    private EventSender sender = null;

    public CacheResponseFilter(EventSender eventSender) : base()
    {
      sender = eventSender;
    }

    public void ApplySchema(RequestContext context, AttributeItem item)
    {
      RssItem rssItem;
      // Without a sender, items are dropped silently.
      bool hasSender = sender != null;
      if (hasSender)
      {
        rssItem = new RssItem(item);
        // Each row is marked open before it is added.
        rssItem.SetOpen(true);
        sender.AddRow(rssItem);
      }
    }

  }

}
