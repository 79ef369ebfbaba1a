/*
 * Renders the about page. It adds a framing header, runs the shared config include, prints static
 * markup, loads license details into lic, and then prints the product key, an optional trial
 * button, the version and a script that shows or hides the subscription row. License data comes
 * from the odataGetLicenseInfo call, whose pre-exec step maps fields between its out item and lic
 * by a wildcard rule. HandleLicenseError turns a failure in that call into an inline alert. The
 * two modal includes are appended last.
 */
using EvdeFen.Sql;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro {
internal sealed class about_rst : KeywordBase, IMirorelPage {
	/// <summary>
	/// Both delegates are created on the first render and reused by every later render, which is
	/// possible because their target methods are static.
	/// </summary>
	private static ContextAction licenseCopyAction;
	private static ErrorHandler licenseErrorHandler;
	
	public about_rst() : base(null, null, null, "*"){}
		protected internal override void Exec(RequestContext mirorelContext) {
			WebContext ss = ContextHolder.J();
			ResponseWriter httpResponse;
			// The header is added only when a web context exists and output.V.E() is at most 1;
			// otherwise the response is left untouched.
			if (ss != null && mirorelContext.output.V.E() <= 1) {
				httpResponse = ss.GetResponse();
				httpResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			//<mirorel:include file="includes/config.rst" />
			IncludeTag.ExecuteScript(new IncludeTag("includes/config.rst", null, GetScriptPath()),mirorelContext);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n<div class=\"row\">\r\n  <div class=\"col-md-12\">\r\n    <h3 class=\"title\">ありがとうございました。</h3>\r\n    <p>\r\n      API Server のご愛顧をありがとうございます。本製品は、外部および内部プロセスでの利用のためにお客様のデータをセキュア、拡張性が高く、柔軟性が高いAPI として公開する、とても優れたソリューションです。\r\n    </p>\r\n    <p>\r\n      API Server を使えば、お客様のデータベースに安全に接続を行い、ほんの数分でセキュアなAPI として公開ができます。\r\n    </p>\r\n    <p>\r\n      API Server 製品とその逐次アップデートは弊社ウェブサイト上で提供されています。 - <a target='_blank' href='http://www.vendor.example'>www.vendor.example</a>\r\n    </p>\r\n    \r\n    <h3 class=\"title\">ライセンス情報</h3>\r\n    <p>\r\n      このマシンのライセンス:\r\n    </p>\r\n    ", false, false),mirorelContext);
			OutputStream savedBuffer = null;
			try {
				ContextState licContext = new ContextState();
				// The page's buffer is swapped for a fresh ContextState so its text can be read on
				// its own. The finally block restores the saved buffer even if setting lic throws.
				savedBuffer = mirorelContext.GetBuffer();
				mirorelContext.SetBuffer(licContext);
				string licText = StringUtil.cH(licContext.O());
				// lic gets its first value here, before the license call and its mapping step run.
				SetElement.ApplyTo(new SetCopyElement("lic",null,licText,null,null),mirorelContext);
			}
			finally {
				mirorelContext.SetBuffer(savedBuffer);
			}
			string odataExecuteOData_table = "odataGetLicenseInfo?silent=false";
			string odataExecuteOData_output = "out";
			string odataExecuteOData_metahandle = "_meta";
			string odataExecuteOData_mirorelContext = GetScriptPath();
			string odataExecuteOData_rootrsb = GetScriptName();
			bool odataExecuteOData_ignoreparentquery = false;
			if (licenseCopyAction == null) {
				licenseCopyAction = new ContextAction(CopyLicenseToOutput);
			}
			ContextAction odataExecuteOData_preExec = licenseCopyAction;
			if (licenseErrorHandler == null) {
				licenseErrorHandler = new ErrorHandler(HandleLicenseError);
			}
			// The call writes to an item named out, with metadata under _meta. CopyLicenseToOutput
			// is the pre-exec action, and licenseErrorHandler decides whether an exception from
			// the call is absorbed.
			MirorelCallKeyword.Run(new MirorelCallKeyword(odataExecuteOData_table,null,odataExecuteOData_output,odataExecuteOData_metahandle,null,null,null,null,null,null,null,null,null,null,null,null,null,odataExecuteOData_mirorelContext,odataExecuteOData_rootrsb,null,null,null,null,null,null,odataExecuteOData_ignoreparentquery,null,odataExecuteOData_preExec,null,null,licenseErrorHandler),mirorelContext);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n    <div class=\"row\">\r\n      <div class=\"col-md-5\">\r\n        <table class=\"table table-bordered\">\r\n          <tbody>\r\n            <tr>\r\n              <td>プロダクトキー:</td>\r\n              <td id=\"productkey\">[lic.serialnumber | def('ライセンスが見つかりません。')]</td>\r\n            </tr>\r\n            <tr class=\"hidden\">\r\n              <td>サブスクリプション有効期限:</td>\r\n              <td id=\"subvaliduntil\"></td>\r\n            </tr>\r\n          </tbody>\r\n        </table>\r\n      </div>\r\n      <div class=\"col-md-7\">\r\n        <div class=\"btn-group\" role=\"group\" style=\"padding-top: 2px\">\r\n          <button type=\"button\" class=\"btn btn-primary\" onclick=\"javascript:mirorel.cd.installLicenseModal();\"><i class=\"fa fa-download\"></i> 新しいライセンスをインストール</button>\r\n        </div>", false, false),mirorelContext);
			// The trial-activation button is printed only when the condition built on
			// [lic.isbeta]==False evaluates true.
			if (IfStatement.EvaluateCondition(new IfStatement(null,null,"notnull",null,"[lic.isbeta]==False",null),mirorelContext)) {
				PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <div class=\"btn-group\" role=\"group\" style=\"padding-top: 2px\">\r\n            <button type=\"button\" class=\"btn btn-primary\" onclick=\"javascript:mirorel.cd.installTrialModal();\"><i class=\"fa fa-key\"></i> 30日の評価版をアクティベート</button>\r\n          </div>", false, false),mirorelContext);
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      </div>\r\n    </div>\r\n    <p>\r\n      ライセンスについての追加情報はウェブサイトをご覧ください: <a target='_blank' href='http://www.vendor.example'>www.vendor.example</a>\r\n    </p>\r\n    \r\n    <h3 class=\"title\">バージョン</h3>\r\n    <p>\r\n      [app.name] - [lic.version]\r\n    </p>\r\n    \r\n  </div>\r\n</div>\r\n\r\n<script type=\"text/javascript\">\r\n  mirorel.about = mirorel.about || {};\r\n\r\n  mirorel.about.showSubValidUtil = function(isSub, expiredays) {\r\n    var tdSubValidUtil = $(\"#subvaliduntil\");\r\n    if (isSub.toLowerCase() === 'true' && expiredays) {\r\n      var d = new Date();\r\n      d.setDate(d.getDate() + parseInt(expiredays));\r\n      tdSubValidUtil.text(d.toDateString());\r\n      tdSubValidUtil.parent().removeClass(\"hidden\");\r\n    } else {\r\n      tdSubValidUtil.parent().addClass(\"hidden\");\r\n    }\r\n  }\r\n\r\n  mirorel.about.showSubValidUtil(\"[lic.issub | def('false')]\", [lic.expiredays | def(0)]);\r\n</script>\r\n", false, false),mirorelContext);
			//<mirorel:include file="includes/installLicenseModal.rst" />
			IncludeTag.ExecuteScript(new IncludeTag("includes/installLicenseModal.rst", null, GetScriptPath()),mirorelContext);
			//<mirorel:include file="includes/installTrialModal.rst" />
			IncludeTag.ExecuteScript(new IncludeTag("includes/installTrialModal.rst", null, GetScriptPath()),mirorelContext);
		}
	
	
	
		public KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// ExecMIROREL hands the whole page to KeywordBase.B instead of calling Exec directly.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx) {
			
		KeywordBase.B(this, ctx);
		}
		
		private static void CopyLicenseToOutput(RequestContext ctx1) {
		// Applies the "* = *" wildcard rule between the out and lic items.
		MapDirective.ApplyMapping(new MapDirective("out","lic","* = *"),ctx1);
 }
    
	/// <summary>
	/// Returns true only after the catch-all "*" statement accepts the exception and the alert
	/// showing [_description] has been printed. FinishCatch runs in a finally block, so the catch
	/// is closed even if printing fails. When HandleException declines, the same exception object
	/// is rethrown and the page call fails.
	/// </summary>
	private static bool HandleLicenseError(MIRORELException exr, RequestContext ctx1) {
	            bool catchDone = false;
	            CatchStatement catchAll = new CatchStatement("*");
	            bool   handledResult;
				if(catchDone == false) {
				if(CatchStatement.HandleException(catchAll, exr, ctx1)) {
		catchDone = true;
		try { 
		PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        <div id=\"lic-error\" class=\"alert alert-danger\">[_description]</div>", false, false),ctx1);
		} finally {
		CatchStatement.FinishCatch(catchAll, ctx1);
		}
		} else {
		}
		}
		if(catchDone == false) {
			throw exr;
			}
			handledResult = true;return handledResult;}
		
	
}
}
