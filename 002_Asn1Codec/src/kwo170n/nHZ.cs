/*
 * Runs a query against a configured cache. tn supplies an empty parameter list when none is set,
 * may rewrite the statement for the Sqlite dialect, and stores g() in x before the base
 * preparation. td then calls B on the cache, creates table x through v when the statement has
 * column info, and executes. Its finally calls O unless EFX.r accepts the statement text.
 */
using System;

namespace kwo170n {
  internal class nHZ : nHM {
    private ERQ.w e = new ERQ.w();

    protected internal override void tn() {
      if (this.l == null)
        this.l = new StatementParameterList();
      object queryResult = (object)new nLH(this.A, this.l);
      // When the nLH check accepts R, the text is converted by the Sqlite dialect object and
      // reparsed into R.
      if ((queryResult as nLH).O(this.R)) {
        object dialect = nTw.K("Sqlite");
        this.R = EFX.m(((nTw)dialect).qf(this.R.Q()));
      }
      this.x = this.g();
      base.tn();
    }

    protected internal override IResultCursor td() {
      object mE = this.A.mE();
      if ((mE as nHk).ddt == null)
        throw ProviderMessages.T("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
      object o = (object)(mE as nHk).ddt;
      (o as nuT).B();
      try {
        if (this.R.Z() != null)
          v(this.A, o as nuT, this.x, this.R.Z().nt(), this.l);
        try {
          return ((nuT)o).ExecuteQuery(new ESa(this.R, this.dcy), this.l, this.F);
        }
        catch (Exception ex) {
          this.A.et("Executed query: " + this.R.C() + ". ", (byte)0);
          this.A.et("Cache failed: " + StringTools.FK(ex) + ".", (byte)0);
          throw nvB.C(ex);
        }
      }
      finally {
        if (!EFX.r(this.R.C()))
          ((nuT)o).O();
      }
    }

    private static void v(nvL c, nuT n, StatementTable q, CloneableList<ERj> s, StatementParameterList z) {
      // A table that N reports as present is left alone.
      if (n.N(q))
        return;
      object schema = n.S();
      // Option Fj chooses between building CREATE TABLE from the columns and running a schema-only
      // select.
      bool flag = ProcessOptions.A.f(OptionKey.Fj, false);
      if (flag) {
        EF columns = new EF();
        for (int index = 0; index < s.v(); ++index) {
          ERj column = (object)s.u(index) as ERj;
          if ((object)column is EFg) {
            SqlLiteralKind dataType = ((object)column.r() as SqlLiteral).J();
            // The second test checks SqlLiteralKind.s again, so it can never match and the 6 branch is never
            // taken; types other than SqlLiteralKind.s get the 16 form with length 65535.
            object obj = dataType == SqlLiteralKind.s ? (object)(schema as nug).G(false, 8, -1, -1, -1) : dataType == SqlLiteralKind.s ? (object)(schema as nug).G(false, 6, -1, -1, -1) : (object)(schema as nug).G(false, 16, (int)ushort.MaxValue, -1, -1);
            // Only EFg columns are written, with a separator before every column after the first.
            if (columns.x > 0)
              columns.l(", ");
            columns.l((schema as nug).DF(column.f())).l(" ").l((string)obj);
          }
        }
        EF sql = new EF();
        sql.l("CREATE TABLE ").l((schema as nug).Du(q)).l(" (").l(columns).l(")");
        n.K(nXk.Y<object>(sql, 860, '̑'), new StatementParameterList());
      }
      else {
        // The finally calls X(true) on the schema and tW on the command even when the select
        // throws.
        object obj = (object)new nLT().lV(c, 1, "CACHE SCHEMA ONLY SELECT * FROM [" + q.f() + "]");
        try {
          ((nLX)obj).tA((StatementParameterList)null).Close();
        }
        finally {
          n.S().X(true);
          ((nLX)obj).tW();
        }
      }
    }
  }
}
