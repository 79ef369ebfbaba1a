/*
 * Parses a block of set lines, each "attr=value", from its node and turns every non-blank line
 * into an nEZ setter that shares the block's item and namespace. The constructor accepts only the
 * item and ns attributes and rejects any other. Is prepares the context and calls T, which parses
 * the lines again on each run and executes the setters in order. T wraps a ua failure in a uQ that
 * quotes the block's code. Ih writes the node, then parses the lines again and writes each setter
 * in turn.
 */
using System;

namespace kwo170n {
internal sealed class nRn : uH {
  private string namespaceName;
  private EkR.K settings = new EkR.K();

  public nRn(vj node) {
    settings.B = node;
    string item = null;
    string code = settings.B.aa();
    string ns = null;

    for (a attributes = (a)settings.B.B.GetItemIterator(); attributes.l(); ) {
      vH attribute = (vH)attributes.A();
      string name = (string)attribute.K();
      string value = (string)attribute.C();

      if (StringEqualsProxy.Q<string, string>(name, "item", 846, 884)) {
        item = value;
        continue;
      }

      if (StringEqualsProxy.Q<string, string>(name, "ns", 50, 8)) {
        ns = value;
        continue;
      }

      throw new uQ("mirorel:setm",
        RvB.J<string, string, string>("Unknown attribute \"", name, "\".", 'ρ', 1015), settings.B);
    }

    Init(item, code, ns);
  }

  private void Init(string item, string code, string ns) {
    settings.y = item;
    settings.u = code;
    namespaceName = ns;
  }

  public void Is(nnH context) {
    context.T();
    context.yh(settings.B.bfc);
    T(this, context);
  }

  public static void T(nRn block, nnH context) {
    p setters = ParseSetters(block);
    try {
      for (int index = 0; index < setters.R(); index++) {
        nEZ.S((nEZ)setters.c(index), context);
      }
    } catch (ua ex) {
      throw new uQ("mirorel:setm",
        FL.t<string, string, string, string>("Failed to execute set code: \"", block.settings.u, "\". Error: ", StringTools.FK(ex), 666, 'ˎ'),
        block.settings.B);
    }
  }

  private static p ParseSetters(nRn block) {
    p setters = new p();
    string newline = "\n";
    string[] lines = StringTools.RY(block.settings.u, newline) as string[];
    if (lines != null) {
      for (int index = 0; index < lines.Length; index++) {
        string line = lines[index];
        if (StringTools.jd(line)) {
          continue;
        }

        int equals = StringIndexOfProxy.V<string>(line, '=', 'ʽ', 752);

        // The test equals <= 0 rejects two cases: a line with no '=' (-1) and a line with an empty
        // name before the '=' (0), such as "=x".
        if (equals <= 0) {
          throw new uQ("mirorel:setm",
            RvB.J<string, string, string>("Invalid set code: \"", line, "\".", 'Ǒ', 487), block.settings.B);
        }

        string attr = SE.V<string>(Ek.M(line, 0, equals), 184, 136);

        string value = SE.V<string>(Ek.n(line, equals + 1), 923, 939);

        // A value that opens with ''' spans several lines. The loop joins the following lines with
        // \n and moves the outer index forward, so those lines are not parsed again as setters. It
        // stops when the value ends with ''', and the closing quotes are then trimmed. If the
        // block runs out first, no trim happens. For example, lines a='''x and y''' give attribute
        // a the value "x\ny".
        if (Fwa.K<string, string>(value, "'''", 'Θ', 987)) {
          value = Ek.n(value, 3);
          while (!FRC.F<string, string>(value, "'''", 524, 566) && index < lines.Length - 1) {
            value = RvB.J<string, string, string>(value, newline, lines[index = index + 1], '\r', 59);
          }

          if (FRC.F<string, string>(value, "'''", 169, 147)) {
            value = Ek.M(value, 0, aR.h<string>(value, 'φ', 'Σ') - 3);
          }
        }
        else if (Fwa.K<string, string>(value, "\"", 'ɠ', 547)) {
          value = Ek.n(value, 1);
          if (FRC.F<string, string>(value, "\"", 547, 537)) {
            value = Ek.M(value, 0, aR.h<string>(value, 'ş', 'ĺ') - 1);
          }
        }

        // The copy-from argument is null here, so setters built from a block never copy an item.
        setters.Add(new nEZ(block.settings.y, attr, value, block.namespaceName, null));
      }
    }

    return setters;
  }

  public void Ih(Cp writer) {
    writer.v(settings.B).w();

    p setters = ParseSetters(this);
    for (int index = 0; index < setters.R(); index++) {
      ((nEZ)setters.c(index)).Ih(writer);
    }
  }

  internal static int h<T0, T1>(T1 text, T0 value, int startIndex, char f, char j) where T0 : class where T1 : class {
    return ((string)(object)text).LastIndexOf((string)(object)value, startIndex);
  }
}
}
