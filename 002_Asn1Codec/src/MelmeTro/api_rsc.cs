/*
 * Declares a keyword page that sets up its operation info and a role restriction when constructed,
 * then answers each request by running an "odataExecuteOData" call with "_meta" and this script's
 * path and name.
 */
using MelmeTro;
using Asn1Codec;

namespace MelmeTro {
  internal sealed class api_rsc : KeywordBase, IMirorelPage {
    public api_rsc() : base(null, null, null, "*") {
      OperationInfo _ = new OperationInfo("api.rsc");
      _.SetDefaultRequired(true);
      // The embedded info sets the title, treats the operation as a list, and declares a wildcard
      // input marked not required.
      _.LoadFromString("<mirorel:info title=\"EvdeFen\" treatas=\"list\" >\n<input name=\"*\" description=\"\" required=\"False\" />\n</mirorel:info>");
      _.SetMethods("");
      SetInfo(_);
      // Access is limited to the "admin" and "evdefen_admin" roles.
      RestrictKeyword __ = new RestrictKeyword(0, "admin", "evdefen_admin", null, true, null, GetScriptName());
      XV(__);
    }
    protected internal override void Exec(RequestContext _) {
      // All arguments except the operation name, "_meta", the script path and name, and one true
      // flag are null.
      MirorelCallKeyword.Run(new MirorelCallKeyword("odataExecuteOData", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), _);
    }
    /// <summary>
    /// Returns this instance itself as the root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      KeywordBase _ = this;
      return _;
    }
    public void ExecMIROREL(RequestContext _) {
      KeywordBase.B(this, _);
    }
    internal sealed class ByteHolder {
      internal byte[] Bytes;
      internal ByteHolder() {
      }
    }
  }
}
