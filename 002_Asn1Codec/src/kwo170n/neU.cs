/*
 * Runs a select. It first computes one string key, either by evaluating a value expression or by
 * reading an attribute from a context item. It then executes each ZE child whose L accepts the
 * key, and when no child matched it runs the fallback ZM that was set through IV. The node
 * constructor requires exactly one of the value and attr attributes. Ih emits equivalent code
 * through a CT writer. That code stores the key in a local, guards the options with a null check,
 * and adds a found flag only when a fallback exists.
 */
using System;

namespace kwo170n {
internal sealed class nEu : uH, Zk {

  private Ejv.h selector;
  private vj element;

  public nEu(vj node) {
    element = node;

    for (a attributes = (a)element.B.GetItemIterator(); attributes.l(); ) {
      vH attribute = (vH)attributes.A();
      string name = (string)attribute.K();
      string value = (string)attribute.C();

      if (Ek.p(name, "value")) {
        selector.L = new nkH(value, element);
        continue;
      }
      if (Ek.p(name, "attr")) {
        selector.j = new nkH(value, element);
        continue;
      }

      throw new uQ("mirorel:select",
       RvB.J<string, string, string>("Unknown attribute ", name, ".", 'ŧ', 337), element);
    }

    if (selector.L == null && selector.j == null) {
      throw new uQ("mirorel:select",
       "The parameter value OR attr must be specified for mirorel:select.", element);
    }

    if (selector.L != null && selector.j != null) {
      throw new uQ("mirorel:select",
       "Both value OR attr cannot be specified for mirorel:select.", element);
    }
  }

  public void Is(nnH context) {
    bool matched = false;

    context.T();
    context.yh(element.bfc);

    // A null key skips all the options, so only the fallback can run.
    string key = r(this, context);

    try {
      if (key != null) {
        p children = (p)element.ab();
        for (a items = (a)children.GetItemIterator(); items.l(); ) {
          vj child = (vj)items.A();
          if (child.t is ZE) {
            ZE option = (ZE)child.t;
            if (option.L(key, context)) {
              // A ZL thrown by an option is swallowed, and the finally block still marks a match.
              // Later options are tested too, so several options can run for one key.
              try {
                option.Is(context);
              }
              catch (ZL) {}
              finally {
                matched = true;
              }
            }
          }
        }
      }

      if (!matched && selector.I != null) {
        selector.I.Is(context);
      }
    }
    catch (uB) { }
  }

  public static string r(nEu select, nnH context) {
    object value = null;

    if (select.selector.L != null) {
      value = select.selector.L.v(context);
    }
    else {
      string attr = select.selector.j.v(context);

      // An attr such as "feed.title" reads "title" from the item named "feed". Without a dot, dot
      // + 1 is 0, so the whole name is read from the item returned by context.bA().
      int dot = StringIndexOfProxy.V<string>(attr, '.', 'ή', 995);

      if (dot != -1) {
        IFeedElement item = context.yy(Ek.M(attr, 0, dot)) as IFeedElement;
        value = item.S(Ek.n(attr, dot + 1));
      }
      else {
        IFeedElement item = context.bA() as IFeedElement;
        value = item.S(Ek.n(attr, dot + 1));
      }
    }

    return (string)value;
  }

  /// <summary>
  /// Only a node whose t is a ZM is used: it is attached to the element and becomes the fallback.
  /// Other nodes are ignored.
  /// </summary>
  public void IV(vj node) {
    if (node.t is ZM) {
      element.FR(node);
      selector.I = (ZM)node.t;
    }
  }

  /// <summary>
  /// Builds a select without a node, so element stays null and nothing checks that exactly one of
  /// value and attr is given.
  /// </summary>
  public nEu(string value, string attr) {
    if (value != null) {
      selector.L = new nkH(value, (vj)null);
    }

    if (attr != null) {
      selector.j = new nkH(attr, (vj)null);
    }
  }

  public void Ih(Cp writer) {
    CT codeWriter = writer as CT;
    if (codeWriter != null) {
      this.WriteCode(codeWriter);
    }
    else {
      writer.SR("mirorel:select");
    }
  }

  private void WriteCode(CT writer) {
    string foundVar, matchVar;

    if (element != null) {
      writer.v(element).w();
    }

    foundVar = null;
    if (selector.I != null) {
      foundVar = writer.N("foundMatch");
      writer.K("boolean {0} = false", new string[] { foundVar }).O();
    }

    matchVar = writer.N("matchStr");
    writer.S("String ").S(matchVar).S(" = MIRORELSelectKeyWord.Exec(");
    writer.L("MIRORELSelectKeyWord", new object[] { selector.L, selector.j }).S(", ");
    writer.N().S(")").O();

    writer.K("if ({0} != null) ", new string[] { matchVar }).S("{").w().a();

    p children = (p)element.ab();
    for (a items = (a)children.GetItemIterator(); items.l(); ) {
      vj child = (vj)items.A();
      if (child.t is ZE) {
        ((ZE)child.t).y(writer, matchVar, foundVar);
      }
    }

    writer.B().S("}").w();

    if (selector.I != null) {
      writer.K("if (!{0}) ", new string[] { foundVar }).S("{").w().a();

      selector.I.Ih(writer);

      writer.B().S("}").w();
    }
  }

  internal static void T<T0>(T0 request, System.Net.DecompressionMethods methods, short e, short f) where T0 : System.Net.HttpWebRequest {
    request.AutomaticDecompression = methods;
  }
}
}
