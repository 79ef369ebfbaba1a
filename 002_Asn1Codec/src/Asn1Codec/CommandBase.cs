/*
 * Provides the shared setup for the query and paged query commands, which are built from the same
 * constructor state. A derived Execute calls LoadOperation to look up an operation registered
 * under the object name. It then calls BindQuery, which fills the engine context with the query,
 * parameters, connection and related objects. BindQuery also writes the HTTP method into the
 * request options and hands those options to the engine. ReadItems then returns whatever the
 * derived command collected.
 */
using MelmeTro;
using System;
using System.Collections;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace Asn1Codec {
	/// <summary>
	/// Common implementation for the query and the paged query commands.
	/// </summary>
	public abstract partial class CommandBase : Asn1Codec.IItemSource {

		#region Fields and constructors

		/// <summary>
		/// The engine that BindQuery fills with context objects, special items, an optional
		/// callback and the request options; derived commands run their work through it.
		/// </summary>
		protected internal MelmeTro.MIRORELEngine engine; // engine
		protected internal SqlFunctions.DbProvider resolver;
		protected internal BaseDataStatement statement; // query
		protected internal Asn1Codec.ApiServerConnectionBase connection; // parent connection
		protected internal DataAccessBase dataAccess; // Data Access Control
		/// <summary>
		/// Set only by LoadOperation. Null means no operation is registered for objectName, and the
		/// derived Execute methods then resolve the object name against the schema instead.
		/// </summary>
		internal MelmeTro.MIRORELOperation operation;
		protected internal LookupMode lookupMode;
		/// <summary>
		/// Set only by the PagedQueryCommand constructor, where it forms part of the shared
		/// semaphore key together with the connection string.
		/// </summary>
		internal string queryId;
		protected internal QueryParameterCollection queryParameters; // query params
		protected internal object objectName; // object id
		protected internal int behavior; // query
		protected internal ObjectHashtable requestOptions; // request options
		protected internal SQLQuery query; // the original quey
		protected internal int httpMethod; // HTTP method flag
		/// <summary>
		/// The slot taken by PagedQueryCommand.Execute through GetLock, which its ReadItems hands
		/// back.
		/// </summary>
		internal int slotIndex;

		public CommandBase(MelmeTro.MIRORELEngine engine, Asn1Codec.ApiServerConnectionBase conn, Asn1Codec.BaseDataStatement statement, SqlFunctions.DbProvider qi,
			SQLQuery query, QueryParameterCollection parameters, int behavior, object objId, int method,
			LookupMode lookupMode, ObjectHashtable reqOptions, Asn1Codec.DataAccessBase dataAccess) {
			this.engine = engine;
			this.connection = conn;
			this.statement = statement;
			this.resolver = qi;
			this.query = query;
			this.queryParameters = parameters;
			this.behavior = behavior;
			this.objectName = objId;
			this.httpMethod = method;
			this.lookupMode = lookupMode;
			this.requestOptions = reqOptions;
			this.dataAccess = dataAccess;
		}

		#endregion

		#region Public Methods

		public abstract void Execute();

		public abstract TypedList<MelmeTro.MIRORELItem> ReadItems();

		public Asn1Codec.ApiServerConnectionBase GetConnection() {
			return this.connection;
		}

		#endregion

		#region Virtual Methods for Derived Classes

		// Looks up the operation registered for the object name.
		// This sets operation
		protected internal void LoadOperation() {
			// Cleared first so that a later run does not keep an operation from an earlier lookup
			// once the name is no longer registered.
			this.operation = null;

			// The lookup happens only when the ConfigReader.G table exists and the key check
			// passes for the object name. The stored value goes through ArrayCopyHelper.Et and is
			// then cast to an operation.
			if (ConfigReader.G != null && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(ConfigReader.G, this.objectName, 639, 576)) {
				this.operation = (MelmeTro.MIRORELOperation)ArrayCopyHelper.Et(ConfigReader.G.Get2((string)this.objectName));
			}
		}


		protected internal void BindQuery(
			EvdeFen.Sql.SQLQuery originalQuery, EvdeFen.Sql.QueryParameterCollection parameters,
			EvdeFen.Sql.SqlParser query, int behavior, ObjectHashtable reqOptions, int httpMethod, Asn1Codec.ResponseCallback responseCallback) {
				// The context is filled before the callback and the input are set. A null
				// originalQuery gives an empty query id.
				this.prepareContext(this.connection, query, parameters, behavior, originalQuery == null ? "" : originalQuery.GetQueryId());

				// QueryCommand passes its fresh ResponseCallback here and later reads items from
				// it. PagedQueryCommand passes null, so the engine's callback is left as it was.
				if (responseCallback != null) {
					this.engine.SetResponseCallBack(responseCallback);
				}

				// Maps the numeric method onto '@x-http-method'; for example, 2 becomes MERGE.
				// reqOptions must not be null, and both Execute methods ensure this before
				// calling.
				switch (httpMethod) {
					case 0:
						reqOptions.Put("@x-http-method", "GET");
						break;
					case 1:
						reqOptions.Put("@x-http-method", "POST");
						break;
					case 2:
						reqOptions.Put("@x-http-method", "MERGE");
						break;
					case 3:
						reqOptions.Put("@x-http-method", "DELETE");
						break;
					case 4:
						reqOptions.Put("@x-http-method", "GETDELETED");
						break;
				}

				// The options reach the engine only after the method entry has been written, so
				// the engine sees that entry.
				this.engine.SetInput((System.Collections.Hashtable)reqOptions);
		}

		private void prepareContext(Asn1Codec.ApiServerConnectionBase conn, EvdeFen.Sql.SqlParser query, EvdeFen.Sql.QueryParameterCollection parameters, int behavior, string queryid) {
			((OperationContext)this.engine.GetContext()).GetSource().output.l = true;
			((OperationContext)this.engine.GetContext()).GetSource().output.t = true;
			// Each object is stored under a fixed name in the engine context. The logger is taken
			// from the connection, so conn must not be null here.
			this.engine.GetContext().SetObject("query", query);
			this.engine.GetContext().SetObject("parameters", parameters);
			this.engine.GetContext().SetObject("behavior", behavior);
			this.engine.GetContext().SetObject("connection", conn);
			this.engine.GetContext().SetObject("queryid", queryid);
			this.engine.GetContext().SetObject("dataaccess", this.dataAccess);
			this.engine.GetContext().SetObject("logger", conn.GetLogger());
			// Replaces the engine's special items with a connection-property accessor and a query
			// item built from the same query, parameters and behavior.
			this.engine.SetSpecialItems(new SpecialItem[] { new Asn1Codec.ConnectionPropertyAccessor(conn), new Asn1Codec.SqlQueryItem(query, parameters, behavior) });
			// The statement is stored only when present; otherwise this call sets no 'statement'
			// entry.
			if (this.statement != null) {
				this.engine.GetContext().SetObject("statement", this.statement);
			}
		}

		/// <summary>
		/// Returns the value of Socket.IOControl, which is the number of bytes written to the
		/// output buffer.
		/// </summary>
		internal static int ControlSocket<T0>(T0 socket, System.Net.Sockets.IOControlCode code, byte[] input, byte[] output, int defaultResult, char key) where T0 : System.Net.Sockets.Socket {
			return socket.IOControl(code, input, output);
		}

		internal sealed class ChecksumState {
			internal uint[] words;
			internal int offset;
			internal byte[] buffer;
			internal uint length;
			internal uint total;
			internal bool isFinal;

			internal ChecksumState() {
			}
		}
		#endregion
	}
}
