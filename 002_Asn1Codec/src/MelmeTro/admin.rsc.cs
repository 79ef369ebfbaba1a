/*
 * Registers an admin endpoint. The constructor declares a wildcard input, an empty method list and
 * a RestrictKeyword for "admin". Exec just forwards the request to odataExecuteAdminOData with
 * _meta as the metadata handle.
 */
using EvdeFen.Sql;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro {
internal sealed class admin_rsc : KeywordBase, IMirorelPage {
	
	public admin_rsc() : base(null, null, null, "*"){
	OperationInfo admin = new OperationInfo("admin.rsc");
	admin.SetDefaultRequired(true);
	admin.LoadFromString("<mirorel:info title=\"EvdeFen\" treatas=\"list\" >\n<input name=\"*\" description=\"\" required=\"False\" />\n</mirorel:info>");
	admin.SetMethods("");
	this.SetInfo(admin);
	RestrictKeyword restrictKeyword = new RestrictKeyword(0,"admin",null,null,true,null,GetScriptName());
	this.XV(restrictKeyword);
	}
	
	
	protected internal override void Exec(RequestContext mirorelContext) {
			// No output name or pre-exec action is passed, and the argument that other pages call
			// ignoreparentquery is true here.
			MirorelCallKeyword.Run(new MirorelCallKeyword("odataExecuteAdminOData",null,null,"_meta",null,null,null,null,null,null,null,null,null,null,null,null,null,this.GetScriptPath(),this.GetScriptName(),null,null,null,null,null,null,true,null,null,null,null,null),mirorelContext);
		}
	
	
		public KeywordBase GetRootKeyWord() {
			return this;
		}
		
		public void ExecMIROREL(RequestContext ctx) {
			
		KeywordBase.B(this, ctx);
		}
		
}
}
