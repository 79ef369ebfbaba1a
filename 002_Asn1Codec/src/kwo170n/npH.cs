/*
 * Returns a cursor over schema rows for the nju object that the connection's E() yields, or null
 * when there is none. It builds a bracketed table name, optionally prefixed by y() and v() parts,
 * and points the statement at a select of the columns that npw marks through IL. It registers that
 * column map through nwu, then copies each script item from J() into a row keyed by the
 * statement's column names.
 */
using System;

namespace kwo170n {
  internal sealed class npH : nLX {
    public npH(nvL c) {
      this.A = c;
    }

    protected internal override IResultCursor td() {
      return (object)null as IResultCursor;
    }

    public override IResultCursor tA(StatementParameterList c) {
      object g = this.A.E();
      if ((g as nju) == null)
        return (IResultCursor)null;
      ng<IScriptItem> schemaCollection = new ng<IScriptItem>();
      string str1 = "";
      if (ProcessOptions.A.f(OptionKey.QF, false) && !StringTools.jd(((nju)g).g().y()))
        str1 = "[" + ((nju)g).g().y() + "]";
      if (ProcessOptions.A.f(OptionKey.QR, false) && !StringTools.jd(((nju)g).g().v())) {
        if (aR.h<string>((object)str1 as string, ',', 'I') > 0)
          str1 = TwoPartConcatProxy.B<string, string>((object)str1 as string, ".", 'ľ', 302);
        str1 = FL.t<string, string, string, string>((object)str1 as string, "[", ((nju)g).g().v(), "].", 378, 'Į');
      }
      // A non-empty prefix such as '[a]' gains a trailing dot so the bracketed table name can
      // follow it.
      if (str1.Length > 0 && !str1.EndsWith("."))
        str1 += ".";
      string str2 = FL.t<string, string, string, string>((string)(object)str1, "[", ((nju)g).O(), "]", 484, 'ư');
      // With an empty table name no query is set, and the cursor is built over the empty
      // collection.
      if (!StringTools.jd(((nju)g).O())) {
        ICopyable selectAll = EFX.m("SELECT * FROM " + (string)(object)str2);
        npw i = (this.A.C(((EFX)(object)selectAll).Q()) as nn<string, npw>).e(Http2ConnectionState.T<string>(((nju)g).O(), 892, '͛'));
        object obj = (object)new EF();
        for (int index = 0; index < i.y(); ++index) {
          if (i.IL(index)) {
            if ((obj as EF).x > 0)
              (obj as EF).l(", ");
            (obj as EF).l("[").l(i.jL(index)).l("]");
          }
        }
        this.X(EFX.m("SELECT " + nXk.Y<object>(obj as EF, 219, '\u0096') + " FROM " + (string)(object)str2 + " "));
        nn<string, npw> tables = new nn<string, npw>();
        // The map holds just this one table, under the key that Http2ConnectionState.T derives
        // from its name.
        tables.t(Http2ConnectionState.T<string>(((nju)g).O(), 713, 'ˮ'), i);
        nwu nwu = new nwu(this.A, (nHT)null, (string)null, (string)null, ((nju)g).O(), tables);
        this.R.a().WG(nwu);
        ng<IScriptItem> rows = ((nju)g).J();
        if (rows != null) {
          object rowEnumerator = rows.x();
          try {
            while ((rowEnumerator as nS<IScriptItem>).MoveNext()) {
              IScriptItem source = (rowEnumerator as nS<IScriptItem>).i;
              IFeedElement data = new IFeedElement();
              nnQ row = new nnQ(data);
              row.L(true);
              object columnEnumerator = this.R.a().nt().g();
              try {
                // Values are read from the source item by each statement column name, so every row
                // follows the statement's column order.
                while ((columnEnumerator as CloneableListEnumerator<ERj>).MoveNext()) {
                  object name = ((ERj)(object)(columnEnumerator as CloneableListEnumerator<ERj>).i).f();
                  row.xz(name as string, source.YY(name as string));
                }
              }
              finally {
                if ((columnEnumerator as CloneableListEnumerator<ERj>) != null)
                  ((System.IDisposable)(CloneableListEnumerator<ERj>)columnEnumerator).Dispose();
              }
              schemaCollection.Add(row);
            }
          }
          finally {
            // Both enumerators are disposed in finally blocks, so an exception while reading rows
            // still releases them.
            if ((rowEnumerator as nS<IScriptItem>) != null)
              ((System.IDisposable)(nS<IScriptItem>)rowEnumerator).Dispose();
          }
        }
      }
      // A failure to build nau is logged through et, and null is returned rather than rethrowing.
      try {
        return (IResultCursor)new nau(schemaCollection as ng<IScriptItem>, (ERE)this.R.a(), this.A, (nLX)this);
      }
      catch (Exception ex) {
        this.A.et(vk.L(ex), (byte)0);
      }
      return (IResultCursor)null;
    }

    internal sealed class N {
      internal RER e;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ace {
      internal RpB J;
      internal FaE i;
    }
  }
}
