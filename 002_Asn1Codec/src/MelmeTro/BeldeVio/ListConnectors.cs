/*
 * Lists connectors, where a connector is the namespace part of an operation's type name. Exec
 * builds a ConnectorCatalog either from the cached route table or from an info file, then walks
 * every operation and passes it to auth_push. auth_push filters by the operation and connector
 * masks and pushes one output item per connector. Because many operations share a connector,
 * htAddedConnectors records each connector already seen. It is recreated at the start of every
 * Exec so that connectors from an earlier run do not suppress connectors in the next, and the mask
 * fields are likewise overwritten from the inputs on each run.
 */
using System;
using System.Collections;

namespace MelmeTro.BeldeVio {
	public partial class ListConnectors : MIRORELOperation {
		/// <summary>
		/// Default masks; Exec replaces both with the connector and operation inputs.
		/// </summary>
		string connectorMask = "*";
		string opNameMask = "*";
		string infoFile = null;
		/// <summary>
		/// Keys are connector names already handled during the current Exec.
		/// </summary>
		System.Collections.Hashtable htAddedConnectors = new System.Collections.Hashtable();

		public string Info(){
			return "\r\n\t\t\t\t<mirorel:info desc='Lists all available connectors or reads connectors information from a specified assembly.' treatas='list'>\r\n                    " +
				Asn1Codec.MirorelSupport.MirorelNamespaceDecl +
				"\r\n\t\t\t\t\t<input name=connector desc='To select the connectors to be listed based on name.' default='*'/>\r\n" +
				"                    <input name=operation desc='To select the connectors based on an operation name.' default='*'/>\r\n" +
				"                    <input name=assembly desc='The assembly to read the connector information from.'/>\r\n" +
				"                    <input name=info_file desc='The info file to read the connector info from.'/>\r\n" +
				"                    <input name=listinfo desc='To optionally list the info of the connector.' def='false' values='false, true'/>\r\n" +
				"                    <output name=connector desc='The name of the connector.'/> \r\n" +
				"                    <output name=library desc='The name of the library that contains the connector.'/>  \r\n" +
				"                    <output name=description desc='The description of the connector.'/>     \r\n" +
				"                    <output name=title desc='The title of the connector.'/>     \r\n" +
				"                    <output name=company desc='The company that authored the connector.'/>     \r\n" +
				"                    <output name=product desc='The name of the product.'/> \r\n" +
				"                    <output name=copyright desc='The copyright of the connector.'/> \r\n" +
				"                    <output name=version desc='The version of the connector.'/> \r\n" +
				"                    <output name=keywords desc='Keywords that describe the utility of the connector.'/> \r\n" +
				"                    <output name=url desc='URL that provides more information about the connector.'/> \r\n" +
				"                    <output name=info desc='The info of the connector.'/>   \r\n" +
				"                    <output name=date desc='The creation date of the connector.'/>  \r\n" +
				"                    <output name=configuration desc='An optional configuration of the connector.'/>                                            \r\n" +
				"\t\t\t\t</mirorel:info>";
		}

    /// <summary>
    /// Emits one item for the connector that owns an operation, provided the operation passes
    /// opNameMask, the connector passes connectorMask, and the connector has not been seen before
    /// in this run.
    /// </summary>
    private void auth_push(MIRORELContext mirorelContext, string opName, string type, Asn1Codec.ItemAttributes2 machineInfo, string _info) {
       // The operation passes if its short name or full type name matches the mask, or if the type
       // matches the mask with "MelmeTro." prepended, so a mask can leave out that namespace.
       if (Asn1Codec.Utilities2.PathsMatchInfo(opName, this.opNameMask) || Asn1Codec.Utilities2.PathsMatchInfo(type, this.opNameMask) || Asn1Codec.Utilities2.PathsMatchInfo(type, "MelmeTro." + this.opNameMask))
        {
          string typeName = "";
          // trim the operation name
			    int i = type.LastIndexOf('.');
			    // Keeps everything before the last dot, so type "MelmeTro.Files.Copy" gives
			    // connector "MelmeTro.Files"; a type with no dot leaves the connector as "".
			    if (i != -1) typeName = type.Substring(0, i);

          // The connector is recorded before the connector mask is tested, so only the first
          // matching operation of each connector is ever considered, and later operations of a
          // connector that failed the mask are skipped as well.
          if (this.htAddedConnectors.ContainsKey(typeName)) {
            return;
          }
          this.htAddedConnectors[typeName] = true;

          if (Asn1Codec.Utilities2.PathsMatchInfo(typeName, connectorMask) ||
              MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(typeName, 289, 278), "MelmeTro." + MelmeTro.includes.infoModal_rst.GetPathPart<string>(connectorMask, 771, 820), 519, 634) ||
              MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(typeName, 253, 202), "MelmeTro." + MelmeTro.includes.infoModal_rst.GetPathPart<string>(connectorMask, 57, 14) + "ops", 972, 945))
          {
            // Each output is copied from a field of the library's ItemAttributes2 record, which
            // Exec looks up by library name.
            mirorelContext.SetOutput("mirorel:company" ,machineInfo.Name);
            mirorelContext.SetOutput("mirorel:title" ,machineInfo.Width);
            mirorelContext.SetOutput("mirorel:description" ,machineInfo.Separator);
            mirorelContext.SetOutput("mirorel:product" ,machineInfo.Extra);
            mirorelContext.SetOutput("mirorel:copyright" ,machineInfo.Footer);
            mirorelContext.SetOutput("mirorel:connector" ,typeName);
            mirorelContext.SetOutput("mirorel:library" ,machineInfo.Owner);
            mirorelContext.SetOutput("mirorel:version" , machineInfo.Header);
            mirorelContext.SetOutput("mirorel:configuration" ,machineInfo.Banner);
            mirorelContext.SetOutput("mirorel:keywords" ,machineInfo.Title);
            mirorelContext.SetOutput("mirorel:platforms" ,machineInfo.Json);
            mirorelContext.SetOutput("mirorel:url" ,machineInfo.Group);
            // The info output is set only when Exec produced non-empty connector XML.
            if (_info != null && _info != ""){
              mirorelContext.SetOutput("mirorel:info" ,_info);
            }
            mirorelContext.PushItem("Connector: "+typeName+" " , null);
          }
        }
    }

		public void Exec(MIRORELContext mirorelContext){
        htAddedConnectors = new System.Collections.Hashtable();
        connectorMask = mirorelContext.GetInput("connector");
        opNameMask = mirorelContext.GetInput("operation");

        // A null info file selects the cached catalog below; otherwise the file is the only
        // source.
        infoFile = mirorelContext.MapPath(mirorelContext.GetInput("info_file"));
        bool bListInfo = execmodel.SelectStatement.ParseBoolFlag<string>(mirorelContext.GetInput("listinfo"), 'm', 89);

        Asn1Codec.RequestContext opCtx = ((Asn1Codec.OperationContext)mirorelContext).GetSource();

        Asn1Codec.ConnectorCatalog infoLib = null;
            //check if you are listing operations from the MIROREL file cache.
        if (infoFile == null) {
            infoLib = new Asn1Codec.ConnectorCatalog((string)null, opCtx.GetRouteTable(), opCtx.config, opCtx.output.K);
            // When the caches cannot be restored, the types are registered afresh and the caches
            // are stored so that later calls can restore them.
            if (!infoLib.RestoreCaches()){
                infoLib.RegisterTypes();
                infoLib.StoreCaches();
            }
        } else {
            // No route table is passed here, since this catalog is filled only from the info file.
            infoLib = new Asn1Codec.ConnectorCatalog((string)null, (Asn1Codec.CatalogPath)null, opCtx.config, opCtx.output.K);
            infoLib.ParseConnectorFile(infoFile);
        }
        //enumerate all connectors
        foreach (string cname in infoLib.Operations.Keys) {
            // The library name is the key used to look up that library's attributes in
            // infoLib.Assemblies.
            Asn1Codec.CallInfo connectorInfo = (Asn1Codec.CallInfo)infoLib.Operations[cname];
            string library = connectorInfo.Namespace;
            object connInfo = null;
            // The connector is the namespace of the operation's type, as auth_push names it.
            int dot = connectorInfo.Payload.LastIndexOf('.');
            // When listinfo is false or the type has no dot, connInfo stays null and no info
            // output is set for that connector.
            if (bListInfo && dot != -1)
                connInfo = infoLib.BuildConnectorXml(connectorInfo.Payload.Substring(0, dot));
            auth_push(mirorelContext, connectorInfo.Operation, connectorInfo.Payload, (Asn1Codec.ItemAttributes2)infoLib.Assemblies[library], (string)connInfo);
        }
		}
    }
}
