using System;
using System.Text;
using System.Data.Common;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using MelmeTro;
using MelmeTro.BeldeVio;
using MelmeTro.FeedOps;

namespace Ciphers {
  /// <summary>
  /// Gathers copies of the items a feed fires into Results, using credentials read from inputs
  /// named with the given prefix.
  /// </summary>
  internal sealed class FeedFetchState2 : MelmeTro.FeedOps.AsyncState
  {
    public ObjectList Results;
    private HtmlResponseWriter.TagContext inputPrefix;

    internal FeedFetchState2(MelmeTro.MIRORELContext ctx, String feed, String input)
    {
      inputPrefix = new HtmlResponseWriter.TagContext();
      Results = new ObjectList();
      OriginalContext = ctx;
      ContextUsed = ctx;
      Feed = feed;
      // Kept so that Invoke can look up inputs such as the prefix followed by "user".
      inputPrefix.Text = input;
    }

    /// <summary>
    /// Stores a copy of the fired item.
    /// </summary>
    public override void FireItem(MelmeTro.MIRORELItem item)
    {
      // The copy is created through ContextUsed so that it belongs to the context the call runs
      // in.
      MelmeTro.MIRORELItem newitem = (MelmeTro.MIRORELItem)ContextUsed.CreateItem();
      try
      {
        newitem.CopyFrom(item);
      }
      catch (MelmeTro.MIRORELException)
      {
      }
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(Results, newitem, 508, 'ƹ');
    }
    /// <summary>
    /// Initiates the operation.
    /// </summary>
    public override void Invoke()
    {
      // Locks the shared original context while its inputs are read and the handler is registered,
      // since other fetches may run at the same time.
      lock (OriginalContext)
      {
        String user = (String)OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "user", 957, 966));
        Object password = OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "password", 580, 575));
        Object authhex = OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "auth", 763, 640));

        // Credentials are registered only when user, password and auth are all present, and
        // password and auth are strings.
        if (((object)user) != null && password is string && authhex is string)
        {
          ServerOptions options = new ServerOptions();
          options.Title = user;
          options.UserName = (string)password;
          options.Domain = base.Feed;
          // Any scheme other than basic or digest leaves Priority at its default.
          if (ObjectStack.AreStringsEqual<string, string>((string)authhex, "basic", 663, 745))
          {
            options.Priority = 0;
          }
          else if (ObjectStack.AreStringsEqual<string, string>((string)authhex, "digest", 199, 185))
          {
            options.Priority = 1;
          }

          FeedContext feedContext = (FeedContext)((MirorelCallContext)ContextUsed).GetUnderlyingContext();
          feedContext.RegisterHandler(options);
        }
      }
      // Called outside the lock, so the fetch itself does not hold the original context.
      base.Invoke();
    }

    internal static SynchronizationContext GetSyncContext(char b, char e)
    {
      return SynchronizationContext.Current;
    }

    internal static string GetEncodingName<T0>(T0 encoding, int e, int g) where T0 : Encoding
    {
      return encoding.WebName;
    }

    internal static int ComputeHash<T0>(T0 value, int e, char g)
    {
      return ((object)value).GetHashCode();
    }
  }
}

namespace Ciphers {
  internal sealed class FeedHelpers
  {
    private const string F = "feed:join";

    public static MelmeTro.MIRORELException CreateException(string reason)
    {
      Exception err = new MelmeTro.MIRORELException(F, reason);
      return err as MelmeTro.MIRORELException;
    }
    public static MelmeTro.MIRORELException WrapException(Exception _Exception_)
    {
      Object top = CreateException(Cipher64Algorithm.GetExceptionMessage<Exception>(_Exception_, 'ȑ', 581));
      return top as MelmeTro.MIRORELException;
    }
    public static bool IsNullOrEmptyNumber(string sql)
    {
      // True for null or an empty string.
      bool op = (sql == null || !(AtomFeedWriter3.GetStringLength<String>(sql, 'ǚ', 422) > 0));
      return op;
    }
    /// <summary>
    /// Tries a number first, then a date, and falls back to the text itself, so a string such as
    /// "5" always compares as a number.
    /// </summary>
    private static Object ParseValue(String obj)
    {
      try
      {
        return BufferedInt64Codec.ParseDouble<String>(obj, 132, 'Þ');
      }
      catch (Exception)
      {
      }
      try
      {
        return FileEntry.ParseDate<String>(obj, '˦', 735);
      }
      catch (Exception)
      {
        return obj;
      }
    }
    public static int CompareValues(string value1, string value2, ArgumentTable ctx)
    {
      int ret = 0;
      // A null sorts before any value, and two nulls are equal. A null value2 with a non-null
      // value1 is not handled here.
      if (value1 == null)
      {
        if (value2 != null)
        {
          ret = -1;
        }
      }
      else
      {
        // The table caches parsed values by their text, so each string is parsed at most once
        // across comparisons.
        Object cachedValue1 = RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(ctx, value1, 553, 'ɑ') ? ctx[value1] : ParseValue(value1); 
        Object cachedValue2 = RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(ctx, value2, 822, '͎') ? ctx[value2] : ParseValue(value2); 

        if (cachedValue1 is double && cachedValue2 is double) 
        {
          ret = ((double)cachedValue1).CompareTo((double)cachedValue2);
        }
        else if (cachedValue1 is DateTime && cachedValue2 is DateTime) 
        {
          ret = ((DateTime)cachedValue1).CompareTo((DateTime)cachedValue2);
        }
        else
        {
          ret = CatchKeyword.CompareText<String, String>(value1, value2, 751, 730);
        }

        if (!RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(ctx, value1, 567, 'ɏ'))
        {
          ctx[value1] = cachedValue1;
        }
        if (!RequestSettings.ContainsKeyOf<object, System.Collections.Hashtable>(ctx, value2, 609, 'ș'))
        {
          ctx[value2] = cachedValue2;
        }
      }
      return ret;
    }

    internal static DateTime ToUtcOrDefault(ref DateTime value, int e, char g)
    {
      return value.ToUniversalTime();
    }

    internal static StringComparer GetInvariantComparer(int b, int e)
    {
      return StringComparer.InvariantCultureIgnoreCase;
    }

    internal static void SetParameterName<T0, T1>(T1 parameter, T0 name, char g, int i) where T0 : class where T1 : DbParameter
    {
      parameter.ParameterName = name as string;
    }

    internal static void DisposeComponent<T0>(T0 component, char e, int g) where T0 : Component
    {
      component.Dispose();
    }
  }
}
