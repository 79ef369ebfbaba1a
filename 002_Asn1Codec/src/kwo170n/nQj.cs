/*
 * Runs a query against a single statement table. tn rewrites the statement R through the Sqlite
 * builder and sets table x, tj reports x's columns, and td executes R on the provider. tj returns
 * an empty map until tn has set x.
 */
using System.Data.Common;

namespace kwo170n
{
  internal sealed class nQj : nLX
  {
    protected internal override nn<string, npw> tj()
    {
      nn<string, npw> noLockHashtable = new nn<string, npw>();
      if (this.x != null)
      {
        nvp table = this.A.mE().y();
        object local = this.x.f();
        noLockHashtable.t(Http2ConnectionState.T<string>(local as string, 437, 'ƒ'), new npw(((object)table as nwF).GetColumns((string)null, (string)null, this.x.f())));
      }
      return noLockHashtable;
    }

    protected internal override void tn()
    {
      object value = this.R.Q().E();
      if (value is string)
      {
        value = nwZ.w((string)value);
        // For the LastResultInfo table, the owner is asked through u whether it already has that
        // table; when it doesn't, S() is called before the statement is built.
        if (StringTools.Fb("LastResultInfo", value as string))
        {
          object owner = (object)this.A.y();
          bool b = ((nLB)owner).u("LastResultInfo");
          if (!b)
            ((nLB)owner).S();
        }
        this.x = new StatementTable(value as string);
        object builder = (object)nTw.K("Sqlite");
        (builder as nTw).S(this.R.Q());
        (builder as nTw).xD(this.x);
        this.R = EFX.m((builder as nTw).L());
        if (this.R.a() != null && this.x != null && !StringTools.jd(this.x.f()))
        {
          ICopyable rewritten = nLw.T(this.R, this);
          // The rewritten statement replaces R only when EwT.t returns false for it against the
          // current R.
          if (!EwT.t<object, object>((EFX)(object)rewritten, this.R, 246, 203))
            this.R = (EFX)(object)rewritten;
        }
        this.E();
      }
    }

    protected internal override IResultCursor td()
    {
      object provider = this.A.mE();
      object y = ((nHk)provider).y();
      return (IResultCursor)((nwF)y).ExecuteQuery(new ESa(this.R, this.dcy), this.l, this.F);
    }

    internal static void Q<T0>(T0 adapter, int batchSize, char seedA, char seedB) where T0 : DbDataAdapter
    {
      adapter.UpdateBatchSize = batchSize;
    }
  }
}
