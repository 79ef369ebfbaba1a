/*
 * Exposes a list-style, GET-only operation whose metadata declares eight request-log columns, and
 * runs it by calling appGetAPIRequestLogs with the results going to the "out" dataset. Exec first
 * applies web checks when a WebContext exists and ctx.output.V.E() is at most 1: a referer whose
 * authority does not match the Host header ends the call with status 403, and otherwise
 * X-Frame-Options SAMEORIGIN is added. Exec then builds a nested "get" keyword and runs it through
 * KeywordBase.B.
 */
using MelmeTro.Formatters;

namespace MelmeTro.src {
 internal sealed class apirequest_rsd : global::Asn1Codec.KeywordBase, global::Asn1Codec.IMirorelPage {
   
   /// <summary>
   /// Shared by all instances and created on the first run of the nested delegate, after which
   /// every later call reuses the same delegate.
   /// </summary>
   private static Asn1Codec.ContextAction writeOutputAction = null;
   
   public apirequest_rsd() : 
       base(null, null, null, "*") {
     Asn1Codec.OperationInfo RSDStorage = new Asn1Codec.OperationInfo("apirequest.rsd");
     // Every attribute below sets required="False" itself, so in practice all eight columns are
     // optional despite this default.
     RSDStorage.SetDefaultRequired(true);
     RSDStorage.LoadFromString(@"<mirorel:info title=""Request Logs"" description=""アプリケーションのリクエストログを取得する。"" treatas=""list"" >
<attr name=""URL"" description=""リクエストのURL。"" xs:type=""string"" required=""False"" />
<attr name=""Timestamp"" description=""リクエストが処理された時間。"" xs:type=""datetime"" required=""False"" />
<attr name=""Method"" description=""HTTP メソッド。"" xs:type=""string"" required=""False"" />
<attr name=""User"" description=""ユーザー。"" xs:type=""string"" required=""False"" />
<attr name=""RemoteIP"" description=""リクエストのリモートIP アドレス。"" xs:type=""string"" required=""False"" />
<attr name=""Bytes"" description=""リクエストのサイズ。"" xs:type=""long"" required=""False"" />
<attr name=""table"" description=""リクエストのテーブル名。"" xs:type=""string"" required=""False"" />
<attr name=""status"" description=""リクエスト結果のステータス。"" xs:type=""string"" required=""False"" />
</mirorel:info>");
     RSDStorage.SetMethods("get");
     this.SetInfo(RSDStorage);
   }
   
   protected internal override void Exec(Asn1Codec.RequestContext ctx) {
     Asn1Codec.WebContext context = Asn1Codec.ContextHolder.J();
     if ((((context != null) 
                 && (ctx.output.V.E() <= 1)) 
                 && (context.GetRequest() != null))) {
       Asn1Codec.HttpRequestWrapper request = context.GetRequest();
       string referer = request.GetHeader("referer");
       string host = request.GetHeader("host");
       // Rejects with 403 unless the referer is non-empty and its authority is the Host
       // header, so a missing referer or one from another host is refused. A null Host is compared
       // as an empty string.
       if (((Asn1Codec.Utilities2.IsEmpty(referer) == false) 
                   && Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host)) == false) {
         Asn1Codec.ResponseWriter response;
         if (((response = context.GetResponse()) != null)) {
           response.SetStatusCode(403);
         }
         return;
       }
     }
     // The context is fetched again instead of reusing the first one, so the header is still added
     // when the referer block was skipped because GetRequest returned null.
     Asn1Codec.WebContext context1;
     if ((((context1 = Asn1Codec.ContextHolder.J()) != null) 
                 && (ctx.output.V.E() <= 1))) {
       Asn1Codec.ResponseWriter response;
       response = context1.GetResponse();
       response.AddHeader("X-Frame-Options", "SAMEORIGIN");
     }
     // The delegate takes the nested context ctx1 and forwards it to MirorelCallKeyword, passing
     // the script path as additionalApiParameters and the script name as pagination.
     Asn1Codec.KeywordBase ctSCq = new Asn1Codec.KeywordBase("get", null, null, "*", delegate (Asn1Codec.RequestContext ctx1) {
         string method = "appGetAPIRequestLogs";
         string dataset = "out";
         string datasetType = "_meta";
         string additionalApiParameters = GetScriptPath();
         string pagination = GetScriptName();
         bool cacheable = false;
         if ((writeOutputAction == null)) {
           writeOutputAction = new Asn1Codec.ContextAction(WriteOutput);
         }
         Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(method, null, dataset, datasetType, null, null, null, null, null, null, null, null, null, null, null, null, null, additionalApiParameters, pagination, null, null, null, null, null, null, cacheable, null, writeOutputAction, null, null, null), ctx1);
       }, null, null);
     // Gives the nested keyword this page's script name and path before it runs with the outer
     // ctx.
     ctSCq.SetPath(GetScriptName());
     ctSCq.SetDirectory(GetScriptPath());
     Asn1Codec.KeywordBase.B(ctSCq, ctx);
   }

   public Asn1Codec.KeywordBase GetRootKeyWord() {
     return this;
   }

   /// <summary>
   /// Runs this page itself through KeywordBase.B with the given context.
   /// </summary>
   public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
     Asn1Codec.KeywordBase.B(this, ctx);
   }

   /// <summary>
   /// Target of writeOutputAction; it pushes an element named "out", the same name passed as the
   /// dataset in the call.
   /// </summary>
   private static void WriteOutput(Asn1Codec.RequestContext ctx2) {
     Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx2);
   }
 }
}
