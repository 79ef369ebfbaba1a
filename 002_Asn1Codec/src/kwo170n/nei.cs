/*
 * Streams an RSS 2.0 document to an output. The header, with namespace declarations, channel data
 * and optional list info, is written lazily by the first item, error or end call. After that, each
 * item is appended as a row and flushed. Text collects in state.y; Flush encodes it, writes it to
 * T or else to the context's cub, and starts a fresh buffer. namespaces records each prefix
 * already declared, so that it is emitted once and can be passed to the row writers.
 */
using System;
using System.Collections;

namespace kwo170n {
internal sealed class nEi : iZ, iu {

  private bool headerWritten;
  public IFeedElement t;
  public Eg T;
  private nnS operation;
  private CX namespaceInfo;
  private nk namespaces;
  private nkT.s state;

  public const int R = 501;
  public const string K = "MelmeTro - http://www.melmetro.com";
  public const string x = "application/xml";

  /// <summary>
  /// Writes one sort entry for each qualified name from item.m("*"). Names without a colon, or
  /// whose prefix gives null from item.Rn, are skipped. The part after the colon serves as both
  /// label and element name.
  /// </summary>
  private void WriteListInfo(IFeedElement item) {
    bool isNull = item == null;
    if (isNull) { return; }

    state.y.l("<ls:treatAs>list</ls:treatAs>\n");
    state.y.l("<ls:listinfo>\n");

    p names = (p)item.m("*");

    for (int index = 0; index < names.R(); index++) {
      string name = (string)names.e(index);
      int colon = StringIndexOfProxy.V<string>(name, ':', '\u009F', 210);
      if (colon == -1) {
        continue;
      }

      string prefix = item.Rn(Ek.M(name, 0, colon)) as string;
      if (prefix == null) {
        continue;
      }

      name = Ek.n(name, colon + 1);

      state.y.l(EkR.f(new string[] {
        "<ls:sort ns=\"", prefix, "\" label=\"", name, "\" CXMLElement=\"", name, "\"/>\n"
      }, 'ˊ', 748));
    }

    state.y.l("</ls:listinfo>\n");
  }

  private void WriteHeader(nnH context, IFeedElement item) {
    headerWritten = true;
    state.y.l("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
    state.y.l("<rss version=\"2.0\" ");
    state.y.l("");
    state.y.l("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
    state.y.l("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");

    // The mirorel prefix is recorded here but not written, unlike x, ls and dc.
    namespaces.R("mirorel","xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\"");
    state.y.l( "xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\" ");
    namespaces.R("x","xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
    namespaces.R("ls","xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
    namespaces.R("dc","xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

    if (context != null && t == null) {
      t = context.X();
    }

    if (t != null) {
      t.xn("rss:generator", CO.X(K));
      Hashtable declarations = t.RA();

      // Each namespace declared on the channel item is registered and written only if its prefix
      // is not yet known, so an already recorded prefix such as dc is not written twice.
      for (a entries = (a)CO.Fj(declarations as nk); entries.l(); ) {
        string prefix = (string)entries.A();
        string uri = (string)((nk)declarations).K(prefix);
        namespaceInfo.y(prefix, uri);

        if (namespaces.K(prefix) == null) {
          namespaces.R(prefix, namespaceInfo.K);
          state.y.l(TwoPartConcatProxy.B<string, string>(" ", namespaceInfo.K, 'ʽ', 685));
        }
      }

      state.y.l(CO.O(t, namespaces, false));
    }

    if (item != null) {
      state.y.l(CO.O(item, namespaces, false));
    }

    state.y.l(">");
    state.y.l("<channel>\n");

    // List info is written when the channel has no treatas value or when that value equals "list".
    // The property is then cleared before the channel row is generated.
    if (t != null && t.xU("rss:treatas", false) != null) {
      if (StringEqualsProxy.Q<string, string>(t.xW("rss:treatas", false), "list", 1022, 964)) {
        WriteListInfo(item);
      }

      t.xq("rss:treatas", (string)null);
    } else {
      WriteListInfo(item);
    }

    if (operation != null) {
      state.y.l(operation.WS());
    }

    if (t != null) {
      nRp generator = new nRp(namespaces, true, t);
      generator.cwg = false;
      state.y.l(generator.y());
    } else {
      state.y.l("<generator>" + CO.X(K) + "</generator>");
    }
  }

  /// <summary>
  /// The first call writes the header, using this item for the header attributes and the list info.
  /// Every call then writes the item's row and flushes.
  /// </summary>
  public void lq(nnH context, IFeedElement item) {
    if (!headerWritten) {
      WriteHeader(context, item);
      headerWritten = true;
    }

    nRp row = new nRp(namespaces, false, item);

    if (context != null && !context.cty.cnz) {
      row.cwg = false;
    }

    state.y.l(row.y());
    Flush(context);
  }

  public void Io(nnH context) {
    if (!headerWritten) {
      WriteHeader(context, null);
      headerWritten = true;
    }

    state.y.l("</channel>\n");
    state.y.l("");
    Flush(context);
  }

  private void Flush(nnH context) {
    try {
      Eg output = this.T;

      byte[] data = (byte[])Su.hT(nXk.Y<object>(state.y, 641, 'ˌ'));

      // T takes precedence, and context.cub is used only when T is null.
      if (output == null && context != null && context.cub != null) {
        output = (Eg)context.cub;
      }

      if (output != null) {
        output.c(data);
        output.R();
      }

      // A new EF is created only after a successful write, so a failed write keeps the buffered
      // text. Any exception is rethrown as a ua.
      state.y = new EF();
    } catch (Exception ex) {
      throw new ua("mirorel:rss_repsonse",
        TwoPartConcatProxy.B<string, string>("Unable to write RSS to the response.The write failed because of the following error.", vk.L(ex), '\u0002', 18));
    }
  }

  /// <summary>
  /// If the header is not written yet, the error first goes into the channel's title and
  /// description. The code and message elements are appended after the header in every case.
  /// </summary>
  public void lG(nnH context, ua error) {
    string message = TwoPartConcatProxy.B<string, string>("", error.K(), 'ϵ', 997);

    if (!headerWritten) {
      if (context != null && t == null) { t = context.X(); }

      t.xo("rss:title", TwoPartConcatProxy.B<string, string>("Error: ", message, 'Î', 222));
      t.xo("rss:description", FL.t<string, string, string, string>("Error Code: ", error.O(), " -- Error Description: ", message, 395, 'ǟ'));

      WriteHeader(context, null);

      headerWritten = true;
    }

    state.y.l(RvB.J<string, string, string>("<mirorel:ecode>", CO.X(error.O()), "</mirorel:ecode>", 'ŝ', 363));
    state.y.l("<mirorel:emessage>" + CO.X(message) + "</mirorel:emessage>");

    Flush(context);
  }

  public void Iq(nnH context) {
    if (t == null) {
      t = context.X();
    }

    // An operation from the first entry of cty.cnr takes priority. Otherwise it is looked up in
    // cty.Y by the channel's _opname property. It reaches the output only if this runs before the
    // header is written.
    if (context.cty.cnr.x() > 0) {
      nEC source = (nEC)context.cty.cnr.Q();
      if (source != null) {
        this.operation = source.P();
      }
    }
    else {
      string operationName = t.xW("_opname", false);
      if (operationName != null) {
        this.operation = (nnS)context.cty.Y.K(operationName);
      }
    }
  }

  public nEi() {
    state = new nkT.s();
    headerWritten = false;
    t = null;
    this.T = null;
    state.y = new EF();
    operation = null;

    namespaceInfo = new CX();

    namespaces = new nk();
  }
}
}
