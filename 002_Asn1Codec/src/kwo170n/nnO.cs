/*
 * Exposes a cursor over script items as a collection. Both constructors build one nnY through
 * nnY.j, from either a name or an nRM source plus the context and parent, and the other members
 * forward to that cursor. The nested Ha enumerator advances with S(-1), reads the item with E(),
 * and calls B(null) when disposed. GetEnumerator hands Ha this same cursor object, so enumerations
 * and direct calls share one position and do not each start afresh.
 */
namespace kwo170n
{
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class nnO : nnB, IEnumerable<IScriptItem>, IEnumerable
{
  /// <summary>
  /// Holds the cursor in K; a constructor sets it once and nothing replaces it, so every call acts
  /// on the same cursor.
  /// </summary>
  private ZY.Q cursorState;

  public nnO(Zv context, string name, IScriptItem parent)
  {
    this.cursorState = new ZY.Q();
    // The as cast yields null when nnY.j returns something other than an nnY, and each later call
    // would then throw a null reference exception.
    this.cursorState.K = nnY.j(context, name, parent, null, null, false) as nnY;
  }

  public nnO(Zv context, nRM source, IScriptItem parent)
  {
    this.cursorState = new ZY.Q();
    this.cursorState.K = nnY.j(context, source, parent, null, null, false) as nnY;
  }

  public int Yd()
  {
    return this.cursorState.K.T();
  }

  public void Yb(int value)
  {
    this.cursorState.K.i(value);
  }

  public int Yj()
  {
    return this.cursorState.K.N();
  }

  public void Ys(int value)
  {
    this.cursorState.K.v(value);
  }

  public int Yb()
  {
    return this.cursorState.K.H();
  }

  public void Yh(int value)
  {
    this.cursorState.K.L(value);
  }

  public nnY P()
  {
    return this.cursorState.K;
  }

  /// <summary>
  /// S with -1 is the same advance the enumerator uses; YG(count) passes an explicit count instead.
  /// </summary>
  public bool YW()
  {
    return this.cursorState.K.S(-1);
  }

  public bool YG(int count)
  {
    return this.cursorState.K.S(count);
  }

  public IScriptItem Yp()
  {
    return (IScriptItem) this.cursorState.K.E();
  }

  public IScriptItem Yn()
  {
    return this.cursorState.K.S() as IScriptItem;
  }

  public void Yd(IOperationContext value)
  {
    this.cursorState.K.a(value);
  }

  /// <summary>
  /// Passes a null error to B, the same call the enumerator's Dispose makes; Yj passes the given
  /// error instead.
  /// </summary>
  public void Yo()
  {
    this.cursorState.K.B((ua) null);
  }

  public void Yj(ua error)
  {
    this.cursorState.K.B(error);
  }

  public IScriptItem Yq()
  {
    return (IScriptItem) this.cursorState.K.O();
  }

  public bool YG()
  {
    return this.cursorState.K.B();
  }

  public IEnumerator<IScriptItem> GetEnumerator()
  {
    // The enumerator is not independent: advancing it moves this object's cursor, and disposing it
    // calls B on that cursor.
    return (IEnumerator<IScriptItem>) new nnO.Ha(this.cursorState.K);
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return this.GetEnumerator() as IEnumerator;
  }

  public sealed partial class Ha : IEnumerator<IScriptItem>, IDisposable, IEnumerator
  {
    private nnY cursor;
    private nvT.t current;

    public Ha(nnY cursor)
    {
      this.current = new nvT.t();
      this.current.j = (IScriptItem) null;
      this.cursor = cursor;
    }

    /// <summary>Disposes the resources used by the iterator.</summary>
    public void Dispose()
    {
      try
      {
        // Exceptions of type ua thrown by B are swallowed so Dispose does not raise them; other
        // exception types still propagate.
        this.cursor.B((ua) null);
      }
      catch (ua)
      {
      }
    }

    /// <summary>Advances the position of the iterator to the next item.</summary>
    /// <returns>True if the iterator is still valid.  </returns>
    public bool MoveNext()
    {
      // When the cursor cannot advance, the current item is cleared to null so the property does
      // not keep returning the last item.
      if (!this.cursor.S(-1))
      {
        this.current.j = (IScriptItem) null;
        return false;
      }
      this.current.j = (IScriptItem) this.cursor.E();
      return true;
    }

    public void Reset()
    {
      // Reset always throws; a new GetEnumerator call still works on the same, already advanced
      // cursor.
      throw new ua("mirorel:iterator", "Reset is not supported.");
    }

    /// <summary>The item at the current position the iterator.</summary>
    /// <returns>The item.</returns>
    public IScriptItem i
    {
      get
      {
        return (IScriptItem) this.current.j;
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return this.current.j;
      }
    }
  }

  internal sealed class v
  {
    internal SmppClient t;

    internal v()
    {
    }
  }
}
}
