/*
 * Lists the data columns of one table API. It queries the odataGetTables feed with the tablename
 * input under the table key and takes the schema of the first returned item. It reads that
 * script's metadata through mirorelGetInfo, sorted by info:name, and outputs one item per data
 * row. Failures are rethrown as an MIRORELException under odataListSchemaColumns.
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
    public partial class ListSchemaColumns : MIRORELOperation
    {
        public String Info()
        {
            String OD_info = "<mirorel:info desc='Lists the table's columns.'><input name='tablename' desc='The table name.' required='true'/><output name='scale' desc='The scale of the column'/><output name='columnsize' desc='The column's size' /><output name='datatype' desc='The data type of the column.'/><output name='description' desc='The description of the column.'/><output name='iskey' desc='Whether or not the column is a key'/><output name='isreadonly' desc='If the column is readonly or not.'/><output name='name' desc='The column name.'/><output name='internalcolumnname' desc='The internal name of column.'/><output name='isnullable' desc=''Whether or not the column is nullable'/><output name='alias' desc=''/><output name='search' desc='Whether or not the column can be search'/></mirorel:info>";

            return OD_info;
        }

        public void Exec(MIRORELContext ctx)
        {
            try
            {
                MIRORELItem odatagetTablesInput = ctx.CreateItem();
                odatagetTablesInput.SetAttr("table", ctx.GetInput("tablename"));
                // Only the first result is used; if the feed returns none, indexing [0] throws and
                // the catch rethrows it with the operation's own name.
                MIRORELItem[] tableagainst = ctx.GetFeed("odataGetTables", odatagetTablesInput, ctx.GetMetaItem());
                
                MIRORELItem rsdGetInfoinput = ctx.CreateItem();
                // The schema name is unescaped before it is placed in the mirorelGetInfo feed query.
                rsdGetInfoinput.SetAttr("feed", "mirorelGetInfo?name=" + StringUtil.Unescape(tableagainst[0].GetAttr("schema")));
                // feedSort orders the metadata rows by info:name, so columns are output in that
                // order.
                rsdGetInfoinput.SetAttr("sort", "info:name");
                MIRORELItem[] columns = ctx.GetFeed("feedSort", rsdGetInfoinput);

                for (int i = 0; i < columns.Length; i++)
                {
                    String type = columns[i].GetAttr("info:type");

                    // Only rows whose info:type is data, in any case, are treated as columns;
                    // parameter and other info rows are skipped.
                    if (StringUtil.EqualsIgnoreCase(type, "data"))
                    {
                        ctx.SetOutput("scale", columns[i].GetAttr("info:scale"));
                        ctx.SetOutput("columnsize", columns[i].GetAttr("info:columnsize"));
                        ctx.SetOutput("datatype", columns[i].GetAttr("info:datatype"));
                        ctx.SetOutput("description", columns[i].GetAttr("info:description"));
                        ctx.SetOutput("iskey", columns[i].GetAttr("info:iskey"));
                        ctx.SetOutput("isreadonly", columns[i].GetAttr("info:isreadonly"));
                        ctx.SetOutput("name", columns[i].GetAttr("info:name"));
                        ctx.SetOutput("alias", columns[i].GetAttr("info:alias"));
                        ctx.SetOutput("isnullable",columns[i].GetAttr("info:isnullable"));
                        // internalcolumnname and search come from other: attributes, unlike the
                        // info: fields above.
                        ctx.SetOutput("internalcolumnname", columns[i].GetAttr("other:internalcolumnname"));
                        ctx.SetOutput("search", columns[i].GetAttr("other:search"));
                        ctx.PushItem();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MIRORELException("odataListSchemaColumns", ex.Message);
            }
        }
    }

}
