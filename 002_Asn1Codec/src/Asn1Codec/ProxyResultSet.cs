/*
 * Wraps another IResultSet, running a per-row callback as Next advances and reporting completion
 * through a bool callback. That callback receives true when Close runs and false when the row
 * callback throws. Previous and Absolute always return false, and the metadata and value getters
 * pass straight through to the wrapped set.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;

using EvdeFen.Sql;

namespace Asn1Codec
{
internal sealed partial class ProxyResultSet : IResultSet  {
    private Action<IResultSet> rowHandler = null;

    private DigestAuthenticator2.CompletionState state;

    /// <summary>
    /// The one v is stored as both OnSuccess and OnFailure, so callers can tell the outcomes apart
    /// only by the bool argument.
    /// </summary>
    public ProxyResultSet(IResultSet l, Action<IResultSet> f, Action<bool> v) {
      state.Results = l;
      this.rowHandler = f;
      state.OnSuccess = v;
      state.OnFailure = v;
    }

    private ProxyResultSet() {
    }
	
    public bool Previous()
    {
      return false;
    }	
	
    public bool Next()
    {
      // This call sits outside the try, so an exception from the wrapped Next propagates unwrapped
      // and OnFailure is not called.
      bool r = state.Results.Next();
      try
      {
        if (r)
        {
          if (this.rowHandler != null)
          {
            this.rowHandler(state.Results);
          }
        }
      }
      catch (Exception ex)
      {
        // Errors from OnFailure are swallowed, so the row handler's error, not the callback's, is
        // what reaches the caller.
        try
        {
          if (state.OnFailure != null)
          {
            state.OnFailure(false);
          }
        }
        catch (Exception)
        {
        }
        // Any row handler error becomes an MIRORELException carrying the original error's text.
        throw new MIRORELException("ProxyResultSet", MimeCodecException.GetExceptionText(ex));
      }
      return r;  
    }

    public bool Absolute(int i)
    {
      return false;
    }	
	
    public void Close()
    {
      try
      {
        if (state.OnSuccess != null)
        {
          // Runs before the wrapped set is closed. If it throws, that Close is skipped and the
          // error is rethrown as MIRORELException.
          state.OnSuccess(true);
        }
        state.Results.Close();
      }
      catch (Exception ex)
      {
        throw new MIRORELException("ProxyResultSet", MimeCodecException.GetExceptionText(ex));
      }
    }
	
    public ColumnInfo[] GetMetadata()
    {
      return state.Results.GetMetadata();
    }

    public object GetValue(int i)
    {
      return state.Results.GetValue(i);
    }

    public object GetValue(int i, int field)
    {
      return state.Results.GetValue(i, field);
    }	
	
    public int GetColumnCount()
    {
      return state.Results.GetColumnCount();
    }
	
    public int GetRowsAffected()
    {
      return state.Results.GetRowsAffected();
    }	
	
    public void AddNextPageWatcher(INextPageWatcher c)
    {
      state.Results.AddNextPageWatcher(c);	  
    }

    internal sealed class TimestampHolder
    {
      internal long Ticks;
      internal DateTime Timestamp;
    }
}
}
