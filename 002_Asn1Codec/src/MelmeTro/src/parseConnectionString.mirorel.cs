/*
 * Exposes the ParseConnectionString operation as a page. The constructor registers the operation's
 * description and inputs, and Exec guards the request, loads configuration and forwards the call.
 * A request with no Referer, or with a Referer that does not match the Host, gets status 403 and
 * nothing else runs. Otherwise config.rst is included and the call goes to ParseConnectionString
 * on the sync or app target.
 */
namespace MelmeTro.src {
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
    internal sealed partial class parseConnectionString_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public parseConnectionString_mirorel() : 
                base(null, null, null, "*") {
            // Inputs are marked required by default, but the XML lists six inputs that each set
            // required to False. It also limits DriverType to ADONET, JDBC or ODBC and marks the
            // operation to be treated as a list.
            Asn1Codec.OperationInfo p_mirorel_1 = new Asn1Codec.OperationInfo("parseConnectionString.mirorel");
            p_mirorel_1.SetDefaultRequired(true);
            p_mirorel_1.LoadFromString("<mirorel:info title=\"ParseConnectionString\" description=\"Parse connection string.\" treatas=\"list\" >\n<input name=\"DriverName\" description=\"The driver name.\" required=\"False\" />\n<input name=\"DriverType\" description=\"The driver type.\" values=\"ADONET,JDBC,ODBC\" required=\"False\" />\n<input name=\"DriverClass\" description=\"The driver class.\" required=\"False\" />\n<input name=\"ConnectionStringType\" description=\"The connection string type.\" required=\"False\" />\n<input name=\"ConnectionString\" description=\"The connection string for the data connection.\" required=\"False\" />\n<input name=\"ProviderName\" description=\"The name of the ADO.NET provider for the data connection.\" required=\"False\" />\n</mirorel:info>");
            p_mirorel_1.SetMethods("");
            this.SetInfo(p_mirorel_1);
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext res = Asn1Codec.ContextHolder.GetCurrent();
            if ((((res == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                // The referer check runs only under a current web context with ctx.output.V.E() at
                // most 1, and only when a request object exists.
                Asn1Codec.HttpRequestWrapper req = res.GetRequest();
                if ((req == null) == false) {
                    string caller;
                    string host;
                    caller = req.GetHeader("referer");
                    host = req.GetHeader("host");
                    // The check fails when the Referer is empty or RefererMatchesHost rejects it
                    // against the Host, with a missing Host passed as empty. The page then sets
                    // status 403 when a response exists and returns without throwing.
                    if ((!Asn1Codec.Utilities2.IsEmpty(caller) && Asn1Codec.Utilities2.RefererMatchesHost(caller, (host == null ? "" : host))) == false) {
                        Asn1Codec.ResponseWriter out_res = res.GetResponse();
                        if ((out_res == null) == false) {
                            out_res.SetStatusCode(403);
                        }
                        return;
                    }
                }
            }
            // The frame header is added only after the referer check has passed.
            Asn1Codec.WebContext current = Asn1Codec.ContextHolder.GetCurrent();
            if ((((current == null) 
                        || (ctx.output.V.E() > 1)) == false)) {
                Asn1Codec.ResponseWriter out1 = current.GetResponse();
                out1.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Configuration is loaded before the call, because the operation prefix reads
            // app.target.
            Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../includes/config.rst", null, GetScriptPath()), ctx);
            // The prefix is 'sync' when app.target equals sync and 'app' otherwise; no input or
            // output record names are passed.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[app.target | equals('sync','sync','app')]ParseConnectionString", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, true
                            , null, null, null, null, null), ctx);
        }
        /// <summary>
        /// Returns this page as its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase rOp = this;
            return rOp;
        }
        /// <summary>
        /// Entry point that passes this page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
