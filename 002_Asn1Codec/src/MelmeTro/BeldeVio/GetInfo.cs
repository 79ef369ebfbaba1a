using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Data.Common;
using MelmeTro;
using MelmeTro.AppOps;
using System.Configuration;
using Asn1Codec;

namespace MelmeTro.BeldeVio
{
    public partial class GetInfo : MIRORELOperation
    {
        /// <summary>
        /// The type input sets the output mode, and the mask input becomes nameFilter on every
        /// response path except the cached one.
        /// </summary>
        public void Exec(MIRORELContext context)
        {
            RequestContext request = ((OperationContext)context).GetSource();

            // Summary mode stays for "all", a missing type or any unrecognised value, because only
            // input, output and namespace are matched, ignoring case.
            int itype = OperationInfo.SummaryMode;

            CallInfo call = null;
            object name = context.GetInput("name");            
            // A stored OperationInfo short-circuits every other lookup, so the type and mask
            // inputs are ignored for it.
            if (context.GetObject("info:" + name) != null)
            {
                OperationInfo info = (OperationInfo)context.GetObject("info:" + name);
                info.WriteResponse(request);
                return;
            }
            string strType = context.GetInput("type");
            object assemblyName = context.GetInput("assembly");
            object info_xml = context.GetInput("info_xml");
            // info_file is resolved to a physical path up front, but it is only consulted when
            // neither info_xml nor assembly is given.
            object file = context.MapPath(context.GetInput("info_file"));

            if (string.Equals(strType, "input", StringComparison.OrdinalIgnoreCase))
            {
                itype = OperationInfo.InputMode;
            }
            else if (string.Equals(strType, "output", StringComparison.OrdinalIgnoreCase))
            {
                itype = OperationInfo.OutputMode;
            }
            else if (string.Equals(strType, "namespace", StringComparison.OrdinalIgnoreCase))
            {
                itype = OperationInfo.NamespaceMode;
            }

            bool isresource = false;
            // TryParse leaves isresource false for a missing or non-boolean value, so only the
            // text true, in any case, takes the resource path.
            bool.TryParse(context.GetInput("isresource"), out isresource);
            if (isresource)
            {
                // The resource is looked up in the assembly running this code, using name as the
                // exact manifest resource name.
                Assembly resources = Assembly.GetExecutingAssembly();
                System.IO.StreamReader sr;
                try
                {
                    sr = new System.IO.StreamReader(resources.GetManifestResourceStream((string)name));
                    if (sr is System.IO.StreamReader == false)
                        throw new MIRORELException("getinfo:invalid_resource", "The resource '" + name + "' was not found or it has syntactical errors.");
                    string code = sr.ReadToEnd();
                    sr.Close();
                    ScriptDocument script = new ScriptDocument((string)null);
                    // The resource text is parsed as a script and its root keyword supplies the
                    // info; the type input is not applied on this path, so the info keeps its own
                    // output mode.
                    script.Parse(null, name as string, code, null, null);
                    object rinfo = script.RootKeyWord.GetInfo();
                    ((OperationInfo)rinfo).nameFilter = context.GetInput("mask");
                    ((OperationInfo)rinfo).WriteResponse(request);
                }
                catch (Exception)
                {
                    // Any failure while opening, reading, parsing or casting, including a resource
                    // that does not exist, surfaces as the same invalid_resource error.
                    throw new MIRORELException("getinfo:invalid_resource", "The resource '" + name + "' was not found or it has syntactical errors.");
                }
                return;
            }

            if (((string)name).StartsWith("database://"))
            {
                // The connection string named AppDb must exist and carry a provider name that
                // DbProviderFactories can resolve; otherwise a plain Exception is thrown before
                // any connection opens.
                ConnectionStringSettings css = ConfigurationManager.ConnectionStrings["AppDb"];
                if (css == null || string.IsNullOrEmpty(css.ConnectionString))
                    throw new Exception("No connection string found.");

                DbProviderFactory factory = DbProviderFactories.GetFactory(css.ProviderName);
                if (factory is DbProviderFactory == false)
                    throw new Exception("Unable to load the specified provider.");

                DbConnection conn = factory.CreateConnection();
                conn.ConnectionString = css.ConnectionString;

                DbConnection dbConnection = conn;
                dbConnection.Open();
                try
                {
                    DbCommand cmd = dbConnection.CreateCommand();
                    DbParameter par = cmd.CreateParameter();
                    par.ParameterName = "p1";
                    par.Value = ((string)name).Substring("database://".Length);
                    cmd.Parameters.Add(par);
                    cmd.CommandText = "SELECT * FROM APP_SCRIPTS WHERE name=@p1";

                    DbDataReader dr = cmd.ExecuteReader();
                    if (dr is DbDataReader)
                    {
                        try
                        {
                            while (dr.Read())
                            {
                                ScriptDocument script = new ScriptDocument((string)null);
                                script.Parse(null, name as string, Convert.ToString(dr["script"]), null, null);
                                object rinfo = script.RootKeyWord.GetInfo();
                                ((OperationInfo)rinfo).nameFilter = context.GetInput("mask");
                                ((OperationInfo)rinfo).WriteResponse(request);
                                dbConnection.Close();
                                return;
                            }
                        }
                        finally
                        {
                            dr.Close();
                        }
                    }
                }
                finally
                {
                    dbConnection.Close();
                }
            }

            // An absent or empty info_xml means the info must be looked up; a non-empty value
            // skips every lookup and is loaded directly under the given name.
            if (info_xml == null || (string)info_xml == "")
            {
                // Without an assembly input, the catalog is built from info_file when one is
                // given, otherwise from the request's route table, config and output connection.
                if (assemblyName == null)
                {
                    ConnectorCatalog catalog;
                    if (file is string && (string)file != "")
                    {
                        catalog = new ConnectorCatalog();
                        catalog.ParseConnectorFile((string)file);
                    }
                    else
                    {
                        catalog = new ConnectorCatalog(null, request.GetRouteTable(), request.config, request.output.Connection);

                        // Cached catalog data is reused when RestoreCaches succeeds; otherwise the
                        // types are registered and the caches stored for later requests.
                        if (!catalog.RestoreCaches())
                        {
                            catalog.RegisterTypes();
                            catalog.StoreCaches();
                        }
                    }

                    // The name is replaced by its operation-name form only when ToOperationName
                    // returns a string. The catalog is then tried with the MelmeTro. prefix first
                    // and the bare name second.
                    object testname = Utilities2.ToOperationName((string)name);
                    if (testname is string)
                        name = testname;

                    call = (CallInfo)catalog.Operations["MelmeTro." + name];
                    if (call == null)
                    {
                        call = (CallInfo)catalog.Operations[(string)name];
                    }
                }
                else
                {
                    // The assembly name is lowercased before loading. A resolved type is
                    // instantiated through its parameterless constructor, and its Info method is
                    // invoked to obtain the info XML.
                    AssemblyLoader loader = new AssemblyLoader(((string)assemblyName).ToLower(), request.config);
                    TypeBinding binding = loader.GetTypeInfo((string)name, 1);
                    if (binding != null && binding.clrType != null)
                    {
                        call = new CallInfo();
                        call.Payload = binding.clrType.FullName;
                        call.Operation = Utilities2.ToFormatterName(binding.clrType.FullName, 1);
                        object operation = Activator.CreateInstance(binding.clrType);
                        call.Action = (string)binding.clrType.GetMethod("Info").Invoke(operation, null);
                        // Namespace takes the lowercased file name of the assembly holding the
                        // type, and it becomes the response name further down.
                        call.Namespace = System.IO.Path.GetFileName(binding.clrType.Assembly.Location).ToLower();
                    }
                }
                // When neither the catalog nor the assembly produced a call, name is treated as a
                // script path mapped through the context.
                if (call == null)
                {
                    ScriptDocument sc = null;
                    try
                    {
                        sc = new ScriptDocument(context.MapPath((string)name));
                        sc.OpenScript();
                    }
                    catch (Exception e)
                    {
                        throw new MIRORELException("mirorel:getinfo", "Could not get the Info for the script '" + (string)name + "' because of the following error. " + e.Message);
                    }

                    if (sc != null && sc.RootKeyWord != null)
                    {
                        object scriptinfo = sc.RootKeyWord.GetInfo();
                        // A script whose root keyword yields no OperationInfo still gets a
                        // response: an info named after the file without its extension, flagged to
                        // show usage.
                        if (scriptinfo is OperationInfo == false)
                        {
                            scriptinfo = new OperationInfo(Utilities2.GetFileNameOnly(context.MapPath((string)name)));
                            ((OperationInfo)scriptinfo).showUsage = true;
                        }
                        ((OperationInfo)scriptinfo).outputMode = itype;
                        ((OperationInfo)scriptinfo).nameFilter = context.GetInput("mask");
                        ((OperationInfo)scriptinfo).WriteResponse(request);
                    }
                    else
                    {
                        throw new MIRORELException("getinfo:invalid_script", "The script '" + (string)name + "' was not found or it has syntactical errors.");
                    }
                    return;
                }
                // At this point call is non-null: its namespace names the response and its Action
                // text is the info XML loaded below.
                name = call.Namespace;
                info_xml = call.Action;
            }

            // Reached either with caller-supplied info_xml and the name as given, or with the
            // found call's namespace and action. The mode and mask are applied the same way in
            // both cases.
            OperationInfo ninfo = new OperationInfo((string)name);
            ninfo.outputMode = itype;
            ninfo.nameFilter = context.GetInput("mask");
            ninfo.LoadFromString((string)info_xml);
            ninfo.WriteResponse(request);
        }

        /// <summary>
        /// Returns this operation's own info XML, with InfoNamespaceDecl spliced into the root
        /// element and one output row described per attribute.
        /// </summary>
        public string Info()
        {
            object xml = @"
				<mirorel:info desc='Gets the usage information for an operation.' treatas='list'>" + MirorelSupport.InfoNamespaceDecl + @"
					<input name=name desc='Name of the operation.' required='true'/>
                    <input name=info_xml desc='If info_xml is specified the operation simply generates a feed out of it.' default='' style='multi-line'/>
                    <input name=info_file desc='If info_file (contains info of the entire connector) is specified the named operation is searched and its info is retrieved.'/>
                    <input name=type desc='The type of attributes to list.' default=all value='all, input, output, namespace'/>
                    <input name=mask desc='List only the attributes whose name matches to the specified mask.' default='*'/>
					      <input name=assembly desc='The name of the assembly to probe for the specified operation.'/>
                    <output name=name desc='The name of the input or output attribute.'/>
                    <output name=type desc='The type of the attribute - input or output.'/>
                    <output name=description desc='Brief text describing the attribute.'/>
                    <output name=source desc='An optional profile element from which the input value may be read.'/>
                    <output name=required desc='If the attribute is required or not - only for input attributes.'/>
                    <output name=default desc='The default for an input attribute if specified.'/>
                    <output name=group desc='The group to which an attribute belongs. Useful for grouping a set of input attributes.'/>
                    <output name=value# desc='The values that an attribute will accept. It is specified only for attributes that are an enumeration.'/>
                    <output name=style desc='The preferred display style for an input attribute. This is to help in designing forms based on inputs to the operation.'/>
                    <output name=ns desc='The namespace the output attribute belongs to.'/>
				</mirorel:info>";
            return (string)xml;
        }
    }
}
