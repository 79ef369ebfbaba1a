/*
 * Builds a Swagger 2.0 JSON description of an OData-style API and writes it to the response
 * stream. Three JsonWriter4 buffers held in dbp are used together: dbp.V holds the root document,
 * dbp.J collects path entries, and dbp.u collects schema definitions. SetResponseHeaders must run
 * first, because it writes the root header fields and opens the J and u objects. WriteEntry is
 * then called once per feed node and adds actions, tables or singletons to J and u.
 * CompleteWriting closes both buffers, embeds them in V, adds the error definitions and security
 * schemes, sends the bytes, and resets all three buffers so the next document starts empty.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class SwaggerWriter : ResponseBase, IResponseWriter
	{
		/// <summary>
		/// OData protocol version that picks the response shapes. At or below Version2, bodies are
		/// wrapped in a "d" object and collections use "results". Otherwise collections sit under
		/// "value". It starts at Version4 and may be replaced in SetResponseHeaders.
		/// </summary>
		protected internal double ODataVersion;

		/// <summary>
		/// Holds the three JsonWriter4 buffers that are shared by every method here.
		/// CompleteWriting embeds dbp.J under "paths" and dbp.u under "definitions" inside dbp.V.
		/// </summary>
		private AeadTransforms.GcmEncryptor.GcmEncryptorMarker dbp;

		/// <summary>
		/// Gives each buffer a fresh JsonWriter4 and sets the version default. No buffer is opened
		/// here; SetResponseHeaders does that.
		/// </summary>
		public SwaggerWriter()
		{
			this.dbp = new AeadTransforms.GcmEncryptor.GcmEncryptorMarker();
			this.ODataVersion = ODataResponseWriter.Version4;
			this.dbp.V = new JsonWriter4();
			this.dbp.J = new JsonWriter4();
			this.dbp.u = new JsonWriter4();
		}

		/// <summary>
		/// Writes every root field that comes before "paths": swagger, info, host, schemes,
		/// basePath, consumes and produces. It leaves V open for CompleteWriting and opens J and u
		/// for WriteEntry. It must run exactly once before any WriteEntry call.
		/// </summary>
		public void SetResponseHeaders(RequestContext context)
		{
			bool flag = context.FindItem("") != null;
			if (flag)
			{
				// The document is always sent as UTF-8 JSON, whatever the OData version.
				context.FindItem("").AG("Content-Type", "application/json;charset=utf-8");
			}
			// A configured odata:defaultversion value replaces the Version4 default. Version4 is
			// also passed to StringUtil.J, so it is the fallback if that value cannot be used.
			bool flag3 = !StringUtil.aR(context.GetCurrentItem().nt("odata:defaultversion", true));
			if (flag3)
			{
				this.ODataVersion = StringUtil.J(context.GetCurrentItem().nt("odata:defaultversion", true), ODataResponseWriter.Version4, StringUtil.ebw);
			}
			// Default title. When the api.rsc info lookup yields a non-empty info:title, that
			// title is put in front, for example "Orders" becomes "Orders Swagger API".
			string tt = "Swagger API";
			try
			{
				// Any failure in this lookup is swallowed, so a missing or broken info source
				// never stops the document; the default title is kept.
				MIRORELContext mirorelContext = new OperationContext(context);
				MIRORELItem[] feed = ((OperationContext)mirorelContext).GetFeed("mirorelGetInfo?name=api.rsc", (MIRORELItem)null);
				bool flag4 = feed != null && feed.Length > 0 && !StringUtil.aR(feed[0].GetAttr("info:title"));
				if (flag4)
				{
					tt = feed[0].GetAttr("info:title") + " " + tt;
				}
			}
			catch (Exception)
			{
			}
			// Opens the root object in V. It stays open until CompleteWriting closes it.
			this.dbp.V.BeginObject().WriteProperty("swagger", "2.0");
			JsonWriter4 info = new JsonWriter4();
			info.BeginObject();
			info.WriteProperty("title", tt);
			info.WriteProperty("version", "1.0.0");
			info.EndObject();
			// The info object is built in its own writer and embedded as finished JSON text. The
			// same pattern is used for paths and definitions.
			this.dbp.V.WritePropertyValue("info", info.ToString(), false);
			// host, schemes and basePath are only written when the ambient context is a WebContext
			// with an HttpRequestWrapper request. Otherwise the document has no host, schemes or
			// basePath.
			object current = ContextHolder.J();
			bool flag5 = current is WebContext;
			if (flag5)
			{
				object request = ((WebContext)current).GetRequest();
				bool flag6 = request is HttpRequestWrapper;
				if (flag6)
				{
					this.dbp.V.WriteProperty("host", (request as HttpRequestWrapper).GetHeader("host"));
					// The scheme is "https" only when the HTTPS server variable matches "ON"
					// through StringUtil.rP; every other value gives "http".
					this.dbp.V.WriteName("schemes").BeginArray().WriteValue(StringUtil.rP((request as HttpRequestWrapper).GetServerVariable("HTTPS"), "ON") ? "https" : "http").EndArray();
					string uri = (request as HttpRequestWrapper).GetRequestUri();
					// basePath is the request URI cut at the position where "$swagger" is found.
					// The cut happens only when that position is greater than zero, so a match at
					// index 0 leaves the URI whole.
					int num = StringUtil.RD(uri).IndexOf("$swagger", StringComparison.Ordinal);
					if (num > 0)
					{
						uri = uri.Substring(0, num);
					}
					// Strips every trailing slash, for example "/svc//" becomes "/svc". If the
					// result is rejected by StringUtil.aR, basePath is left out.
					while (uri != null && uri.EndsWith("/", StringComparison.Ordinal))
					{
						uri = uri.Substring(0, uri.Length - 1);
					}
					bool flag7 = !StringUtil.aR(uri);
					if (flag7)
					{
						this.dbp.V.WriteProperty("basePath", uri);
					}
				}
			}
			// The API is declared JSON-only at the root. The $count and $value paths override
			// "produces" locally with text/plain.
			this.dbp.V.WriteName("consumes").BeginArray().WriteValue("application/json").EndArray();
			this.dbp.V.WriteName("produces").BeginArray().WriteValue("application/json").EndArray();
			// Opens the objects that WriteAction and WriteEntitySet add named entries to.
			// CompleteWriting closes them.
			this.dbp.J.BeginObject();
			this.dbp.u.BeginObject();
		}

		/// <summary>
		/// Dispatches on the node's odata:type. "action" goes to WriteAction, "singleton" goes to
		/// WriteEntitySet with isSingleton true, and "table" goes to WriteEntitySet with false.
		/// Nodes of any other type add nothing.
		/// </summary>
		public void WriteEntry(RequestContext context, FeedElement node)
		{
			string type = node.Y("odata:type");
			bool flag = StringUtil.rP("action", type);
			if (flag)
			{
				this.WriteAction(node);
			}
			else
			{
				bool flag2 = StringUtil.rP("singleton", type);
				if (flag2)
				{
					this.WriteEntitySet(node, true);
				}
				else
				{
					bool flag3 = StringUtil.rP("table", type);
					if (flag3)
					{
						this.WriteEntitySet(node, false);
					}
				}
			}
		}

		/// <summary>
		/// Finishes the document. It requires SetResponseHeaders, and optionally WriteEntry calls,
		/// to have run first, because it closes objects those calls opened.
		/// </summary>
		public void CompleteWriting(RequestContext context)
		{
			this.dbp.J.EndObject();
			// J is closed first so its text is a complete object before it is embedded under
			// "paths".
			this.dbp.V.WritePropertyValue("paths", this.dbp.J.ToString(), false);
			// _Error wraps an "error" property that points to _InError (code and message strings).
			// DefaultErrorResponse refers to _Error, so every operation's default response depends
			// on this definition.
			this.dbp.u.WriteName("_Error").BeginObject().WriteProperty("type", "object").WriteName("properties").BeginObject().WriteName("error").BeginObject()
				.WriteProperty("$ref", "#/definitions/_InError")
				.EndObject()
				.EndObject()
				.EndObject();
			this.dbp.u.WriteName("_InError").BeginObject().WriteProperty("type", "object").WriteName("properties").BeginObject()
				.WriteName("code").BeginObject()
				.WriteProperty("type", "string")
				.EndObject()
				.WriteName("message").BeginObject()
				.WriteProperty("type", "string")
				.EndObject()
				.EndObject()
				.EndObject();
			this.dbp.u.EndObject();
			// Entity schemas written by WriteEntitySet are already in u. The two error definitions
			// are added last, and then u is embedded as a whole.
			this.dbp.V.WritePropertyValue("definitions", this.dbp.u.ToString(), false);
			// The scheme names basic, authtoken_header and authtoken_query must match those
			// AddSecurity references in each operation. Renaming one side alone leaves the
			// references dangling.
			this.dbp.V.WriteName("securityDefinitions").BeginObject();
			this.dbp.V.WriteName("basic").BeginObject()
				.WriteProperty("type", "basic")
				.EndObject();
			this.dbp.V.WriteName("authtoken_header").BeginObject()
				.WriteProperty("type", "apiKey")
				.WriteProperty("in", "header")
				.WriteProperty("name", AuthFieldNames.EvdeFenAuthToken)
				.EndObject();
			this.dbp.V.WriteName("authtoken_query").BeginObject()
				.WriteProperty("type", "apiKey")
				.WriteProperty("in", "query")
				.WriteProperty("name", "@" + AuthFieldNames.AuthToken)
				.EndObject();
			// The first EndObject closes securityDefinitions and the second closes the root object
			// opened in SetResponseHeaders.
			this.dbp.V.EndObject().EndObject();
			// Converts the finished document text to bytes for the response.
			byte[] array = PemEncodingHelper.EncodeWithSpecialCharset(this.dbp.V.ToString());
			this.WriteToResponse(context, array);
			// Resetting the buffers lets this instance produce another document. Before that,
			// SetResponseHeaders must run again to reopen them.
			this.dbp.J.Reset();
			this.dbp.u.Reset();
			this.dbp.V.Reset();
		}

		/// <summary>
		/// Writes no Swagger body for an error. It only acts on the response when the ambient
		/// context is a WebContext; otherwise it does nothing.
		/// </summary>
		public void WriteError(RequestContext context, MIRORELException error)
		{
			object current = ContextHolder.J();
			bool flag = current is WebContext;
			if (flag)
			{
				((WebContext)current).GetResponse().XD();
			}
		}

		/// <summary>
		/// Emits a POST-only path "/" + action. Parameters are split by their odata:pmode. Input
		/// parameters become properties of one JSON body object, and output parameters become
		/// properties of the array items in the 200 response. Parameters with any other mode are
		/// skipped.
		/// </summary>
		private void WriteAction(FeedElement node)
		{
			// Parameter names form the master list. The other odata:p* lists are read by the same
			// index through GetListValue, so they must stay aligned with it.
			object parameterNames = node.nE("odata:pname", false);
			string action = node.Y("odata:action");
			JsonWriter4 writer = new JsonWriter4();
			writer.BeginObject().WriteName("post").BeginObject();
			writer.WriteProperty("summary", node.Y("odata:description"));
			writer.WriteProperty("description", node.Y("odata:description"));
			writer.WriteName("tags").BeginArray().WriteValue(action).EndArray();
			JsonWriter4 inputs = null;
			JsonWriter4 required = null;
			JsonWriter4 outputs = null;
			// With no name list, or an empty one, the operation has no parameters and a 200
			// response without a schema.
			bool flag = parameterNames is ObjectStack2 && (parameterNames as ObjectStack2).GetCount() > 0;
			if (flag)
			{
				for (int i = 0; i < (parameterNames as ObjectStack2).GetCount(); i++)
				{
					string name = (string)(parameterNames as ObjectStack2).ReadAt(i);
					// The required flag is only used for input parameters. Output parameters
					// ignore it.
					bool isRequired = StringUtil.rg(GetListValue(node, "odata:prequired", i), false);
					string description = GetListValue(node, "odata:pdescription", i);
					string mode = GetListValue(node, "odata:pmode", i);
					string defaultValue = GetListValue(node, "odata:pdefault", i);
					// Writers are created lazily, so "parameters" and the response schema appear
					// only when at least one parameter of that mode exists.
					bool flag3 = StringUtil.rP(mode, "input");
					if (flag3)
					{
						bool flag4 = inputs == null;
						if (flag4)
						{
							inputs = new JsonWriter4();
						}
						// Every parameter is typed as a string whatever its real type, and the
						// property object stays open until the optional default is added.
						inputs.WriteName(name).BeginObject().WriteProperty("type", "string").WriteProperty("description", description);
						bool flag5 = isRequired;
						if (flag5)
						{
							bool flag6 = required == null;
							if (flag6)
							{
								required = new JsonWriter4();
							}
							required.WriteValue(name);
						}
						// A default is written only when StringUtil.aR does not reject the value.
						bool flag7 = !StringUtil.aR(defaultValue);
						if (flag7)
						{
							inputs.WriteProperty("default", defaultValue);
						}
						inputs.EndObject();
					}
					else
					{
						// Output parameters get only a type and a description; defaults are never
						// written for them.
						bool flag8 = StringUtil.rP(mode, "output");
						if (flag8)
						{
							bool flag9 = outputs == null;
							if (flag9)
							{
								outputs = new JsonWriter4();
							}
							outputs.WriteName(name).BeginObject().WriteProperty("type", "string").WriteProperty("description", description)
								.EndObject();
						}
					}
				}
			}
			// All inputs are sent as a single body parameter named "body" whose schema lists them.
			// If any input is required, the body parameter itself is marked required as well.
			bool flag10 = inputs != null;
			if (flag10)
			{
				writer.WriteName("parameters").BeginArray().BeginObject().WriteProperty("name", "body").WriteProperty("in", "body");
				bool flag11 = required != null;
				if (flag11)
				{
					writer.WritePropertyValue("required", "true", false);
				}
				writer.WriteName("schema").BeginObject().WriteProperty("type", "object");
				bool flag12 = required != null;
				if (flag12)
				{
					// The required writer holds only the comma-joined name values. The enclosing
					// array brackets are written here around its raw text.
					writer.WriteName("required").BeginArray().WriteRaw(required.ToString()).EndArray();
				}
				writer.WriteName("properties").BeginObject().WriteRaw(inputs.ToString()).EndObject()
					.EndObject()
					.EndObject()
					.EndArray();
			}
			// The 200 response always exists. It has a schema only when outputs were collected,
			// and in that case it is an array of objects.
			writer.WriteName("responses").BeginObject().WriteName("200").BeginObject();
			writer.WriteProperty("description", "The action result");
			bool flag13 = outputs != null;
			if (flag13)
			{
				writer.WriteName("schema").BeginObject().WriteProperty("type", "array").WriteName("items").BeginObject()
					.WriteProperty("type", "object")
					.WriteName("properties")
					.BeginObject();
				writer.WriteRaw(outputs.ToString()).EndObject().EndObject().EndObject();
			}
			// Closes the 200 object, then adds the shared error response as "default" and closes
			// "responses".
			writer.EndObject().WritePropertyValue("default", DefaultErrorResponse, false).EndObject();
			// Security is added inside the "post" object, after responses, so each operation lists
			// the three schemes.
			AddSecurity(writer);
			writer.EndObject().EndObject();
			// A second action with the same odata:action name writes a second "/name" key into the
			// paths object.
			this.dbp.J.WritePropertyValue("/" + action, writer.ToString(), false);
		}

		/// <summary>
		/// Emits a definition named after odata:table plus up to four path keys. "/table" carries
		/// get and post, and also delete and put for a singleton. "/table/$count" is written for
		/// get. For non-singletons with key columns, "/table(keys)" and its
		/// "/{propertyName}/$value" path are added too. The columns, keys and per-column lists are
		/// read by the same index.
		/// </summary>
		private void WriteEntitySet(FeedElement node, bool isSingleton)
		{
			object columns = node.nE("odata:cname", false);
			string table = node.Y("odata:table");
			// Splits odata:methods on commas into the list of verbs. Entries that match no handled
			// verb are ignored.
			string[] methods = StringUtil.g(node.Y("odata:methods"), true, ",", true);
			// Nothing at all is written unless there is at least one column, at least one method
			// and a table name, so no definition or path exists for that entity.
			bool flag = columns is ObjectStack2 && (columns as ObjectStack2).GetCount() > 0 && methods != null && methods.Length > 0 && table != null;
			if (flag)
			{
				TypedStack<string> keyNames = new TypedStack<string>();
				TypedStack<string> keyTypes = new TypedStack<string>();
				JsonWriter4 schema = new JsonWriter4();
				JsonWriter4 required = null;
				schema.BeginObject().WriteProperty("type", "object");
				schema.WriteName("properties").BeginObject();
				// A two-slot buffer reused by every MapDataType call. Slot 0 holds the Swagger
				// type and slot 1 the format, or null.
				string[] typeInfo = new string[2];
				for (int i = 0; i < (columns as ObjectStack2).GetCount(); i++)
				{
					// Column names are taken after their colon, and these stripped names appear in
					// properties, required and key paths.
					string name = Utilities2.GetAfterColon((string)(columns as ObjectStack2).ReadAt(i));
					bool isKey = StringUtil.rg(GetListValue(node, "odata:iskey", i), false);
					bool isNullable = StringUtil.rg(GetListValue(node, "odata:isnullable", i), true);
					string dataType = GetListValue(node, "odata:cdatatype", i);
					int size = StringUtil.rW(GetListValue(node, "odata:csize", i), -1);
					string description = GetListValue(node, "odata:cdescription", i);
					schema.WriteName(name).BeginObject();
					schema.WriteProperty("description", description);
					MapDataType(dataType, typeInfo);
					schema.WriteProperty("type", typeInfo[0]);
					bool flag4 = typeInfo[1] != null;
					if (flag4)
					{
						schema.WriteProperty("format", typeInfo[1]);
					}
					// -1 is the fallback size, so maxLength appears only when a size of zero or
					// more is given.
					bool flag5 = size > -1;
					if (flag5)
					{
						schema.WritePropertyValue("maxLength", StringUtil.RG(size), false);
					}
					// Key columns are always required even when marked nullable. Non-nullable
					// columns are required too.
					bool flag6 = !isNullable || isKey;
					if (flag6)
					{
						bool flag7 = required == null;
						if (flag7)
						{
							required = new JsonWriter4();
							required.BeginArray();
						}
						// Unlike in WriteAction, this writer opens its own array, so it is
						// embedded below without extra brackets.
						required.WriteValue(name);
					}
					schema.EndObject();
					// Keys are recorded in column order. That order sets the key parameter order
					// and the order of segments in keyPath.
					bool flag8 = isKey;
					if (flag8)
					{
						keyNames.Add(name);
						keyTypes.Add(dataType);
					}
				}
				schema.EndObject();
				bool flag9 = required != null;
				if (flag9)
				{
					required.EndArray();
					schema.WriteName("required").WriteRaw(required.ToString());
				}
				schema.EndObject();
				// The definition is named after the table, which every "#/definitions/" + table
				// reference below relies on.
				this.dbp.u.WritePropertyValue(table, schema.ToString(), false);
				JsonWriter4 paths = new JsonWriter4();
				paths.BeginObject();
				// One pass over the methods fills the "/table" object. Collection get and post are
				// always allowed. Delete and put on the bare path are only written for singletons,
				// since tables address single rows through keyPath.
				for (int i = 0; i < methods.Length; i++)
				{
					bool flag10 = StringUtil.rP(methods[i], "get");
					if (flag10)
					{
						paths.WriteName("get").BeginObject();
						paths.WriteProperty("summary", "Return " + table);
						paths.WriteProperty("description", "Returns records from the " + table + " entity that match the specified query parameters.  All records will be returned when no parameters are specified.");
						paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
						paths.WriteProperty("operationId", "getAll" + table);
						paths.WriteName("parameters").BeginArray();
						paths.BeginObject().WriteProperty("name", "$select").WriteProperty("in", "query").WriteProperty("type", "string")
							.WriteProperty("description", "A comma-separated list of properties to include in the results. When this field is left empty, all properties will be returned.")
							.EndObject();
						paths.BeginObject().WriteProperty("name", "$orderby").WriteProperty("in", "query").WriteProperty("type", "string")
							.WriteProperty("description", "Order the results by this property in ascending or descending order.  Example for ascending: 'Name ASC' Example for descending: 'Name DESC'")
							.EndObject();
						paths.BeginObject().WriteProperty("name", "$top").WriteProperty("in", "query").WriteProperty("type", "integer")
							.WriteProperty("description", "The number of results to return.")
							.EndObject();
						paths.BeginObject().WriteProperty("name", "$skip").WriteProperty("in", "query").WriteProperty("type", "integer")
							.WriteProperty("description", "This is the offset of results to skip when returning results.")
							.EndObject();
						paths.BeginObject().WriteProperty("name", "$count").WriteProperty("in", "query").WriteProperty("type", "boolean")
							.WriteProperty("description", "When set, the results will return a count of results and not the actual results.")
							.EndObject();
						paths.BeginObject().WriteProperty("name", "$filter").WriteProperty("in", "query").WriteProperty("type", "string")
							.WriteProperty("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'")
							.EndObject();
						paths.EndArray();
						paths.WriteName("responses").BeginObject();
						paths.WriteName("200").BeginObject();
						paths.WriteProperty("description", table + " response");
						paths.WriteName("schema").BeginObject();
						paths.WriteProperty("type", "object").WriteName("properties").BeginObject();
						// For Version2 and below, the array sits at d.results. Otherwise it sits
						// under a top-level "value".
						bool flag11 = this.ODataVersion <= ODataResponseWriter.Version2;
						if (flag11)
						{
							paths.WriteName("d").BeginObject().WriteProperty("type", "object").WriteName("properties").BeginObject().WriteName("results");
						}
						else
						{
							paths.WriteName("value");
						}
						paths.BeginObject().WriteProperty("type", "array").WriteName("items").BeginObject()
							.WriteProperty("$ref", "#/definitions/" + table)
							.EndObject()
							.EndObject();
						// Closes the extra "d" and its properties object, which are opened only in
						// the Version2 layout, so nesting stays balanced.
						bool flag12 = this.ODataVersion <= ODataResponseWriter.Version2;
						if (flag12)
						{
							paths.EndObject().EndObject();
						}
						paths.EndObject().EndObject().EndObject();
						// Written after the 200 object is closed, so the default error sits beside
						// "200" inside responses.
						paths.WritePropertyValue("default", DefaultErrorResponse, false);
						paths.EndObject();
						AddSecurity(paths);
						paths.EndObject();
					}
					else
					{
						bool flag13 = StringUtil.rP(methods[i], "post");
						if (flag13)
						{
							paths.WriteName("post").BeginObject();
							paths.WriteProperty("summary", "Create " + table);
							paths.WriteProperty("description", "Creates a new " + table + " object with the specified parameters.");
							paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
							paths.WriteProperty("operationId", "create" + table);
							paths.WriteName("parameters").BeginArray().BeginObject();
							paths.WriteProperty("name", table).WriteProperty("in", "body").WritePropertyValue("required", "true", false)
								.WriteProperty("description", "The " + table + " entity to post");
							paths.WriteName("schema").BeginObject().WriteProperty("$ref", "#/definitions/" + table)
								.EndObject();
							paths.EndObject().EndArray();
							paths.WriteName("responses").BeginObject();
							paths.WriteName("201").BeginObject();
							paths.WriteProperty("description", table + " created");
							paths.WriteName("schema").BeginObject();
							bool flag14 = this.ODataVersion <= ODataResponseWriter.Version2;
							if (flag14)
							{
								paths.WriteProperty("type", "object").WriteName("properties").BeginObject().WriteName("d").BeginObject();
							}
							paths.WriteProperty("$ref", "#/definitions/" + table);
							bool flag15 = this.ODataVersion <= ODataResponseWriter.Version2;
							if (flag15)
							{
								paths.EndObject().EndObject();
							}
							paths.EndObject().EndObject();
							paths.WritePropertyValue("default", DefaultErrorResponse, false);
							paths.EndObject();
							AddSecurity(paths);
							paths.EndObject();
						}
						else
						{
							// A singleton has no key, so delete and put go on the bare "/table"
							// path with no parameters.
							bool flag16 = isSingleton && StringUtil.rP(methods[i], "delete");
							if (flag16)
							{
								paths.WriteName("delete").BeginObject();
								paths.WriteProperty("summary", "Delete " + table);
								paths.WriteProperty("description", "Deletes the specified " + table + " object.");
								paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
								paths.WriteProperty("operationId", "delete" + table);
								paths.WriteName("parameters").BeginArray().EndArray();
								paths.WriteName("responses").BeginObject();
								paths.WriteName("204").BeginObject().WriteProperty("description", table + " deleted").EndObject();
								paths.WritePropertyValue("default", DefaultErrorResponse, false);
								paths.EndObject();
								AddSecurity(paths);
								paths.EndObject();
							}
							else
							{
								bool flag17 = isSingleton && StringUtil.rP(methods[i], "put");
								if (flag17)
								{
									paths.WriteName("put").BeginObject();
									paths.WriteProperty("summary", "Update " + table);
									paths.WriteProperty("description", "Updates the specified " + table + " object.");
									paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
									paths.WriteProperty("operationId", "update" + table);
									paths.WriteName("parameters").BeginArray();
									paths.BeginObject().WriteProperty("name", table).WriteProperty("in", "body").WritePropertyValue("required", "true", false)
										.WriteProperty("description", "The " + table + " entity to update.");
									paths.WriteName("schema").BeginObject().WriteProperty("$ref", "#/definitions/" + table)
										.EndObject()
										.EndObject();
									paths.EndArray();
									paths.WriteName("responses").BeginObject();
									paths.WriteName("204").BeginObject().WriteProperty("description", table + " updated").EndObject();
									paths.WritePropertyValue("default", DefaultErrorResponse, false);
									paths.EndObject();
									AddSecurity(paths);
									paths.EndObject();
								}
							}
						}
					}
				}
				paths.EndObject();
				this.dbp.J.WritePropertyValue("/" + table, paths.ToString(), false);
				// The count path is written once per "get" entry in methods. paths is reset and
				// reused, which is safe because "/table" was already copied into J.
				for (int i = 0; i < methods.Length; i++)
				{
					bool flag18 = StringUtil.rP(methods[i], "get");
					if (flag18)
					{
						// Reset clears the previous path text before this new operation object is
						// built.
						paths.Reset().BeginObject().WriteName("get").BeginObject();
						paths.WriteProperty("summary", "Return count of " + table);
						paths.WriteProperty("description", "Returns count of records from the " + table + " entity that match the specified query parameters.  All count will be returned when no parameters are specified.");
						paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
						paths.WriteProperty("operationId", "get" + table + "Count");
						paths.WriteName("parameters").BeginArray();
						paths.BeginObject().WriteProperty("name", "$filter").WriteProperty("in", "query").WriteProperty("type", "string")
							.WriteProperty("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'")
							.EndObject();
						paths.EndArray();
						paths.WriteName("produces").BeginArray().WriteValue("text/plain; charset=utf-8").EndArray();
						paths.WriteName("responses").BeginObject();
						paths.WriteName("200").BeginObject();
						paths.WriteProperty("description", "The count");
						paths.WriteName("schema").BeginObject().WriteProperty("type", "string").WriteProperty("format", "int32").EndObject()
							.EndObject();
						paths.WritePropertyValue("default", DefaultErrorResponse, false);
						paths.EndObject();
						AddSecurity(paths);
						paths.EndObject();
						paths.EndObject();
						this.dbp.J.WritePropertyValue("/" + table + "/$count", paths.ToString(), false);
					}
				}
				// Key paths are skipped for singletons and for tables with no key column.
				bool flag19 = !isSingleton && keyNames.GetCount() > 0;
				if (flag19)
				{
					// Builds the OData key segment. One key ID gives "/T('{ID}')". Two keys A and
					// B give "/T(A='{A}',B='{B}')". Each step appends a trailing comma, and the
					// Substring below drops the last one.
					string keyPath = "/" + table + "(";
					JsonWriter4 keyParameters = new JsonWriter4();
					for (int i = 0; i < keyNames.GetCount(); i++)
					{
						string keyName = keyNames.ReadAt(i);
						keyParameters.BeginObject();
						keyParameters.WriteProperty("name", keyName).WriteProperty("in", "path").WriteProperty("description", "The key " + keyName).WritePropertyValue("required", "true", false);
						MapDataType(keyTypes.ReadAt(i), typeInfo);
						keyParameters.WriteProperty("type", typeInfo[0]);
						bool flag20 = typeInfo[1] != null;
						if (flag20)
						{
							keyParameters.WriteProperty("format", typeInfo[1]);
						}
						keyParameters.EndObject();
						// The name= prefix is only needed to tell apart multiple keys; a single
						// key is written positionally.
						bool flag21 = keyNames.GetCount() > 1;
						if (flag21)
						{
							keyPath = keyPath + keyName + "=";
						}
						keyPath = keyPath + "'{" + keyName + "}',";
					}
					// keyNames is non-empty here, so there is always one trailing comma to remove.
					keyPath = keyPath.Substring(0, keyPath.Length - 1) + ")";
					// paths is reused for the key path object, and keyParameters is shared by its
					// get, delete and put operations.
					paths.Reset().BeginObject();
					for (int i = 0; i < methods.Length; i++)
					{
						bool flag22 = StringUtil.rP(methods[i], "get");
						if (flag22)
						{
							paths.WriteName("get").BeginObject();
							paths.WriteProperty("summary", "Return a single " + table);
							paths.WriteProperty("description", "Returns a single " + table + " object using the specified key.");
							paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
							paths.WriteProperty("operationId", "get" + table);
							paths.WriteName("parameters").BeginArray();
							// keyParameters holds comma-joined parameter objects without brackets.
							// They are inserted raw inside this array, before $select.
							paths.WriteRaw(keyParameters.ToString());
							paths.BeginObject().WriteProperty("name", "$select").WriteProperty("in", "query").WriteProperty("type", "string")
								.WriteProperty("description", "Select structural property")
								.EndObject();
							paths.EndArray();
							paths.WriteName("responses").BeginObject();
							paths.WriteName("200").BeginObject();
							paths.WriteProperty("description", table + " response");
							paths.WriteName("schema").BeginObject();
							// A Version2 single-entity response wraps the $ref in a "d" property;
							// newer versions return the entity directly.
							bool flag23 = this.ODataVersion <= ODataResponseWriter.Version2;
							if (flag23)
							{
								paths.WriteProperty("type", "object").WriteName("properties").BeginObject().WriteName("d").BeginObject();
							}
							paths.WriteProperty("$ref", "#/definitions/" + table);
							bool flag24 = this.ODataVersion <= ODataResponseWriter.Version2;
							if (flag24)
							{
								paths.EndObject().EndObject();
							}
							paths.EndObject().EndObject();
							paths.WritePropertyValue("default", DefaultErrorResponse, false);
							paths.EndObject();
							AddSecurity(paths);
							paths.EndObject();
						}
						else
						{
							bool flag25 = StringUtil.rP(methods[i], "delete");
							if (flag25)
							{
								paths.WriteName("delete").BeginObject();
								paths.WriteProperty("summary", "Delete " + table);
								paths.WriteProperty("description", "Deletes the specified " + table + " object.");
								paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
								paths.WriteProperty("operationId", "delete" + table);
								paths.WriteName("parameters").BeginArray();
								paths.WriteRaw(keyParameters.ToString());
								paths.EndArray();
								paths.WriteName("responses").BeginObject();
								paths.WriteName("204").BeginObject().WriteProperty("description", table + " deleted").EndObject();
								paths.WritePropertyValue("default", DefaultErrorResponse, false);
								paths.EndObject();
								AddSecurity(paths);
								paths.EndObject();
							}
							else
							{
								bool flag26 = StringUtil.rP(methods[i], "put");
								if (flag26)
								{
									paths.WriteName("put").BeginObject();
									paths.WriteProperty("summary", "Update " + table);
									paths.WriteProperty("description", "Updates the specified " + table + " object.");
									paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
									paths.WriteProperty("operationId", "update" + table);
									paths.WriteName("parameters").BeginArray();
									paths.WriteRaw(keyParameters.ToString());
									paths.BeginObject().WriteProperty("name", table).WriteProperty("in", "body").WritePropertyValue("required", "true", false)
										.WriteProperty("description", "The " + table + " entity to update.");
									paths.WriteName("schema").BeginObject().WriteProperty("$ref", "#/definitions/" + table)
										.EndObject()
										.EndObject();
									paths.EndArray();
									paths.WriteName("responses").BeginObject();
									paths.WriteName("200").BeginObject();
									paths.WriteProperty("description", "EntitySet " + table);
									paths.WriteName("schema").BeginObject();
									bool flag27 = this.ODataVersion <= ODataResponseWriter.Version2;
									if (flag27)
									{
										paths.WriteProperty("type", "object").WriteName("properties").BeginObject().WriteName("d").BeginObject();
									}
									paths.WriteProperty("$ref", "#/definitions/" + table);
									bool flag28 = this.ODataVersion <= ODataResponseWriter.Version2;
									if (flag28)
									{
										paths.EndObject().EndObject();
									}
									paths.EndObject().EndObject();
									// put on a key path has two responses: 200 returns the entity
									// and 204 returns none.
									paths.WriteName("204").BeginObject().WriteProperty("description", table + " updated").EndObject();
									paths.WritePropertyValue("default", DefaultErrorResponse, false);
									paths.EndObject();
									AddSecurity(paths);
									paths.EndObject();
								}
							}
						}
					}
					paths.EndObject();
					this.dbp.J.WritePropertyValue(keyPath, paths.ToString(), false);
					// The property value path hangs off keyPath. It is written for each "get"
					// entry and repeats the key parameters plus a required propertyName.
					for (int i = 0; i < methods.Length; i++)
					{
						bool flag29 = StringUtil.rP(methods[i], "get");
						if (flag29)
						{
							paths.Reset().BeginObject().WriteName("get").BeginObject();
							paths.WriteProperty("summary", "Return specified property value of specified " + table);
							paths.WriteProperty("description", "Returns property value of " + table + " object using the specified key and property name.");
							paths.WriteName("tags").BeginArray().WriteValue(table).EndArray();
							paths.WriteProperty("operationId", "get" + table + "Property");
							paths.WriteName("parameters").BeginArray();
							paths.WriteRaw(keyParameters.ToString());
							paths.BeginObject().WriteProperty("name", "propertyName").WriteProperty("in", "path").WriteProperty("type", "string")
								.WriteProperty("description", "The property name")
								.WritePropertyValue("required", "true", false)
								.EndObject();
							paths.EndArray();
							paths.WriteName("produces").BeginArray().WriteValue("text/plain; charset=utf-8").EndArray();
							paths.WriteName("responses").BeginObject();
							paths.WriteName("200").BeginObject();
							paths.WriteProperty("description", "The property value");
							paths.WriteName("schema").BeginObject().WriteProperty("type", "string").EndObject()
								.EndObject();
							paths.WritePropertyValue("default", DefaultErrorResponse, false);
							paths.EndObject();
							AddSecurity(paths);
							paths.EndObject();
							paths.EndObject();
							// Produces paths such as "/T('{ID}')/{propertyName}/$value", with
							// text/plain declared for the raw value.
							this.dbp.J.WritePropertyValue(keyPath + "/{propertyName}/$value", paths.ToString(), false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends the document bytes. Nothing is written when context.source is not an OutputStream.
		/// </summary>
		private void WriteToResponse(RequestContext context, byte[] data)
		{
			try
			{
				object stream = context.source;
				bool flag = stream is OutputStream;
				if (flag)
				{
					// Empty or null data skips the write call, but X is still called on the
					// stream.
					bool flag2 = data != null && data.Length > 0;
					if (flag2)
					{
						((OutputStream)stream).u(data);
					}
					((OutputStream)stream).X();
				}
			}
			catch (Exception ex)
			{
				// Any write failure is rethrown as a MIRORELException with code
				// mirorel:swagger_definition and the inner exception text.
				throw new MIRORELException("mirorel:swagger_definition", "Unable to write an Swagger definition to the response stream. The write failed because of the following error. " + MimeCodecException.GetExceptionText(ex));
			}
		}

		/// <summary>
		/// Adds a "security" array with the three schemes declared in CompleteWriting, each with an
		/// empty scope list. Callers place it inside an operation object after its responses.
		/// </summary>
		private static void AddSecurity(JsonWriter4 writer)
		{
			writer.WriteName("security").BeginArray();
			writer.BeginObject().WriteName("basic").BeginArray().EndArray()
				.EndObject();
			writer.BeginObject().WriteName("authtoken_header").BeginArray().EndArray()
				.EndObject();
			writer.BeginObject().WriteName("authtoken_query").BeginArray().EndArray()
				.EndObject();
			writer.EndArray();
		}

		/// <summary>
		/// Returns item index of the list stored under name as a string. It returns null when the
		/// node is null, when StringUtil.aR rejects the name, when the index is negative, when the
		/// value is not an ObjectStack2, when the index is past its end, or when the item is null.
		/// Any exception is swallowed and also gives null, so callers fall back to defaults instead
		/// of failing.
		/// </summary>
		private static string GetListValue(FeedElement node, string name, int index)
		{
			try
			{
				bool flag = node == null || StringUtil.aR(name) || index < 0;
				if (!flag)
				{
					object values = node.nE(name, false);
					bool flag2 = values is ObjectStack2 && index < (values as ObjectStack2).GetCount();
					if (flag2)
					{
						object item = (values as ObjectStack2).GetAt(index);
						bool flag3 = item != null;
						if (flag3)
						{
							return Convert.ToString(item);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Maps a column data type onto a Swagger type and format and writes them into typeInfo[0]
		/// and typeInfo[1]. For example, "long" gives integer with int64, "decimal" gives number
		/// with no format, and an unmatched type gives string with no format.
		/// </summary>
		private static void MapDataType(string dataType, string[] typeInfo)
		{
			string type = "string";
			string format = null;
			bool flag = StringUtil.rP(dataType, "int");
			if (flag)
			{
				type = "integer";
				format = "int32";
			}
			else
			{
				bool flag2 = StringUtil.rP(dataType, "long");
				if (flag2)
				{
					type = "integer";
					format = "int64";
				}
				else
				{
					bool flag3 = StringUtil.rP(dataType, "double");
					if (flag3)
					{
						type = "number";
						format = "double";
					}
					else
					{
						bool flag4 = StringUtil.rP(dataType, "boolean") || StringUtil.rP(dataType, "bool");
						if (flag4)
						{
							type = "boolean";
						}
						else
						{
							bool flag5 = StringUtil.rP(dataType, "decimal");
							if (flag5)
							{
								type = "number";
							}
							else
							{
								// Date types keep the string type and only set a format: "date" or
								// "date-time".
								bool flag6 = StringUtil.rP(dataType, "date");
								if (flag6)
								{
									format = "date";
								}
								else
								{
									bool flag7 = StringUtil.rP(dataType, "datetime");
									if (flag7)
									{
										format = "date-time";
									}
								}
							}
						}
					}
				}
			}
			// Both slots are always overwritten, so a null format from this call never leaves the
			// previous column's format behind.
			typeInfo[0] = type;
			typeInfo[1] = format;
		}

		/// <summary>
		/// The shared "default" response object for all operations. It refers to the _Error
		/// definition written in CompleteWriting.
		/// </summary>
		private static string DefaultErrorResponse = "{\"description\":\"Unexpected error\",\"schema\":{\"$ref\":\"#/definitions/_Error\"}}";
	}
}
