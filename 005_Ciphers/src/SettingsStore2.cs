/*
 * Exposes application settings as an annotation source whose values live in the 'appSettings' feed
 * under the 'settings:' prefix. Reads go through Fetch, which calls the feed with GET when the
 * shared static cache is empty and with GETIFNEW otherwise, then returns that cache. The store
 * passes itself as the metadata handler, and its WriteEntry forwards items to SaveSettings, which
 * fills a fresh cache item from them. Writes send SET or DELETE requests and then clear the cache,
 * so the next read asks for a full GET. Every use of the cache field is serialized on one static
 * lock shared by all instances.
 */
using System;

using MelmeTro;

namespace Ciphers
{
  internal sealed class SettingsStore2 : ItemAttributeBase, IMetadataHandler
  {
    public const string DefaultSettingsName = "_settings";
    private const string SettingsFeedName = "appSettings";
    private const string SettingsPrefix = "settings";

    /// <summary>
    /// There is one lock for every instance because the cache is static. Because C# locks are
    /// re-entrant on the same thread, ResetCache can run inside the writers' lock without deadlock.
    /// </summary>
    private static object syncRoot = new object();
    private static AnnotationSource cache = null;

    public SettingsStore2(FeedContext context)
    {
      Info = context;
      DynamicTempName = DefaultSettingsName;
    }

    public override AnnotationSource CloneWithValues(string name, bool recursive)
    {
      return new SettingsStore2(Info);
    }

    public override string ResolveValue(string name, bool recursive)
    {
      // When ld(name) is false, the first part from ud becomes the name. A second part, if
      // present, is turned into the index by od with 1 as the fallback. Any exception there keeps
      // index 1.
      int index = 1;
      if (!ExpressionEvaluator.ld(name))
      {
        string[] parts = ExpressionEvaluator.ud(name, true, '#');
        name = parts[0];
        if (parts.Length > 1)
        {
          try
          {
            index = ExpressionEvaluator.od(parts[1], 1);
          }
          catch (Exception)
          {
          }
        }
      }

      return ResolveValueAt(name, recursive, index);
    }

    public override string ResolveValueAt(string name, bool recursive, int index)
    {
      return Fetch(Info, this).Q("settings:" + name, index);
    }

    public override ObjectList ResolveValues(string name, bool recursive)
    {
      ObjectList list;
      try
      {
        list = Fetch(Info, this).ResolveValues("settings:" + name, recursive);
      }
      catch (MIRORELException)
      {
        list = null;
      }
      return list;
    }

    public override void AppendValue(string name, string value)
    {
      AnnotationSource request = Info.NewItem();
      request.AppendValue("action", "SET");
      request.AppendValue("settings:" + name, value);
      lock (syncRoot)
      {
        Call(Info, SettingsFeedName, request, this);
        ResetCache();
      }
    }

    public override ObjectList FindMatching(string name, bool recursive)
    {
      ObjectList names = new ObjectList();
      if (ExpressionEvaluator.ld(name))
      {
        name = "*";
      }

      try
      {
        ObjectList attrs = Fetch(Info, this).U("settings:" + name);
        foreach (object attr in attrs)
        {
          // Strips 'settings:' (the prefix length plus the colon, 9 characters), so
          // 'settings:theme' is returned as 'theme'.
          names.Add(((string)attr).Substring(SettingsPrefix.Length + 1));
        }
      }
      catch (Exception e)
      {
        // Errors are logged rather than thrown, and any names gathered before the failure are
        // still returned.
        MIRORELLogService log = (MIRORELLogService)Info.CreateService("log.service");
        log.LogError(e);
      }

      return names;
    }

    public override void RemoveAttribute(string name)
    {
      // Names containing ':' are rejected before any request is sent. The DELETE carries an empty
      // value for the one named setting.
      if (name.IndexOf(':') > -1)
      {
        throw new MIRORELException("clearAttr", "The Settings item only supports delete one attribute at one time.");
      }

      AnnotationSource request = Info.NewItem();
      request.AppendValue("action", "DELETE");
      request.AppendValue("settings:" + name, "");
      lock (syncRoot)
      {
        Call(Info, SettingsFeedName, request, this);
        ResetCache();
      }
    }

    public override void CopyFrom(AnnotationSource source, bool recursive)
    {
      AnnotationSource request = Info.NewItem();
      request.AppendValue("action", "SET");

      foreach (object attr in source.U("*"))
      {
        string attrName = attr.ToString();
        // Indices passed to Q start at 1. Every value goes into the single SET request under
        // 'settings:' plus the name and a trailing '#'.
        for (int i = 0; i < source.w(attrName); i++)
        {
          string value = source.Q(attrName, i + 1);
          request.AppendValue("settings:" + attrName + "#", value);
        }
      }

      lock (syncRoot)
      {
        Call(Info, SettingsFeedName, request, this);
        ResetCache();
      }
    }

    public override int CountValuesFor(string name, bool recursive)
    {
      return Fetch(Info, this).w("settings:" + name);
    }

    public void SaveSettings(FeedContext context, AnnotationSource item)
    {
      lock (syncRoot)
      {
        cache = Info.NewItem();
        cache.CopyFrom(item, false);
      }
    }

    private static void ResetCache()
    {
      lock (syncRoot)
      {
        cache = null;
      }
    }

    private static AnnotationSource Fetch(FeedContext context, IMetadataHandler handler)
    {
      lock (syncRoot)
      {
        AnnotationSource request = context.NewItem();
        // After the call this returns whatever SaveSettings last stored in cache, which can be
        // null if no entry was written back.
        request.AppendValue("action", cache == null ? "GET" : "GETIFNEW");
        Call(context, SettingsFeedName, request, handler);
        return cache;
      }
    }

    private static void Call(FeedContext context, string feed, AnnotationSource request, IMetadataHandler handler)
    {
      context.CallFunction(feed, request, handler, context.NewItem(), null);
    }
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        SaveSettings(context, item);
    }
  }
}
