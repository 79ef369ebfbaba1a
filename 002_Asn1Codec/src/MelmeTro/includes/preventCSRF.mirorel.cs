/*
 * Rejects a request unless its Referer header contains '//' followed by the request's Host, with
 * both compared in lower case. A request that fails the check gets a Forbidden error telling the
 * user to visit the resource from the app site.
 */
namespace MelmeTro.includes {
  using System;
  using System.Data.SqlClient;
  using System.Data.Common;
  using System.Net.Mail;
  using System.Net.Security;
  using System.Xml.Schema;
  using System.Security;
  using System.Security.Principal;
  using System.Security.Cryptography.X509Certificates;
  using System.Security.Cryptography;
  using System.Runtime.CompilerServices;
  using System.Web;
  using MIRORELException = MelmeTro.MIRORELException;
  using execmodel;
  using MelmeTro;
  using MelmeTro.AppOps;
  using MelmeTro.Formatters;
  using MelmeTro.BeldeVio;
    internal sealed partial class preventCSRF_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public preventCSRF_mirorel() : 
                base(null, null, null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext res = Asn1Codec.ContextHolder.GetCurrent();
            // The frame header is added only when a web context is current and ctx.output.V.E() is
            // at most 1.
            if ((((res == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter @out = res.GetResponse();
                @out.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[_httpheaders.referer | def | tolower | contains('//[_httpheaders.host | def | tolower]')]"), ctx)) {
            }
            else {
                Asn1Codec.ThrowElement.Throw(new Asn1Codec.ThrowElement("Forbidden", "Please visit resource from app site.", ""), ctx);
            }
        }
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase rOp = this;
            return rOp;
        }
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
