/*
 * Runs the base OData execution but overrides GetAPIs, so the API list comes from the
 * appGetAdminAPI feed instead of appGetAPI.
 */
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Principal;
using System.Data.SqlClient;

namespace MelmeTro.OdataOps
{
    public class ExecuteAdminOData : ExecuteOData
    {
        protected override MIRORELItem[] GetAPIs(MIRORELContext ctx, MIRORELItem odata)
        {
            MIRORELItem[] apis = ctx.GetFeed("appGetAdminAPI", odata, ctx.GetMetaItem());
            return apis;
        }

    }
}
