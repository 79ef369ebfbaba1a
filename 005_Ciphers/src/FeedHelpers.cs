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
  internal sealed partial class FeedHelpers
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
