/*
 * Lists the input and output parameters of one stored-procedure API. It asks the odataGetSPs feed
 * for the API named by spname and reads that script's metadata through mirorelGetInfo wrapped in
 * feedSort. It then writes one output item per parameter. Failures are rethrown as an
 * MIRORELException under listSPsParameters.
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
    public class ListSPsParameters : MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Lists the storedProcedure's parameter.'><input name='spname' desc='The table name.' required='true'/><output name='datatype' desc='The data type of the parameter.'/><output name='direction' desc='The direction of the parameter.'/><output name='description' desc='The description of the parameter.'/><output name='name' desc='The parameter name.'/><output name='alias' desc=''/></mirorel:info>";

            return OD_info;
        }

        public void Exec(MIRORELContext ctx)
        {
            try
            {
                MIRORELItem odatagetTablesInput = ctx.CreateItem();
                odatagetTablesInput.SetAttr("spname", ctx.GetInput("spname"));
                // Only the first result is used; an empty result makes tableagainst[0] throw, and
                // the catch reports it.
                MIRORELItem[] tableagainst = ctx.GetFeed("odataGetSPs", odatagetTablesInput, ctx.GetMetaItem());
               
                MIRORELItem rsdGetInfoinput = ctx.CreateItem();
                // The schema value is appended to the feed query as it is, with no unescaping;
                // feedSort then orders the metadata rows by info:name.
                rsdGetInfoinput.SetAttr("feed", "mirorelGetInfo?name=" +tableagainst[0].GetAttr("schema"));
                rsdGetInfoinput.SetAttr("sort", "info:name");
                MIRORELItem[] parameters = ctx.GetFeed("feedSort", rsdGetInfoinput);

                for (int i = 0; i < parameters.Length; i++)
                {
                    String type = parameters[i].GetAttr("info:type");

                    // Rows whose info:type is input or output, in any case, become parameters, and
                    // that type is reported as direction; other rows are skipped.
                    if (StringUtil.EqualsIgnoreCase(type, "input") || StringUtil.EqualsIgnoreCase(type, "output"))
                    {
                        ctx.SetOutput("datatype", parameters[i].GetAttr("info:datatype"));
                        ctx.SetOutput("direction", type);
                        ctx.SetOutput("description", parameters[i].GetAttr("info:description"));
                        ctx.SetOutput("name", parameters[i].GetAttr("info:name"));
                        ctx.SetOutput("alias", parameters[i].GetAttr("info:alias"));
                        ctx.PushItem();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MIRORELException("listSPsParameters", ex.Message);
            }
        }
    
    }

}
