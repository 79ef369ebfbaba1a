/*
 * Lists the operations that match a name mask and a connector mask. Exec chooses where the
 * operation descriptions come from. It uses the cached route-table catalog when none of assembly,
 * connector_info and info_file is given, a catalog loaded from the connector_info text or the info
 * file when either is given, and otherwise descriptors read straight from the assembly. Each
 * description, as a CallInfo, goes to mapTest, which applies the masks and pushes one output item
 * per match. The listsource flag is set in Exec before any mapTest call and decides whether
 * mapTest also emits a source line.
 */
using System;

namespace MelmeTro.BeldeVio { 
	public class ListOperations : MIRORELOperation {
		public string Info(){
				return "\r\n\t\t\t\t<mirorel:info desc='Lists the operations available to the engine or in the specified assembly.' treatas='list'>" +
					Asn1Codec.MirorelSupport.MirorelNamespaceDecl +
					"\r\n                    <input name=mask desc='To select the operations listed based on name.' default='*' />\r\n" +
					"                    <input name=connector desc='To select the operations listed based on connector.' default='*' />\r\n" +
					"                    <input name=connector_info desc='The complete info of a connector.' style='multi-line'/>\r\n" +
					"                    <input name=info_file desc='The file from which to read the info.'/>\r\n" +
					"                    <input name=listinfo desc='To optionally list the entire info of the operation.' default='false' value='false, true'/>\r\n" +
					"        \t\t\t\t\t  <output name=mirorel:name desc='The name of the operation.'/>\r\n" +
					"        \t\t\t\t\t  <output name=mirorel:description desc='Brief description of what the operation does.'/>\r\n" +
					"        \t\t\t\t\t  <output name=mirorel:shortName desc='The alias of the operation.'/>\r\n" +
					"                    <output name=mirorel:connector desc='The name of the connector.'/>\r\n" +
					"                    <output name=mirorel:library desc='The library that contains this operation.'/>\r\n" +
					"                    <output name=mirorel:info desc='Info of the operation.'/>\r\n" +
				"\t\t\t\t</mirorel:info>";
		}

		/// <summary>
		/// True when the listsource input is present with any value; mapTest reads it.
		/// </summary>
		bool listsource = false;

		/// <summary>
		/// Pushes one item for method if its type name or short name matches mask and its connector
		/// matches connectorMask.
		/// </summary>
		private void mapTest(MIRORELContext mirorelContext, Asn1Codec.CallInfo method, string mask, string connectorMask){
         string connString = "";
			    // The connector is the type name up to its last dot, as in ListConnectors, so a
			    // payload with no dot gives "".
			    int i = method.Payload.LastIndexOf('.');
			    if (i != -1) connString = method.Payload.Substring(0, i);

                // Both conditions must hold, so a name match alone is not enough when the
                // connector mask rejects the connector.
                if ((Asn1Codec.Utilities2.PathsMatchInfo(method.Payload, mask) || Asn1Codec.Utilities2.PathsMatchInfo(method.Operation, mask)) &&
                    (Asn1Codec.Utilities2.PathsMatchInfo(connString, connectorMask) 
                            || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(connString, 54, 1), "MelmeTro." + MelmeTro.includes.infoModal_rst.GetPathPart<string>(connectorMask, 594, 613), 206, 179) 
                            || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(connString, 390, 433), "MelmeTro." + MelmeTro.includes.infoModal_rst.GetPathPart<string>(connectorMask, 1004, 987) + "ops", 712, 693)
                    ))
                { 
					Asn1Codec.OperationInfo opInfo = new Asn1Codec.OperationInfo(method.Payload);
					// The description and info outputs are derived from the usage text held in
					// Action.
					opInfo.LoadFromString(method.Action);
					mirorelContext.SetOutput("mirorel:name" , method.Payload);
					mirorelContext.SetOutput("mirorel:shortname" , method.Operation);
					mirorelContext.SetOutput("mirorel:description" , opInfo.GetDescription());
					mirorelContext.SetOutput("mirorel:connector" , connString);
					mirorelContext.SetOutput("mirorel:library" , method.Namespace);
					// listinfo is read again from the context on each call, unlike listsource,
					// which Exec reads once.
					if (execmodel.SelectStatement.ParseBoolFlag<string>(mirorelContext.GetInput("listinfo"), '\u00F5', 193))
						mirorelContext.SetOutput("mirorel:info" , Asn1Codec.MirorelSupport.ConvertToText(opInfo));
					if (listsource){
						string source = "";
						// Joins the Owner of every input whose Owner differs from "", each with a
						// leading space, so Owners "a", "", "b" give " a b".
						for (  int j = 0; j < opInfo.inputs.GetCount(); j++){
							string line = ((Asn1Codec.CompileOptions)opInfo.inputs.GetAt(j)).Owner;
							if (Asn1Codec.ColumnOrdinalComparer.IsDifferentText<string, string>(line, "", 551, 586))
								source = source + " " + line;
						}
						mirorelContext.SetOutput("mirorel:source" , source);
					}
					mirorelContext.PushItem("Operation: " + method.Operation, opInfo.GetDescription());
				}
		}

		public void Exec(MIRORELContext mirorelContext){
            Asn1Codec.RequestContext opCtx = ((Asn1Codec.OperationContext)mirorelContext).GetSource();
            string mask = mirorelContext.GetInput("mask");
            string connector = mirorelContext.GetInput("connector");
            string _assembly = mirorelContext.GetInput("assembly");
            string connInfo = mirorelContext.GetInput("connector_info");
            string infoFile = mirorelContext.MapPath(mirorelContext.GetInput("info_file"));
            listsource = mirorelContext.GetInput("listsource") != null;

			// The cached catalog is used only when no alternative source is given; the same cache
			// restore-or-register step as in ListConnectors follows.
			if (_assembly == null && connInfo == null && infoFile == null){
				Asn1Codec.ConnectorCatalog infoLib = new Asn1Codec.ConnectorCatalog((string)null, opCtx.GetRouteTable(), opCtx.config, opCtx.output.K);
				if (!infoLib.RestoreCaches()){
					infoLib.RegisterTypes();
					infoLib.StoreCaches();
				}

				foreach (string cname in infoLib.Operations.Keys) {
					mapTest(mirorelContext, (Asn1Codec.CallInfo)infoLib.Operations[cname], mask, connector);
				}
			} else if (connInfo != null || infoFile != null) {
				Asn1Codec.ConnectorCatalog infoLib = new Asn1Codec.ConnectorCatalog((string)null, (Asn1Codec.CatalogPath)null, opCtx.config, opCtx.output.K);
				// connector_info takes precedence when both it and info_file are given.
				if (connInfo != null){
					//Enumerate the methods of a specific connector that is represented here as an xml collection
					infoLib.LoadFromText(connInfo);
				} else {
					infoLib.ParseConnectorFile(infoFile);
				}

				foreach (string cname in infoLib.Operations.Keys) {
					mapTest(mirorelContext, (Asn1Codec.CallInfo)infoLib.Operations[cname], mask, connector);
				}
			} else {
				// Loads the assembly from its own directory and wraps each descriptor in a new
				// CallInfo, so mapTest treats it like a catalog entry.
				Asn1Codec.AssemblyLoader loader = new Asn1Codec.AssemblyLoader(System.IO.Path.GetDirectoryName(_assembly), opCtx.config);
				Asn1Codec.OperationResult opResult = loader.GetAssembly(_assembly);
				foreach (Asn1Codec.FormatterDescriptor descriptor in opResult.r(1)) {
					Asn1Codec.CallInfo method = new Asn1Codec.CallInfo();
					method.Payload = descriptor.Formatter;
					method.Operation = descriptor.Id;
					method.Action = descriptor.GetUsageText();
					// The library name is the loaded assembly's full name.
					method.Namespace = EvdeFen.Functions.DAYOFYEAR.GetAssemblyFullName<System.Reflection.Assembly>(opResult.a, 926, '\u0395');
					mapTest(mirorelContext, method, mask, connector);
				}
			}
		} 
	} 
} 
