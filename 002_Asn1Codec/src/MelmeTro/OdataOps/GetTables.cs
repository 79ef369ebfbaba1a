/*
 * Lists table APIs from the appGetAPI feed. It outputs either the single API whose name matches
 * the table input or every API whose script ends in .rsd. Each output item carries the API's name,
 * table, connection, description, restrictions and script, plus an Operations summary.
 * GetSchemaOperations builds that summary by walking nested mirorel:script elements and their push
 * children with indexed XPath queries, producing method:op pairs.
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
    public partial class GetTables : MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Gets the tables exposed by the app.'><input name='table' desc='The table name.'/><output name='name' desc='The name of the table.'/><output name='table' desc='The table name.'/><output name='database' desc='The dataBase name.'/><output name='restrictUser' desc='The restrict user for the table.'/><output name='restrictRole' desc='The restrict user for the table.'/><output name='operations' desc='The operations for the table.'/><output name='schema' desc='The table file.'/></mirorel:info>";

            return OD_info;
        }

        public void Exec(MIRORELContext ctx)
        {
            try
            {
                // An empty input item fetches the whole API list, which the loop filters.
                MIRORELItem[] apis = ctx.GetFeed("appGetAPI", ctx.CreateItem(), ctx.GetMetaItem());
                String tableName = ctx.GetInput("table");
                for (int i = 0; i < apis.Length; i++)
                {
                    String schemaexists = apis[i].GetAttr("script");
                    if (!StringUtil.IsNVL(tableName))
                    {
                        // Matching ignores case and stops at the first hit through break; in this
                        // branch any script type is accepted, not only .rsd.
                        if (ByteConverter.EqualsOrdinalIgnoreCase(tableName, apis[i].GetAttr("name")))
                        {
                            ctx.SetOutput("Name", apis[i].GetAttr("name"));
                            ctx.SetOutput("Table", apis[i].GetAttr("table"));
                            ctx.SetOutput("Database", apis[i].GetAttr("connection"));
                            ctx.SetOutput("Description", apis[i].GetAttr("description"));
                            ctx.SetOutput("restrictUser", apis[i].GetAttr("restrictuser"));
                            ctx.SetOutput("restrictRole", apis[i].GetAttr("restrictrole"));
                            ctx.SetOutput("schema", schemaexists);
                            ctx.SetOutput("Operations", GetSchemaOperations(schemaexists));
                            ctx.PushItem();
                            break;
                        }
                    }
                    else if (schemaexists.EndsWith(".rsd"))
                    {
                        ctx.SetOutput("Name", apis[i].GetAttr("name"));
                        ctx.SetOutput("Table", apis[i].GetAttr("table"));
                        ctx.SetOutput("Database", apis[i].GetAttr("connection"));
                        ctx.SetOutput("Description", apis[i].GetAttr("description"));
                        ctx.SetOutput("restrictUser", apis[i].GetAttr("restrictuser"));
                        ctx.SetOutput("restrictRole", apis[i].GetAttr("restrictrole"));
                        ctx.SetOutput("schema", schemaexists);
                        ctx.SetOutput("Operations", GetSchemaOperations(schemaexists));

                        ctx.PushItem();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MIRORELException("odataGetTables", ex.Message);
            }
        }
        /// <summary>
        /// Returns an empty string for an empty or non-XML schema. Otherwise each
        /// /mirorel:script/mirorel:script[n] element yields method:op1,op2, and the entries are
        /// joined with ';'. For example, two elements, the first with method GET and push children
        /// whose op values are read and list, the second with method POST and op create, give
        /// GET:read,list;POST:create.
        /// </summary>
        private static String GetSchemaOperations(String schema)
        {
            String operations = "";

            if (!StringUtil.IsNVL(schema)
                && StringUtil.IsXML(schema))
            {
                // A new parser is made for each call; the DOM flag is set before the schema text
                // is handed to ParseNumber, and the XPath checks below query this parser.
                XmlParser mirorelSchema = new XmlParser(null, new object());
                mirorelSchema.SetBuildDomFlag(true);
                mirorelSchema.ParseNumber(schema);
               
                string xPath = "/mirorel:script/mirorel:script";
                string xPathBase = "/push";
                // The loop has no upper bound and ends at the first index n whose XPath is not
                // valid, so a missing index stops the scan.
                for (int pushI = 1; ; pushI++)
                {
                    String xPath_push = xPath + "[" + pushI + "]";
                    // method and operation are declared inside the loop, so values from one script
                    // element never carry into the next entry.
                    String method = "";
                    String operation = "";

                    if (mirorelSchema.IsValidXPath(xPath_push))
                    {
                        mirorelSchema.CheckXPath(xPath_push);

                        // Among the nodes current after CheckXPath, only those named method (in
                        // any case) count; if several exist, the last one wins.
                        for (int i = 0; i < mirorelSchema.GetCurrentNodes().Count; i++)
                        {
                            if (!StringUtil.EqualsIgnoreCase(mirorelSchema.GetNodeName(i), "method"))
                                continue;
                            method = mirorelSchema.GetNodeValue(i);
                        }

                        // Push children are walked as push[1], push[2] and so on under the current
                        // script element until one is not valid.
                        for (int opI = 1; ; opI++)
                        {
                            String baseOperation = xPath_push + xPathBase + "[" + opI + "]";
                            if (!mirorelSchema.IsValidXPath(baseOperation))
                                break;

                            mirorelSchema.CheckXPath(baseOperation);

                            // Every node named op in every push child is appended to this
                            // element's operation list, separated by commas.
                            for (int i = 0; i < mirorelSchema.GetCurrentNodes().Count; i++)
                            {
                                if (!StringUtil.EqualsIgnoreCase(mirorelSchema.GetNodeName(i), "op"))
                                    continue;

                                if (operation.Length > 0)
                                {
                                    operation = operation + ",";
                                }
                                operation = operation + mirorelSchema.GetNodeValue(i);

                            }
                        }

                        // An element with neither method nor op still adds an entry, e.g. ':';
                        // with only a method it adds 'GET:'.
                        if (operations.Length > 0)
                        {
                            operations = operations + ";";
                        }

                        operations = operations + method + ":" + operation;

                    }
                    else
                    {
                        break;
                    }
                }
            }
            return operations;

        }
    }




}
