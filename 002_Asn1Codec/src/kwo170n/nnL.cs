/*
 * Turns an Info keyword node into a mirorel:info markup element. The constructor reads the node's
 * attributes into fixed fields and collects "other" attributes by name. It then writes the escaped
 * fields, the extra attributes, an optional validate flag and the rendered nEj children into one
 * string. That string is loaded into a new nnS kept in state.i, which y returns and J replaces. Ih
 * writes help text only for a CT target; any other target just receives the keyword name.
 */
using System.Collections;

namespace kwo170n {
  internal sealed class nnL : uH {
    /// <summary>
    /// state.p holds the source node, which later calls reuse; state.i holds the nnS built from the
    /// generated markup.
    /// </summary>
    private MelmeTro.OdataOps.WebStart.j state;

    public nnL(vj b) {
      this.state.i = null;
      this.state.p = b;
      string description = "";
      string keywords = "";
      string title = "";
      // treatas defaults to list when the attribute is absent. Every other text field defaults to
      // empty and is still written out as an empty attribute.
      string treatAs = "list";
      string url = "";
      string properties = "";
      // Has three states: -1 when absent, 1 when the value matches true, and 0 for any other
      // value. Only -1 leaves the validate attribute out of the output.
      int validate = -1;
      string compileOptions = "";
      string connection = "";
      string restrictUser = "";
      string restrictRole = "";
      nn<string, string> others = new nn<string, string>();
      nnC.v(this.state.p.O());
      object attributes = this.state.p.B.GetItemIterator();
      while (((a) attributes).l()) {
        vH attribute = (vH) ((a) attributes).A();
        string name = attribute.K();
        string value = attribute.C();

        if (Fwa.K(name, "desc", 'ͥ', 806)) {
          description = value;
        } else if (Fwa.K(name, "title", '͠', 803)) {
          title = value;
        } else if (Fwa.K(name, "url", '*', 105)) {
          url = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 898, 'Υ'), "treatas", 968, 1010)) {
          treatAs = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 695, 'ʐ'), "keywords", 56, 2)) {
          keywords = value;
        } else if (Fwa.K(Http2ConnectionState.T(name, 24, '?'), "prop", 'Ž', 318)) {
          properties = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 993, 'φ'), "validate", 46, 20)) {
          validate = StringEqualsProxy.Q(Http2ConnectionState.T(value, 168, '\u008F'), "true", 149, 175) ? 1 : 0;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 965, 'Ϣ'), "compileoptions", 28, 38)) {
          compileOptions = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 905, 'ή'), "connection", 421, 415)) {
          connection = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 794, '̽'), "restrictuser", 256, 314)) {
          restrictUser = value;
        } else if (StringEqualsProxy.Q(Http2ConnectionState.T(name, 909, 'Ϊ'), "restrictrole", 508, 454)) {
          restrictRole = value;
        } else if (StringEqualsProxy.Q(attribute.f(), "other", 235, 209)) {
          others.t(TwoPartConcatProxy.B("other:", name, 'ǧ', 503), value);
        } else {
          throw new uQ("mirorel:info", RvB.J("Attribute ", name, " is not recognized by Info keyword.", '͠', 854), this.state.p);
        }
      }

      try {
        EF builder = new EF();
        builder.l("<mirorel:info description=\"").l(System.Security.SecurityElement.Escape(description));
        builder.l("\" keywords=\"").l(System.Security.SecurityElement.Escape(keywords));
        builder.l("\" title=\"").l(System.Security.SecurityElement.Escape(title));
        builder.l("\" treatas=\"").l(System.Security.SecurityElement.Escape(treatAs));
        builder.l("\" url=\"").l(System.Security.SecurityElement.Escape(url));
        builder.l("\" properties=\"").l(System.Security.SecurityElement.Escape(properties));
        builder.l("\" compileoptions=\"").l(System.Security.SecurityElement.Escape(compileOptions));
        builder.l("\" connection=\"").l(System.Security.SecurityElement.Escape(connection));
        builder.l("\" restrictuser=\"").l(System.Security.SecurityElement.Escape(restrictUser));
        builder.l("\" restrictrole=\"").l(System.Security.SecurityElement.Escape(restrictRole));

        object keys = others.c();
        while (((a) keys).l()) {
          string key = (string) ((a) keys).A();
          builder.l("\" ").l(key).l("=\"").l(System.Security.SecurityElement.Escape(others.e(key)));
        }
        // Closes the last quoted value, because each fixed and extra attribute opens with a quote
        // that ends the one before it.
        builder.l("\" ");

        // validate is placed after the extra attributes, so it is the last attribute in the
        // element.
        if (validate != -1) {
          builder.l("validate=\"").l(validate == 1 ? "true" : "false").l("\" ");
        }
        builder.l(">");

        ArrayList children = this.state.p.ab();
        object childEnumerator = ((p) (object) children).GetItemIterator();
        while (((a) childEnumerator).l()) {
          vj child = (vj) ((a) childEnumerator).A();

          // Only nEj children are rendered, with C set to true before J is called; children of any
          // other type add nothing to the markup.
          if (child.t is nEj) {
            nEj node = (nEj) child.t;
            node.C = true;
            builder.l(nEj.J(node, null));
          }
        }

        builder.l("</mirorel:info>");
        this.state.i = new nnS(CO.bu(this.state.p.bfd.bgf));
        this.state.i.H(builder.ToString());
      } catch (ua ex) {
        throw new uQ("mirorel:info", ex.K(), this.state.p);
      }
    }

    public void Is(nnH b) {
      b.T();
      b.yh(this.state.p.bfc);
    }

    public nnS y() {
      return (nnS) this.state.i;
    }

    public void J(nnS b) {
      this.state.i = b;
    }

    public void Ih(Cp b) {
      if (b is CT) {
        // CT targets receive the node and a note that Info has no execution step; any other target
        // receives only the keyword name.
        this.WriteHelp((CT) b);
      } else {
        b.SR("mirorel:info");
      }
    }

    private void WriteHelp(CT b) {
      // The node is written only when it is present; the closing note is written in every case.
      if (this.state.p != null) {
        b.v(this.state.p).w();
      }
      b.D("There is nothing to be done when Info Executes").w();
    }

    internal sealed class Data {
      internal uint[] Values;

      internal Data() {
      }
    }
  }
}
