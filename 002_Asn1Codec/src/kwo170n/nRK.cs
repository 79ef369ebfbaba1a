/*
 * Subclass of nEZ that overrides only the tag name, the value lookup and the writer. With no
 * literal value, the value comes from its node's aa() instead of from running child nodes, and a
 * literal value is returned as is without being evaluated.
 */
namespace kwo170n {
internal sealed class nRk : nEZ {
  public nRk(vj node)
    :
    base(node) {
  }

  public nRk(string item, string attr, string value, string ns, string copyFrom)
    :
    base(item, attr, value, ns, copyFrom) {
  }

  protected internal override string Yh() {
    return "mirorel:setc";
  }

  protected internal override string YF(nnH context) {
    string result = "";

    if (cwa == null && R != null) {
      result = R.aa();
    } else if (cwa != null) {
      result = cwa;
    }

    return result;
  }

  public override void Ih(Cp writer) {
    CT codeWriter = writer as CT;
    if (codeWriter != null) {
      D(codeWriter, "MIRORELSetcKeyWord");
    } else {
      writer.SR("mirorel:setc");
    }
  }
}
}
