/*
 * Runs one OData request by building a request item and passing it to mirorelDataServices. Exec
 * copies the input item and asks the overridable GetAPIs for the matching API entries. It writes
 * their script, name, connection and table as ds: attributes. It then adds the user, port id,
 * configured OData settings and app name. When the server is installed or connect is enabled, the
 * data service call runs between RateLimiter Enter and Leave. Any failure is reported through
 * appNotify before it is rethrown.
 */
using System;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Principal;
using System.Data.SqlClient;
using Asn1Codec;

namespace MelmeTro.OdataOps
{
    public partial class ExecuteOData : MIRORELOperation
    {
        /// <summary>
        /// Passed to the data service as ds:appname.
        /// </summary>
        private const String AppName = "EvdeFen APIServer";

        public String Info() {
            String OD_info="<mirorel:info desc='Executes the OData operations.'></mirorel:info>";
            return OD_info;
        }

        public void Exec(MIRORELContext ctx)
        {
                      
            // Set before the try block, so the _response item gets buffer=false whether or not the
            // request succeeds.
            MIRORELLanguageService ls =
                (MIRORELLanguageService)ctx.GetService("language.service");
            MIRORELItem odatasvcinfo = ls.GetItem("_response");
            odatasvcinfo.SetAttr("buffer", "false");

            // This authenticated user feeds both ds:username and the RateLimiter constructor; an
            // empty value skips the username but not the limiter.
            String authuser = ls.GetItem("_mirorel").GetAttr("authuser");


            // Declared outside try so finally can reach it; it stays null, and Leave is skipped,
            // when the limiter branch is not taken or a failure comes before it.
            RateLimiter rateLimiter = null;

            try
            {
                // The ds: attributes are written to this new item, filled by CopyFrom, rather than
                // to the input item.
                MIRORELItem odata = ctx.CreateItem();
                odata.CopyFrom(ctx.GetInputItem());

                // The API feed is queried with the copied input item. With no entries, none of the
                // four ds: attributes below is set.
                MIRORELItem[] apis = GetAPIs(ctx, odata);

                // Each pass overwrites the same four attributes, so when several APIs are returned
                // only the last one's values reach mirorelDataServices.
                foreach (MIRORELItem api in apis)
                {
                    odata.SetAttr("ds:operation#", api.GetAttr("script"));
                    odata.SetAttr("ds:name#", StringUtil.NormalizeName(api.GetAttr("name")));
                    odata.SetAttr("ds:connection#", StringUtil.NVL(api.GetAttr("connection"), ""));
                    odata.SetAttr("ds:table#", StringUtil.NVL(api.GetAttr("table"), ""));
                }


                if (!StringUtil.IsNVL(authuser))
                {
                    odata.SetAttr("ds:username", authuser);
                }
                // The port id is added only when connect is enabled and GetPortId returns a value;
                // GetPortId is called a second time to get that value.
                if (ServerBootstrap.IsConnectEnabled() && !StringUtil.IsNVL(DatabaseConnector.GetPortId(ctx)))
                {
                    odata.SetAttr("ds:portid", DatabaseConnector.GetPortId(ctx));
                }
                // Each OData setting becomes a ds: attribute only when it is non-empty, so unset
                // settings leave the attribute absent.
                MIRORELItem settings = ls.GetItem("_settings");

                if (!StringUtil.IsNVL(settings.GetAttr("ODataBaseUrl")))
                {
                    odata.SetAttr("ds:serverbaseurl", settings.GetAttr("ODataBaseUrl"));
                }

                if (!StringUtil.IsNVL(settings.GetAttr("ODataPagingSize")))
                {
                    odata.SetAttr("ds:serverpagingsize", settings.GetAttr("ODataPagingSize"));
                }

                if (!StringUtil.IsNVL(settings.GetAttr("ODataDefaultFormat")))
                {
                    odata.SetAttr("ds:defaultformat", settings.GetAttr("ODataDefaultFormat"));
                }

                if (!StringUtil.IsNVL(settings.GetAttr("ODataDefaultVersion")))
                {
                    odata.SetAttr("ds:defaultversion", settings.GetAttr("ODataDefaultVersion"));
                }

                if (!StringUtil.IsNVL(AppName))
                {
                    odata.SetAttr("ds:appname", AppName);
                }

                // Enter comes after all attributes are set, so only the mirorelDataServices call
                // runs between Enter and Leave.
                if (ServerBootstrap.IsServerInstalled() || ServerBootstrap.IsConnectEnabled())
                {
                    rateLimiter = new RateLimiter(authuser, ctx);
                    rateLimiter.Enter();
                }

                ctx.Call("mirorelDataServices", odata);
            }
            catch (Exception ex)
            {
                // The status code is added only when a web context is current; appNotify receives
                // the message in every case.
                String Oerror = StringUtil.GetExceptionMessage(ex);
                WebContext webContext = ContextHolder.GetCurrent();
                MIRORELItem appNotify = ctx.CreateItem();
                if (webContext != null)
                {
                    appNotify.SetAttr("code", "" + webContext.GetResponse().GetStatusCode());
                }
                appNotify.SetAttr("message", Oerror);
                ctx.Call("appNotify", appNotify);
                // Rethrows as an MIRORELException that keeps the same message, so callers still see
                // the failure after appNotify has run.
                throw new MIRORELException("ExecuteOData", Oerror);
            }
            finally
            {
                if (rateLimiter != null)
                {
                    rateLimiter.Leave();
                }
            }
        }

        /// <summary>
        /// Default API lookup through the appGetAPI feed, with the request item as feed input;
        /// ExecuteAdminOData overrides it.
        /// </summary>
        protected virtual MIRORELItem[] GetAPIs(MIRORELContext ctx, MIRORELItem odata)
        {
            MIRORELItem[] apis = ctx.GetFeed("appGetAPI", odata, ctx.GetMetaItem());
            return apis;
        }

    }

}
