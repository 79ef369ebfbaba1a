/*
 * Scans the appGetAPI feed and writes each selected API's name, connection, description,
 * restrictions and script as one output item. The matching rule depends on whether spname is
 * given. Any exception is rethrown as an MIRORELException under odataGetSPs that keeps only its
 * message.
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
    /// <summary>
    /// Lists stored-procedure APIs: all .mirorel scripts, or the one whose name matches the spname
    /// input.
    /// </summary>
    public class GetSPs : MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Gets the storedPrcoedure exposed by the app.'><input name='spname' desc='The storedProcedure name.'/><output name='spname' desc='The storedProcedure name.'/><output name='schema' desc='The storedProcedure file.'/><output name='restrictUser' desc='The restrict user for the table.'/><output name='restrictRole' desc='The restrict user for the table.'/></mirorel:info>";

            return OD_info;
        }

        public void Exec(MIRORELContext ctx)
        {
            try
            {
                // An empty item is passed as feed input, so the full API list is fetched and
                // filtered in the loop below.
                MIRORELItem[] apis = ctx.GetFeed("appGetAPI", ctx.CreateItem(), ctx.GetMetaItem());
                String spname = ctx.GetInput("spname");
                for (int i = 0; i < apis.Length; i++)
                {
                    String schemaexists = apis[i].GetAttr("script");
                    // With a name given, any script type can match; without one, only scripts
                    // ending in .mirorel are listed.
                    if (!StringUtil.IsNVL(spname))
                    {
                        // Ordinal case-insensitive comparison, so for example an spname of
                        // GETORDERS matches an API named getOrders.
                        if (ByteConverter.EqualsOrdinalIgnoreCase(spname, apis[i].GetAttr("name")))
                        {
                            // In the named case, sp carries the API name and no separate name
                            // output is set.
                            ctx.SetOutput("sp", apis[i].GetAttr("name"));
                            ctx.SetOutput("Database", apis[i].GetAttr("connection"));
                            ctx.SetOutput("Description", apis[i].GetAttr("description"));
                            ctx.SetOutput("restrictUser", apis[i].GetAttr("restrictuser"));
                            ctx.SetOutput("restrictRole", apis[i].GetAttr("restrictrole"));
                            ctx.SetOutput("schema", schemaexists);
                            ctx.PushItem();
                            // break ends the scan, so at most one item is output even if several
                            // APIs share the name.
                            break;
                        }
                    }
                    else if (schemaexists.EndsWith(".mirorel"))
                    {
                        // In the listing case, sp comes from the table attribute and the API name
                        // goes to name, unlike the named case above.
                        ctx.SetOutput("sp", apis[i].GetAttr("table"));
                        ctx.SetOutput("name", apis[i].GetAttr("name"));
                        ctx.SetOutput("Database", apis[i].GetAttr("connection"));
                        ctx.SetOutput("Description", apis[i].GetAttr("description"));
                        ctx.SetOutput("restrictUser", apis[i].GetAttr("restrictuser"));
                        ctx.SetOutput("restrictRole", apis[i].GetAttr("restrictrole"));
                        ctx.SetOutput("schema", schemaexists);
                        ctx.PushItem();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception is not attached.
                throw new MIRORELException("odataGetSPs", ex.Message);
            }
        }

    }
}
