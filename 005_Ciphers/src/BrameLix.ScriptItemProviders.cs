/*
 * Exposes three kinds of named values to scripts: stored profile values, script and template-cache
 * settings, and the request's context items. Each provider sets its DynamicTempName in its
 * constructor and clones itself with a name pattern. Profile values are loaded by running the
 * profile operation with the provider as its own handler, so the operation passes each item back
 * through WriteEntry into PersistProfiles, which refills the local table. The cache and context
 * providers read straight from the FeedContext they hold. Several static helpers make one library
 * call only when their two key arguments XOR to a fixed value.
 */
using System;
using System.Web;
using System.Xml;
using System.Data;
using System.Security;
using System.Data.Common;
using System.Collections;
using System.Web.SessionState;
using MelmeTro;
using System.ComponentModel;

namespace Ciphers {
  // Stored profile values (profile:name).
  internal sealed class ProfileProvider : ItemAttributeBase, IMetadataHandler {
    /// <summary>
    /// A Pattern other than "*" restricts this instance: FindMatching then uses it in place of the
    /// caller's pattern.
    /// </summary>
    public string Pattern = "*";    public static string ProfileStoreKey = "_profile";
    private const string ProfileOperation = "mirorelProfile";
    /// <summary>
    /// Filled only by PersistProfiles, and keyed by the property name without its "profile:"
    /// prefix. It holds whatever the most recent load produced.
    /// </summary>
    private ArgumentTable profiles = null;
    public ProfileProvider(FeedContext context) {
      Target = null;
      Operation = null;
      this.profiles = new ArgumentTable();
      Target = context;
      this.DynamicTempName = ProfileStoreKey;
    }

    // Creates a copy limited to the given pattern.
    public override AnnotationSource CloneWithValues(string pattern, bool flag) {
      // The clone shares the context but starts with an empty profiles table; its values are
      // loaded on its next read. The flag argument is ignored.
      ProfileProvider scoped = new ProfileProvider(Target);
      scoped.Pattern = pattern;
      return (AnnotationSource) scoped;
    }

    // Get the matching profile property value.
    public override string ResolveValue(string name, bool flag) {
      // Each read runs a fresh "get" so the table is reloaded through the WriteEntry callback
      // before the lookup on the return line.
      AnnotationSource cmd = Target.NewItem();
      cmd.AppendValue("action", "get");
      AnnotationSource input = Target.NewItem();
      AnnotationSource output = Target.NewItem();
      // Pass this instance along as the handler.
      Target.CallFunction(ProfileOperation, (AnnotationSource) cmd, (IMetadataHandler) this, (AnnotationSource) input, (AnnotationSource) output);
      // The lookup uses the bare name, because PersistProfiles strips the prefix. If no callback
      // arrives, the table keeps its earlier contents.
      return (string) this.profiles.Get(name);
    }

    // Replace the profile property with the value.
    public override void AppendValue(string name, string value) {
      AnnotationSource cmd = Target.NewItem();
      // A null value means delete. The key is sent as "profile:" plus the name, so name "theme"
      // becomes "profile:theme".
      if (value == null) {
        cmd.AppendValue("action", "delete");
        cmd.AppendValue(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("profile:", name, 482, 409), "");
      } else {
        cmd.AppendValue("action", "update");
        cmd.AppendValue(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("profile:", name, 9, 114), value);
      }
      // The local table is not changed here; the next ResolveValue or FindMatching reloads it.
      AnnotationSource input = Target.NewItem();
      AnnotationSource output = Target.NewItem();
      // Pass this instance along as the handler.
      Target.CallFunction(ProfileOperation, (AnnotationSource) cmd, (IMetadataHandler) this, (AnnotationSource) input, (AnnotationSource) output);
    }

    // Get all the matching profile properties.
    public override ObjectList FindMatching(string pattern, bool flag) {
      ObjectList profile = new ObjectList();

      // A null pattern matches everything. On the next line, a restricted instance Pattern
      // replaces the argument.
      if (pattern == null) pattern = "*";
      if (!ObjectStack.AreStringsEqual<string, string>(this.Pattern, "*", 484, 410)) pattern = this.Pattern;

      // A failed load is swallowed, so the listing falls back to whatever the table already holds.
      try {
        AnnotationSource configCmd = Target.NewItem();
        configCmd.AppendValue("action", "get");
        AnnotationSource input = Target.NewItem();
        AnnotationSource output = Target.NewItem();
        // Pass this instance along as the handler.
        Target.CallFunction(ProfileOperation, (AnnotationSource) configCmd, (IMetadataHandler) this, (AnnotationSource) input, (AnnotationSource) output);
      }
      catch (Exception) {
        // Errors while loading the profile values are ignored.
      }

      ListEnumerator names = this.profiles.GetKeyEnumerator();
      while (names.HasNext()) {
        string nodeName = (string) names.Next();
        // A name must match both patterns. For example, with Pattern "*" and pattern "th*",
        // "theme" is kept and "lang" is not.
        if (WildcardMatcher.MatchPattern(nodeName, pattern) && WildcardMatcher.MatchPattern(nodeName, this.Pattern)) FinallyElement.AppendItem<object, ArrayList>(profile, nodeName, 622, 'ȫ');
      }

      UnsetElement.SortList<ArrayList>(profile, '͔', 844);

      return (ObjectList) profile;
    }

    /// <summary>
    /// Replaces the table with every "profile:*" attribute of the source. For example,
    /// "profile:theme"="dark" is stored as key "theme" with value "dark"; entries from an earlier
    /// load are dropped.
    /// </summary>
    public void PersistProfiles(FeedContext context, AnnotationSource source) {
      ObjectList keys = source.FindAttrNames("profile:*");
      FeedFetchState.ClearTable<Hashtable>(this.profiles, 104, 78);

      for (int i = 0; i < keys.GetCount(); i++) {
        string key = (string) keys.ItemAt(i);
        string value = source.GetAttrValue(key);
        // "profile:" has 8 characters, so the key is taken from index 8 onward.
        key = ByteConverter.SubstringFromIndex(key, AtomFeedWriter3.GetStringLength<string>("profile:", 'ɖ', 554));
        this.profiles.Put(key, value);
      }
    }

    /// <summary>
    /// Reached when an operation that was given this instance as its handler reports an item; the
    /// item's profile attributes become the new table.
    /// </summary>
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        PersistProfiles(context, item);
    }
  } // END class ProfileProvider

  // Script and template cache settings.
  internal sealed partial class CacheProvider : ItemAttributeBase {
    /// <summary>
    /// Holds the FeedContext; every method reads the request through HostScope.Context.
    /// </summary>
    private GroupAccess.HostHolder HostScope;

    public const string MirorelKey = "_mirorel";
    public string Pattern = "*";
    /// <summary>
    /// Returned for "authuser" when there is no current host or its auth user is null or empty. A
    /// clone does not copy it and starts with "".
    /// </summary>
    public string DefaultUser = "";
    public CacheProvider(FeedContext context) {
      HostScope = new GroupAccess.HostHolder();
      HostScope.Context = null;
      DefaultUser = "";
      HostScope.Context = context;
      this.DynamicTempName = MirorelKey;
    }

    // Creates a copy limited to the given pattern.
    public override AnnotationSource CloneWithValues(string pattern, bool flag) {
      CacheProvider scoped = new CacheProvider(HostScope.Context);
      scoped.Pattern = pattern;
      return (AnnotationSource) scoped;
    }

    // Get the matching MIROREL property value based on the name.
    public override string ResolveValue(string name, bool flag) {
      string result = null;
      // "authuser" is matched ignoring case. A non-empty host user is returned at once; otherwise
      // the method falls back to DefaultUser.
      if (ByteConverter.EqualsIgnoreCase(name, "authuser")) {
        IServiceHost currentHost = ConfigurationStore.GetCurrentHost();
        if (currentHost != null) {
          object authUser = currentHost.GetAuthUser();
          if (authUser != null && AtomFeedWriter3.GetStringLength<string>((string) authUser, 'ʖ', 746) > 0) {
            return (string) authUser;
          }
        }
        result = DefaultUser;
      } else {
        if (ObjectStack.AreStringsEqual<string, string>(name, "script", 604, 546)) {
          // Assumes the top of the node stack is an ODataSessionInfo; the cast fails for any other
          // type.
          ODataSessionInfo info = (ODataSessionInfo) HostScope.Context.OutputOptions.NodeStack.Peek();
          string script = StringUtil.NormalizeSeparators(StringUtil.StripTrailingSlash(info.GetScriptPath()));
          IServiceHost currentHost = ConfigurationStore.GetCurrentHost();
          // With no current host, or when the path is not rewritten below, the result is the
          // normalized script path with its trailing slash stripped.
          result = script;
          if (currentHost != null) {
            string appPath = StringUtil.NormalizeSeparators(HostScope.Context.OutputOptions.ApplicationPath);
            // Rewrites the path relative to the application only when it is longer than the
            // application path. For example, app "/site" and script "/site/feeds/a.mirorel" give
            // "~//feeds/a.mirorel" by plain concatenation of "~/" and the remainder.
            if (CatchKeyword.CompareText<string, string>(script, appPath, 753, 709) != -1 && AtomFeedWriter3.GetStringLength<string>(appPath, 'ϻ', 903) < AtomFeedWriter3.GetStringLength<string>(script, 'ɝ', 545)) {
              result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("~/", ByteConverter.SubstringFromIndex(script, AtomFeedWriter3.GetStringLength<string>(appPath, 'ʼ', 704)), 1003, 912);
            }
          }
        } else if (ByteConverter.EqualsIgnoreCase(name, "templateCacheFile")) {
          // Cache values exist only when the base stream is a ProtectedCacheStream; otherwise the
          // result stays null.
          if (HostScope.Context.BaseStream is ProtectedCacheStream) {
            ProtectedCacheStream stream = (ProtectedCacheStream) HostScope.Context.BaseStream;
            CacheEntryWriter writer = (CacheEntryWriter) stream.GetStream();
            result = writer.GetFileName();
          }
        } else if (ByteConverter.EqualsIgnoreCase(name, "templateCacheKey")) {
          if (HostScope.Context.BaseStream is ProtectedCacheStream) {
            ProtectedCacheStream stream = (ProtectedCacheStream) HostScope.Context.BaseStream;
            CacheEntryWriter writer = (CacheEntryWriter) stream.GetStream();
            result = writer.GetCacheKey();
          }
        }
      }

      // Null is returned for unknown names, and for the cache names when there is no protected
      // stream.
      return result;
    }

    // Populate the matching parameter object.
    public override void AppendValue(string name, string value) {
      // Only the two cache names can be set, and the literal string "NULL" clears them. When the
      // base stream is not a ProtectedCacheStream, the call does nothing.
      if (ByteConverter.EqualsIgnoreCase(name, "templateCacheFile")) {
        if (HostScope.Context.BaseStream is ProtectedCacheStream) {
          ProtectedCacheStream stream = (ProtectedCacheStream) HostScope.Context.BaseStream;
          CacheEntryWriter writer = (CacheEntryWriter) stream.GetStream();
          if (ObjectStack.AreStringsEqual<string, string>(value, "NULL", 422, 472)) {
            writer.SetFileName(null);
          } else {
            writer.SetFileName(value);
          }
        }
      } else if (ByteConverter.EqualsIgnoreCase(name, "templateCacheKey")) {
        if (HostScope.Context.BaseStream is ProtectedCacheStream) {
          ProtectedCacheStream stream = (ProtectedCacheStream) HostScope.Context.BaseStream;
          CacheEntryWriter writer = (CacheEntryWriter) stream.GetStream();
          if (ObjectStack.AreStringsEqual<string, string>(value, "NULL", 707, 701)) {
            writer.SetCacheKey((string) null);
          } else {
            writer.SetCacheKey(value);
          }
        }
      } else {
        // "script" and "authuser" are read-only and also end up here.
        throw new MIRORELException("mirorel", "The attribute " + name + " cannot be set.");
      }
    }

    // Get all the MIROREL properties.
    public override ObjectList FindMatching(string pattern, bool flag) {
      // Returns the same three names in a fixed order. It ignores both pattern and Pattern, and it
      // does not list "authuser".
      ObjectList mirorel = new ObjectList();
      string [] names = {"script", "templateCacheFile", "templateCacheKey"};
      for (int i = 0; i < names.Length; i++) {
        FinallyElement.AppendItem<object, ArrayList>(mirorel, names[i], 775, '͂');
      }

      return (ObjectList) mirorel;
    }

    /// <summary>
    /// Imports only when key1 ^ key2 equals 103. For example, key1 100 and key2 3 give 103, so the
    /// import runs; any other pair leaves the algorithm unchanged.
    /// </summary>
    internal static void ImportKey<T0>(T0 algorithm, System.Security.Cryptography.DSAParameters parameters, int key1, short key2) where T0 : System.Security.Cryptography.DSA {
      if ((key1 ^ key2) - 103 == 0) {
        algorithm.ImportParameters(parameters);
      }
    }

  } // END class CacheProvider

  // Request context attributes.
  internal sealed class ContextProvider : ItemAttributeBase {
    public const string ContextKey = "_context";
    /// <summary>
    /// Used only as an extra filter in FindMatching. Unlike the Pattern fields above, it does not
    /// replace the caller's pattern.
    /// </summary>
    public string Filter = "*";

    public override void AppendValue(string name, string value) {
      // Names for which CompareText against "settings:" returns -1 are rejected. The remainder
      // after the 9-character prefix is transformed, and only "outputformat" is accepted.
      if (CatchKeyword.CompareText<string, string>(name, "settings:", 507, 463) == -1) {
        throw new MIRORELException("mirorel:context", "You can only change the settings using the context object.");
      }

      string setting = ByteConverter.SubstringFromIndex(name, AtomFeedWriter3.GetStringLength<string>("settings:", 'Ç', 187));
      setting = CsvWriter.TransformValue<string>(setting, 576, 602);
      if (ObjectStack.AreStringsEqual<string, string>(setting, "outputformat", 257, 383)) {
        this.Cache.OutputOptions.OutputFormat = value;
      } else {
        throw new MIRORELException("mirorel:context", "Invalid setting " + name);
      }
    }

    public ContextProvider(FeedContext context) {
      this.Cache = null;
      this.Cache = context;
      this.DynamicTempName = ContextKey;
    }

    // Creates a copy limited to the given pattern.
    public override AnnotationSource CloneWithValues(string pattern, bool flag) {
      // The clone shares the same context and differs only in its Filter.
      ContextProvider scoped = new ContextProvider(this.Cache);
      scoped.Filter = pattern;
      return (AnnotationSource) scoped;
    }

    // Get the matching context property value based on the name.
    public override string ResolveValue(string name, bool flag) {
      // The provider's own key resolves to the marker "CONTEXT" without any item lookup.
      if (ObjectStack.AreStringsEqual<string, string>(name, ContextKey, 846, 816)) {
        return "CONTEXT";
      }

      // A missing item yields "".
      AnnotationSource item = this.Cache.TryGetItem(name);
      string val = "";
      if (item != null) {
        // Attributes are sorted by name and joined with commas. Multi-valued ones are numbered
        // from 1, and null values become empty. For example, a="x" and b with values "p" and "q"
        // give "a=x,b#1=p,b#2=q".
        ObjectList keys = item.FindAttrNames("*");
        UnsetElement.SortList<ArrayList>(keys, 'Ϲ', 993);
        for (int i = 0; i < keys.GetCount(); i++) {
          if (i != 0) val = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(val, ",", 993, 922);
          string attrName = (string) keys.Get(i);
          int count = item.GetValueCount(attrName);
          if (count <= 1) {
            string attrValue = item.GetAttrValue(attrName);
            if (attrValue == null) attrValue = "";
            val = IdleFilter.ConcatStrings<string, string, string, string>(val, attrName, "=", attrValue, 335, 364);
          } else {
            for (int index = 1; index <= count; index++) {
              if (index != 1) val = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(val, ",", 820, 847);
              string attrValue = item.GetValueAt(attrName, index);
              if (attrValue == null) attrValue = "";
              val = BreakException2.JoinParts(new object[] { val, attrName, "#", index, "=", attrValue }, 477, 'Ɖ');
            }
          }
        }
      }

      return val;
    }

    // Get all the matching context properties.
    public override ObjectList FindMatching(string pattern, bool flag) {
      // Lists the names of the context items that match both the pattern and Filter, sorted.
      if (pattern == null) pattern = "*";

      ObjectList context = new ObjectList();
      ListEnumerator names = this.Cache.GetItems().GetKeyEnumerator();
      while (names.HasNext()) {
        string nodeName = (string) names.Next();
        if (WildcardMatcher.MatchPattern(nodeName, pattern) && WildcardMatcher.MatchPattern(nodeName, this.Filter)) FinallyElement.AppendItem<object, ArrayList>(context, nodeName, 594, 'ȗ');
      }

      UnsetElement.SortList<ArrayList>(context, '2', 42);

      return (ObjectList) context;
    }

    /// <summary>
    /// Holds two CipherKey values. Auto layout lets the runtime order the fields, so the struct
    /// cannot be marshalled to unmanaged code.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct EntryPair {
      internal CipherKey First;
      internal CipherKey Second;
    } // END struct EntryPair

    /// <summary>
    /// Returns an encryptor only when key1 ^ key2 equals 29; otherwise it returns null, which
    /// callers must handle.
    /// </summary>
    internal static System.Security.Cryptography.ICryptoTransform CreateEncryptorTransform<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm {
      if ((key1 ^ key2) - 29 == 0) {
        return algorithm.CreateEncryptor();
      }
      return null;
    }

    /// <summary>
    /// Sets the host only when key2 ^ key1 equals 33. A non-null host that is not a string makes
    /// the cast throw.
    /// </summary>
    internal static void SetHost<T0, T1>(T1 builder, T0 host, short key1, int key2) where T0 : class where T1 : UriBuilder {
      if ((key2 ^ key1) - 33 == 0) {
        builder.Host = (string) (object) host;
      }
    }

    /// <summary>
    /// Reads only when key2 ^ key1 equals 97; otherwise it returns false and does not move the
    /// reader.
    /// </summary>
    internal static bool ReadToSibling<T0, T1>(T1 reader, T0 name, int key1, short key2) where T0 : class where T1 : XmlReader {
      if ((key2 ^ key1) - 97 == 0) {
        return reader.ReadToNextSibling((string) (object) name);
      }
      return false;
    }
  } // END class ContextProvider

} // END namespace Ciphers
