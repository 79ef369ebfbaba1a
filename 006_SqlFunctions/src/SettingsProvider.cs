/*
 * Exposes application settings as an attribute item whose names map to keys with a settings:
 * prefix. Every read goes through LoadSettings. Under a static lock it runs the appSettings named
 * function with GET, or with GETIFNEW once a cache exists, passing this object as the
 * ISchemaApplier, and returns whatever cachedSettings then holds. Only ApplySchema and ClearCache
 * change that cache. SetAttr, ClearAttr and CopyFrom send SET or DELETE requests through the same
 * function and then clear the cache, so the next read issues a full GET.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class SettingsProvider : ComputedItem, ISchemaApplier {
  /// Applies to all instances of Settings, not just this instance
  static private readonly Object syncRoot = new Object();
  /// <summary>
  /// Static, so one cached copy serves every instance; null means the next load sends GET instead
  /// of GETIFNEW.
  /// </summary>
  static private AttributeItem cachedSettings = null;

  /// Instance data
  private RequestContext context = null;
  public SettingsProvider(RequestContext context) {
    this.context = context;
    this.ItemName = "_settings";
  }

  /// <summary>
  /// Ignores the name and the resolve flag; the result is a fresh provider over the same context
  /// and the same shared cache.
  /// </summary>
  public override AttributeItem CreateFiltered(String name, bool resolve) {
    SettingsProvider filtered = new SettingsProvider(this.context);
    AttributeItem result = filtered;
    return result;
  }
  public override String GetAttr(String name, bool resolve) {
    // The default index 1 is the first value, and a name such as theme#3 asks for the third. Any
    // exception while parsing the suffix is swallowed, and the index stays 1.
    int index = 1;
    if (Utilities.IsNullOrEmpty(name) == false) {
      String[] parts = Utilities.SplitChar(name, true, '#');
      name = parts[0];
      if (parts.Length > 1)         try {
          index = Utilities.ParseInt(parts[1], index);
        } catch (Exception) {
        }
    }
    String value = this.GetIndexedAttr(name, resolve, index);
    return value;
  }
  public override String GetIndexedAttr(String name, bool resolve, int index) {
    String value = LoadSettings(this.context, this).GetAttrAt(("settings:" + name), index);
    return value;
  }
  public override ObjectList FindValues(String name, bool resolve) {
    try {
      return LoadSettings(this.context, this).FindValues(("settings:" + name), resolve);
    } catch (NamedException) {
      return null;
    }
  }
  public override void SetAttr(String name, String value) {
    AttributeItem request = this.context.NewItem();
    request.SetAttr("action", "SET");
    request.SetAttr(("settings:" + name), value);
    // The write and the cache reset share one lock, so no LoadSettings call can run between them
    // and re-cache the old values.
    lock (syncRoot) {
      RunSettingsFunction(this.context, "appSettings", request, this);
      ClearCache();
    }
  }
  public override ObjectList ResolveAttrValues(String name, bool resolve) {
    ObjectList names = new ObjectList();
    if (Utilities.IsNullOrEmpty(name)) {
      // An empty name lists every setting through the * wildcard.
      name = "*";
    }
    try {
      ObjectList keys = LoadSettings(this.context, this).GetAttrValues(("settings:" + name));
      
      foreach (Object key in keys) 
      {
        // Strips the nine-character settings: prefix, so settings:theme becomes theme.
        names.Add(((String)key).Substring(("settings".Length + 1)));
      }
      
    } catch (Exception ex) {
      // A failure is logged through log.service, and the names gathered before it are still
      // returned.
      ILogger2 logger = (ILogger2)this.context.CreateService("log.service");
      logger.Nw(ex);
    }
    return names;
  }
  public override void ClearAttr(String name) {
    if (name.IndexOf(':') > -1)       throw new NamedException("clearAttr", "The Settings item only supports delete one attribute at one time.");
    AttributeItem request = (AttributeItem)this.context.NewItem();
    request.SetAttr("action", "DELETE");
    request.SetAttr(("settings:" + name), "");
    lock (syncRoot) {
      RunSettingsFunction(this.context, "appSettings", request, this);
      ClearCache();
    }
  }
  public override void CopyFrom(AttributeItem source, bool resolve) {
    AttributeItem request = this.context.NewItem();
    request.SetAttr("action", "SET");
    
    // Every value of every source attribute, read with 1-based indexes, goes into a single SET
    // request, each passed to SetAttr under the key settings:name#.
    foreach (Object key in source.GetAttrValues("*")) 
    {
      String attrName = key.ToString();
      
      for (int i = 0; i < source.GetAttrCount(attrName); ++i) 
      {
        String value = source.GetAttrAt(key.ToString(), (i + 1));
        request.SetAttr(("settings:" + attrName) + "#", value);
      }
    }
    lock (syncRoot) {
      RunSettingsFunction(this.context, "appSettings", request, this);
      ClearCache();
    }
  }
  public override int CountAttrValues(String name, bool resolve) {
    int count = LoadSettings(this.context, this).GetAttrCount(("settings:" + name));
    return count;
  }
  public void ApplySchema(RequestContext requestContext, AttributeItem settings) {
    lock (syncRoot) {
      // Replaces the shared cache with a new item that CopyFrom fills from the supplied settings.
      cachedSettings = this.context.NewItem();
      cachedSettings.CopyFrom(settings, false);
    }
  }
  static private void ClearCache() {
    lock (syncRoot) {
      cachedSettings = null;
    }
  }
  static private AttributeItem LoadSettings(RequestContext context, ISchemaApplier applier) {
    AttributeItem request;
    AttributeItem result = null;
    lock (syncRoot) {
      request = context.NewItem();
      // After a write calls ClearCache, the next load goes back to a full GET.
      request.SetAttr( "action" , cachedSettings == null?"GET":"GETIFNEW" );
      RunSettingsFunction(context, "appSettings", request, applier);
      // Read inside the lock, after the function call that may have replaced it through
      // ApplySchema.
      result = cachedSettings;
    }
    return result;
  }
  static private void RunSettingsFunction(RequestContext context, String functionName, AttributeItem request, ISchemaApplier applier) {
    context.RunNamedFunction(functionName, request, applier, context.NewItem(), (AttributeItem)null);
  }
}
}
