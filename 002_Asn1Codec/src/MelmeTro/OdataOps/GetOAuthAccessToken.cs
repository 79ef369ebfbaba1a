/*
 * Two operations that forward OAuth requests to a connection through
 * ConnectionTester.ExecOperation. Each one copies selected inputs into a QueryParameterCollection
 * under fixed parameter names. It passes that collection along with the connectionString and
 * providerName inputs and an isolation level taken from the context. GetOAuthAccessToken sends six
 * parameters and also outputs a token timestamp, while GetOAuthAuthorizationURL sends only the
 * access type and callback URL.
 */
using System;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Principal;
using System.Data.SqlClient;
using EvdeFen.Sql;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.OdataOps
{
    public class GetOAuthAccessToken : ConnectionBase3, MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Get oauth access token.'><input name='*' desc=''/></mirorel:info>";

            return OD_info;
        }
        public void Exec(MIRORELContext ctx)
        {
            // Input names are mapped onto parameter names: accesstype and callbackurl are read in
            // lower case but sent as AccessType and CallbackURL.
            QueryParameterCollection param = new QueryParameterCollection();
            param.Add(new QueryParameter("AuthMode", ctx.GetInput("AuthMode")));
            param.Add(new QueryParameter("Verifier", ctx.GetInput("Verifier")));
            param.Add(new QueryParameter("AccessType", ctx.GetInput("accesstype")));
            param.Add(new QueryParameter("CallbackURL", ctx.GetInput("callbackurl")));
            param.Add(new QueryParameter("AuthKey", ctx.GetInput("AuthKey")));
            param.Add(new QueryParameter("AuthToken", ctx.GetInput("AuthToken")));

            // The Clock.F value is turned into a string by concatenation and set as output before
            // ExecOperation is called.
            ctx.SetOutput("tokentimestamp", "" + Clock.F());

            // The operation name string and the parameter collection are handed to ExecOperation
            // together with this instance and the isolation level read from ctx.
            ConnectionTester.ExecOperation(this, ctx, ctx.GetInput("connectionString"),
                "GetOAuthAccessToken", param, ConnectionTester.GetIsolationLevel(ctx), ctx.GetInput("providerName"));
        }
    }

    public partial class GetOAuthAuthorizationURL : ConnectionBase3, MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Get oauth url.'><input name='*' desc=''/></mirorel:info>";

            return OD_info;
        }
        public void Exec(MIRORELContext ctx)
        {
            // Only the two URL-related inputs are forwarded; the verifier, keys and tokens used
            // for the access token are not sent here.
            QueryParameterCollection param = new QueryParameterCollection();
            param.Add(new QueryParameter("AccessType", ctx.GetInput("accesstype")));
            param.Add(new QueryParameter("CallbackURL", ctx.GetInput("callbackurl")));

            ConnectionTester.ExecOperation(this, ctx, ctx.GetInput("connectionString"),
                "GetOAuthAuthorizationURL", param, ConnectionTester.GetIsolationLevel(ctx), ctx.GetInput("providerName"));
        }
    }

}
