/*
 * Builds an OData metadata (EDMX) document whose layout depends on ProtocolVersion: Version4 and
 * above, Version3, and all other versions each get their own root and namespaces. The header is
 * written once, on the first ApplySchema or FinishResponse. Each ApplySchema item becomes either
 * an action or an entity set or singleton. Its type markup goes into Output straight away, while
 * its container entry is appended to containerEntries. FinishResponse emits those entries inside
 * EntityContainer and then closes the Schema and the root. Column and parameter details arrive as
 * parallel attribute lists on the item, read by the same index.
 */
using System;
using System.Linq;

namespace SqlFunctions
{
    internal sealed class ODataMetadataWriter : ResponseWriterBase
    {
        /// <summary>
        /// If no item was applied, the header is written here so the document is still complete.
        /// Before Version4 the container is marked as the default one.
        /// </summary>
        public override void FinishResponse(RequestContext context)
        {
            if (!started)
            {
                WriteHeader(context);
            }
            Output.Append(ResponseWriterBase.TripleIndent + "<EntityContainer Name=\"" + base.ContainerName + "\"");
            if (this.ProtocolVersion < ResponseWriterBase.Version4)
            {
                Output.Append(" m:IsDefaultEntityContainer=\"true\"");
            }
            Output.Append(">\r\n");
            Output.Append(containerEntries);
            Output.Append(ResponseWriterBase.TripleIndent + "</EntityContainer>\r\n");
            Output.Append(ResponseWriterBase.DoubleIndent + "</Schema>\r\n");
            Output.Append(ResponseWriterBase.Indent + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            FlushResponse(context);
        }

        /// <summary>
        /// odata:type selects the markup. action writes an action, and singleton writes a singleton
        /// only above Version3. Any other value, a missing one, or singleton on older versions
        /// writes an entity set.
        /// </summary>
        public override void ApplySchema(RequestContext context, AttributeItem item)
        {
            if (!started)
            {
                WriteHeader(context);
            }
            string type = item.GetAttrValue("odata:type");
            if (type != null && type.Equals("action"))
            {
                this.WriteAction(context, item);
            }
            else if (type != null && type.Equals("singleton") && this.ProtocolVersion > ResponseWriterBase.Version3)
            {
                WriteEntitySet(context, item, true);
            }
            else
            {
                WriteEntitySet(context, item, false);
            }
        }

        protected internal override void WriteErrorBody(RequestContext context, NamedException error)
        {
            CacheManager host = NullContextFactory.CreateEmptyContext();
            host.GetResponse().Clear();
        }

        private void WriteHeader(RequestContext context)
        {
            // started is set before anything else, so the header is not attempted again even if
            // this attempt fails.
            started = true;
            try
            {
                if (inputItem == null)
                {
                    inputItem = context.GetInputAt();
                }
                // The item stored under the empty name, when present, gets an XML content type.
                if (context.GetItem("") != null)
                {
                    context.GetItem("").SetAttr("Content-Type", "application/xml;charset=utf-8");
                }
                // A missing or empty container name falls back to a fixed default, which is used
                // both as the Schema namespace and in qualified type names.
                if (!(base.ContainerName != null && base.ContainerName.Length > 0))
                {
                    base.ContainerName = "MelmeTroDB";
                }
                if (this.ProtocolVersion >= ResponseWriterBase.Version4)
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                        "<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n" +
                        "  <edmx:DataServices>\r\n" +
                        "    <Schema Namespace=\"" + base.ContainerName + "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n");
                }
                else if (this.ProtocolVersion == ResponseWriterBase.Version3)
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                        "<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n" +
                        "  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" " +
                        "xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n" +
                        "    <Schema Namespace=\"" + base.ContainerName + "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n");
                }
                else
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" +
                        "<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n" +
                        "    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n" +
                        "        <Schema Namespace=\"" + base.ContainerName + "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" " +
                        "xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" " +
                        "xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
                }
            }
            catch (NamedException ex)
            {
                // Failures are passed to ReportError rather than thrown.
                ReportError(context, ex);
            }
        }

        /// <summary>
        /// Returns one Property line. An empty size gives MaxLength Max, and a key column is always
        /// non-nullable, whatever isNullable says. isKey, isNullable and dataType must be non-null,
        /// since they are lowered directly. The checks run in order on the trimmed, lowered type,
        /// so int64 is caught before the int prefix test. For example, INT with key TRUE gives
        /// Edm.Int32 with Nullable false, and datetime2 gives Edm.DateTime before Version4 and
        /// Edm.DateTimeOffset from Version4 on.
        /// </summary>
        private string BuildProperty(string name, string dataType, string size, string isKey, string isNullable)
        {
            string maxLength = StringHelpers2.IsNullOrEmpty(size) ? "Max" : size;
            string nullable = isNullable.ToLower();
            if (isKey.ToLower().Equals("true"))
            {
                nullable = "false";
            }
            string property = "\t<Property Name=\"" + name + "\" Type=\"";
            string type = dataType.ToLower().Trim();
            // From Version4 on, exactly date maps to Edm.Date; other date types fall through to
            // the next branch.
            if (this.ProtocolVersion >= ResponseWriterBase.Version4 && type.Equals("date"))
            {
                property = property + "Edm.Date\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("date") || type.StartsWith("datetime"))
            {
                property += "Edm.DateTime";
                if (this.ProtocolVersion >= ResponseWriterBase.Version4)
                {
                    property += "Offset";
                }
                property = property + "\" Nullable=\"" + nullable + "\"";
            }
            else if (type.Equals("time"))
            {
                // time must match exactly and becomes Edm.TimeOfDay from Version4 on.
                property += "Edm.Time";
                if (this.ProtocolVersion >= ResponseWriterBase.Version4)
                {
                    property += "OfDay";
                }
                property = property + "\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("int64") || type.StartsWith("long"))
            {
                property = property + "Edm.Int64\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("int") || type.StartsWith("integer"))
            {
                property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("double"))
            {
                property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("bool") || type.StartsWith("boolean"))
            {
                property = property + "Edm.Boolean\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("decimal"))
            {
                property = property + "Edm.Decimal\" Nullable=\"" + nullable + "\"";
            }
            else if (type.EndsWith("binary"))
            {
                // Any type ending in binary, such as varbinary, gets Edm.Binary with a length;
                // FixedLength is added only before Version4.
                property = property + "Edm.Binary\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
                if (this.ProtocolVersion < ResponseWriterBase.Version4)
                {
                    property += "FixedLength=\"false\" ";
                }
            }
            else if (type.EndsWith("guid"))
            {
                property = property + "Edm.Guid\" Nullable=\"" + nullable + "\"";
            }
            else
            {
                // Every unrecognized type becomes Edm.String with the MaxLength worked out above.
                property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
                if (this.ProtocolVersion < ResponseWriterBase.Version4)
                {
                    property += "FixedLength=\"false\" ";
                }
            }
            property += "/>\r\n";
            return property;
        }

        /// <summary>
        /// Writes one EntityType and adds its EntitySet or Singleton entry to containerEntries. The
        /// odata:iskey, odata:isnullable, odata:cdatatype and odata:csize lists must each have a
        /// value at every index of odata:cname, since entry i of each describes column i. With no
        /// odata:cname values, nothing is written at all.
        /// </summary>
        private void WriteEntitySet(RequestContext context, AttributeItem item, bool singleton)
        {
            ObjectList columns = item.FindValues("odata:cname", false);
            string table = item.GetAttrValue("odata:table");
            string keys = "";
            string properties = "";
            if (columns == null)
            {
                return;
            }
            // The container entry is named after the table and points at the type qualified by the
            // container name, so table Orders in container Shop refers to Shop.Orders.
            containerEntries = containerEntries + ResponseWriterBase.QuadIndent + "<" + (singleton ? "Singleton" : "EntitySet") +
                " Name=\"" + table + "\" " + (singleton ? "Type" : "EntityType") + "=\"" + base.ContainerName + "." + table + "\" />\r\n";
            for (int i = 0; i < columns.GetCount(); i++)
            {
                // Column names lose their namespace prefix before use.
                string column = StringHelpers2.StripNamespacePrefix((string)columns.PeekAt(i));
                string isKey = (string)item.FindValues("odata:iskey", false).GetAt(i);
                string isNullable = (string)item.FindValues("odata:isnullable", false).GetAt(i);
                string dataType = (string)item.FindValues("odata:cdatatype", false).GetAt(i);
                string size = (string)item.FindValues("odata:csize", false).GetAt(i);
                if (isKey.ToLower().Equals("true"))
                {
                    // Key columns collect as PropertyRef lines inside Key, in column order.
                    keys = keys + ResponseWriterBase.QuintIndent + "<PropertyRef Name=\"" + column + "\" />\r\n";
                }
                properties += BuildProperty(column, dataType, size, isKey, isNullable);
            }
            string entityType = ResponseWriterBase.TripleIndent + "<EntityType Name=\"" + table + "\">\r\n";
            entityType = entityType + ResponseWriterBase.QuadIndent + "<Key>\r\n";
            entityType += keys;
            entityType = entityType + ResponseWriterBase.QuadIndent + "</Key>\r\n";
            entityType += properties;
            entityType = entityType + ResponseWriterBase.TripleIndent + "</EntityType>\r\n";
            Output.Append(entityType);
            // Each entity type is flushed as soon as it is complete.
            FlushResponse(context);
        }

        /// <summary>
        /// Writes one action. Parameters come from the parallel odata:pname, odata:prequired and
        /// odata:pmode lists. Input parameters become string Parameter lines, marked Nullable false
        /// when required is true; output parameters are collected; any other mode is skipped. With
        /// no odata:pname values, nothing is written.
        /// </summary>
        private void WriteAction(RequestContext context, AttributeItem item)
        {
            ObjectList parameterNames = item.FindValues("odata:pname", false);
            string action = item.GetAttrValue("odata:action");
            if (parameterNames == null)
            {
                return;
            }
            ObjectList outputs = new ObjectList();
            TextBuilder parameters = new TextBuilder();
            for (int i = 0; i < parameterNames.GetCount(); i++)
            {
                string name = (string)parameterNames.PeekAt(i);
                string required = (string)item.FindValues("odata:prequired", false).GetAt(i);
                string mode = (string)item.FindValues("odata:pmode", false).GetAt(i);
                if (StringUtil.IsEqual(mode, "input"))
                {
                    parameters.Append(ResponseWriterBase.QuintIndent + "<Parameter Name=\"" + name + "\" Type=\"Edm.String\" ");
                    // Mode In is written only before version 4.
                    if (this.ProtocolVersion < 4d)
                    {
                        parameters.Append("Mode=\"In\" ");
                    }
                    if (required != null && StringUtil.IsEqual(required, "true"))
                    {
                        parameters.Append("Nullable=\"false\" ");
                    }
                    parameters.Append("/>\r\n");
                }
                else if (StringUtil.IsEqual(mode, "output"))
                {
                    outputs.Add(name);
                }
            }
            if (outputs.GetCount() > 0)
            {
                // The outputs form a ComplexType named after the action, so action Calc gives
                // CalcOutput, which is then used as a collection return type.
                TextBuilder complexType = new TextBuilder(ResponseWriterBase.QuadIndent + "<ComplexType Name=\"" + action + "Output\">\r\n");
                for (int i = 0; i < outputs.GetCount(); i++)
                {
                    complexType.Append(ResponseWriterBase.QuintIndent + "<Property Name=\"" + (string)outputs.PeekAt(i) + "\" Type=\"Edm.String\"/>\r\n");
                }
                complexType.Append(ResponseWriterBase.QuadIndent + "</ComplexType>\r\n");
                Output.Append(complexType.ToString());
            }
            // Before version 4, the parameters and return type sit inside the import element in
            // the container. From version 4 on, the container only references the action, and a
            // separate Action element in the schema holds them.
            if (this.ProtocolVersion < 4d)
            {
                containerEntries = containerEntries + ResponseWriterBase.QuadIndent + "<" + this.GetImportElementName() + " Name=\"" + action + "\" ";
                if (outputs.GetCount() > 0)
                {
                    containerEntries = containerEntries + "ReturnType=\"Collection(" + base.ContainerName + "." + action + "Output)\"";
                }
                containerEntries += ">\r\n";
                containerEntries = containerEntries + ResponseWriterBase.QuintIndent + parameters.ToString();
                containerEntries = containerEntries + ResponseWriterBase.QuadIndent + "</" + this.GetImportElementName() + ">\r\n";
            }
            else
            {
                containerEntries = containerEntries + ResponseWriterBase.QuadIndent + "<" + this.GetImportElementName() + " Name=\"" + action +
                    "\" Action=\"" + base.ContainerName + "." + action + "\" />\r\n";
                TextBuilder actionElement = new TextBuilder();
                actionElement.Append(ResponseWriterBase.QuadIndent + "<Action Name=\"" + action + "\" IsBound=\"false\">\r\n");
                actionElement.Append(parameters.ToString());
                if (outputs.GetCount() > 0)
                {
                    actionElement.Append(ResponseWriterBase.QuintIndent + "<ReturnType Type=\"Collection(" + base.ContainerName + "." + action + "Output)\" />\r\n");
                }
                actionElement.Append(ResponseWriterBase.QuadIndent + "</Action>\r\n");
                Output.Append(actionElement.ToString());
            }
        }

        /// <summary>
        /// Set once the header has started; it guards every later header write.
        /// </summary>
        private bool started = false;
        public StreamWrapper Output3 = null;
        private AttributeItem inputItem = null;
        /// <summary>
        /// Entries collected for EntityContainer; only FinishResponse emits them.
        /// </summary>
        private string containerEntries = "";
    }
}
