/*
 * Implements an ADO.NET command and command builder for a MySQL provider that sits on an internal
 * statement engine. A command holds its text, type, timeout, transaction and parameters; each
 * execution checks and opens the connection, has the connection create a statement, converts the
 * parameters into engine query parameters and runs the statement, wrapping any failure in an error
 * with code 500. Readers are wired so that each result-set change copies output values back into
 * the parameters, and under CloseConnection, closing the reader releases the statement and closes
 * the connection. Parsed SQL is cached per command, keyed by lowercased text, and the Begin/End
 * methods run the synchronous paths through delegate BeginInvoke, with one shared flag allowing a
 * single pending call. The builder takes its identifier quotes from configuration, names
 * parameters "@p" plus an ordinal and derives procedure parameters from connection schema.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using SqlFunctions;

namespace System.Data.CData.MySQL {
	[Designer("System.Data.CData.MySQL.MySQLCommandDesigner, System.Data.CData.MySQL.Designer, Version=17.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	public class MySQLCommand : global::EvdeFen.ADO.ADOCommandImpl, IDbCommand, IDisposable, ICloneable
	{
		/// <summary>
		/// Delegate shapes that let ExecuteNonQuery and ExecuteReader run asynchronously through
		/// BeginInvoke and EndInvoke; the instance is kept in a field so the matching End call can
		/// reach it.
		/// </summary>
		private delegate int NonQueryEventHandler (CommandBehavior behavior);
		private delegate MySQLDataReader ReaderQueryEventHandler (CommandBehavior behavior);

		private MySQLConnection providermysqljConnection;
		/// <summary>
		/// Statement of the most recent execution. It is overwritten on each run and released by
		/// OnDataReaderClosed.
		/// </summary>
		private global::Asn1Codec.BaseDataStatement _adoStatement;
		private MySQLCommand.NonQueryEventHandler _nonQueryEvent;
		private MySQLCommand.ReaderQueryEventHandler _readerQueryEvent;

		/// <summary>
		/// Parse cache shared by the CommandText setter and sqlparse, keyed by lowercased SQL text.
		/// </summary>
		private TypedHashtable<string, global::EvdeFen.Sql.SqlParser> _sqlParsers;

		[DefaultValue("CData ADO.NET Provider for MySQL 2017J - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutMySQLConnectionTypeEditor), typeof(Drawing.Design.UITypeEditor))]
		public string About {
			get {
				return "CData ADO.NET Provider for MySQL 2017J [Build 6656]";
			}
			// The setter discards the value, so the getter always returns the same fixed text.
			set {
			}
		}

		#region ADONet COmmand Methods
		public MySQLCommand ()
			: this (null, null)
		{
		}

		public MySQLCommand (string commandText)
			: this (commandText, null)
		{
		}

		/// <summary>
		/// Copies settings and shares the same connection and transaction objects, but clones each
		/// parameter so the new command's collection can change without touching the source.
		/// </summary>
		public MySQLCommand (MySQLCommand cmd)
			: this (cmd.CommandText, cmd.Connection)
		{
			this.CommandTimeout = cmd.CommandTimeout;
			this.CommandType = cmd.CommandType;
			this.DesignTimeVisible = cmd.DesignTimeVisible;
			this.Transaction = cmd.Transaction;
			this.UpdatedRowSource = cmd.UpdatedRowSource;
			
			foreach (MySQLParameter p in cmd.Parameters) {
				this.Parameters.Add ((MySQLParameter)p.Clone ());
			}
		}

		public MySQLCommand (string commandText, MySQLConnection connection)
			: this (commandText, connection, null)
		{
		}
		
		/// <summary>
		/// These initializers run before any constructor body, so the parameter collection and
		/// defaults (60-second timeout, Text type) exist before the main constructor assigns its
		/// properties.
		/// </summary>
		internal UpdateRowSource updatedRowSource = System.Data.UpdateRowSource.None;
		MySQLTransaction transaction = null;
		MySQLParameterCollection parameters = new MySQLParameterCollection ();
		private bool _designTimeVisible = true;
		private string _commandText = "";
		private int _commandTimeout = 60;
		private int _commandType = (int)CommandType.Text;
		private object SyncObject = new object ();
		private bool _pendingAsyncRequest = false; 

		public MySQLCommand (string commandText, MySQLConnection connection, MySQLTransaction transaction) : base ()
		{
			// Must be created before CommandText is assigned below, because the setter reads and
			// writes this cache.
			this._sqlParsers = new TypedHashtable<string, global::EvdeFen.Sql.SqlParser> ();
			this.Connection = connection;
			this.CommandText = commandText;
			this.Transaction = transaction;
		}

		public override string CommandText
		{
			get { return this._commandText; }
			set
			{
				// Null or empty text is stored without parsing. Otherwise texts that differ only
				// in case share one entry: "SELECT 1" and "select 1" both map to key "select 1",
				// and only the first one set is parsed.
				if (!string.IsNullOrEmpty (value))
				{
					string key = value.ToLower ();
					if (!this._sqlParsers.ContainsKey (key))
					{
						this._sqlParsers.Replace (key, global::EvdeFen.Sql.SqlParser.Parse (value));
					}
				}

				this._commandText = value;
			}
		}

		protected override DbConnection DbConnection
		{
			get { return providermysqljConnection; }
			set
			{
				// The cast means that assigning a DbConnection of another provider type throws
				// InvalidCastException here.
				providermysqljConnection = (MySQLConnection)value;
				UpdateConnection ();
			}
		}

		public MySQLConnection Connection
		{
			get { return providermysqljConnection; }
			set
			{
				providermysqljConnection = value;
				UpdateConnection ();
			}
		}

		public override int CommandTimeout
		{
			get { return this._commandTimeout; }
			set { this._commandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return (CommandType)this._commandType; }
			set { this._commandType = (int)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return this.Parameters; }
		}

		public MySQLParameterCollection Parameters
		{
			get { return this.parameters; }
		}

		[DesignOnly (true)]
		[DefaultValue (true)]
		[Browsable (false)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override bool DesignTimeVisible
		{
			get { return _designTimeVisible; }
			set { _designTimeVisible = value; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return this.Transaction; }
			set { this.Transaction = (MySQLTransaction)value; }
		}

		public MySQLTransaction Transaction
		{
			get { return transaction; }
			set { transaction = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return this.updatedRowSource; }
			set { this.updatedRowSource = value; }
		}

		public override void Cancel ()
		{
		}

		protected override DbParameter CreateDbParameter ()
		{
			return new MySQLParameter ();
		}

		public MySQLParameter CreateParameter ()
		{
			return new MySQLParameter ();
		}

		public override int ExecuteNonQuery ()
		{
			return this.ExecuteNonQuery (CommandBehavior.Default);
		}

		/// <summary>
		/// Returns the first column of the first row, or null (not DBNull) when there are no rows.
		/// The reader is disposed before returning.
		/// </summary>
		public override object ExecuteScalar ()
		{
			VerifyConnectionPresentAndOpen ();
			using (DbDataReader r = ExecuteReader ())
			{
				if (r.Read ())
				{
					return r.GetValue (0);
				}
				return null;
			}
		}
		#endregion

		#region ADONet ASYNC Execution Methods

		public IAsyncResult BeginExecuteNonQuery ()
		{
			return this.BeginExecuteNonQuery (CommandBehavior.Default, null, null);
		}

		public IAsyncResult BeginExecuteNonQuery (AsyncCallback callback, object state)
		{
			return this.BeginExecuteNonQuery (CommandBehavior.Default, callback, state);
		}

		/// <summary>
		/// Clears the pending flag before EndInvoke, so a new async call is allowed again even if
		/// EndInvoke rethrows the execution's exception.
		/// </summary>
		public int EndExecuteNonQuery (IAsyncResult asyncResult)
		{
			int result;

			lock (this.SyncObject)
			{
				_pendingAsyncRequest = false;
			}
			result = _nonQueryEvent.EndInvoke (asyncResult);
			return result;
		}
		#endregion

		protected override DbDataReader ExecuteDbDataReader (CommandBehavior behavior)
		{
			DbDataReader reader = this.ExecuteDataReader (behavior);
			return reader;
		}

		private MySQLDataReader ExecuteDataReader (CommandBehavior behavior)
		{
			this.VerifyConnectionPresentAndOpen ();

			try
			{
				MySQLDataReader reader = null;

				// The close handler is attached only when the caller asked for CloseConnection.
				// Adding a null handler to the event leaves it unchanged.
				EventHandler close_handler = (behavior & CommandBehavior.CloseConnection) != 0 ? (EventHandler)this.OnDataReaderClosed : null;

				this._adoStatement = this.providermysqljConnection.CreateStatement (this._commandType, this._commandText);
				this._adoStatement.SetBehavior (SchemaHelper.CommandBehaviorToInt (behavior));

				string alias;
				// With no table to name the results after, the reader uses the schema table name
				// as its alias.
				if (this._adoStatement.GetTable2 () == null)
				{
					alias = global::Asn1Codec.SchemaInfo2.SchemaTableName;
				}
				else
				{
					alias = this._adoStatement.GetTable2 ().GetAlias ();
				}

				reader = new MySQLDataReader (this._adoStatement.ExecuteQuery2 (this.CurrentParameters ()), alias);

				// Both handlers are attached before AdvanceResultSet, so output parameters are
				// filled and the close hook is active starting with the first result set.
				reader.ResultSetChanged += new EventHandler (OnSPOutputResultFetched);
				reader.Closed += close_handler;
				reader.AdvanceResultSet ();

				return reader;
			}
			catch (Exception ex)
			{
				// Any failure, including one from creating the statement, becomes an error with
				// code 500 that keeps only the inner message text.
				throw ErrorMessages3.CreateError (500, ErrorFactory.Format ("Could not execute the specified command: {0}", new object[] { ex.Message }));
			}
		}

		private int ExecuteNonQuery (CommandBehavior behavior)
		{
			this.VerifyConnectionPresentAndOpen ();

			try
			{
				this._adoStatement = this.providermysqljConnection.CreateStatement (this._commandType, this._commandText);
				this._adoStatement.SetBehavior (SchemaHelper.CommandBehaviorToInt (behavior));

				// Runs the same query call that readers use and reports rows affected from its
				// result, narrowed to int. A null result counts as 0.
				global::EvdeFen.Sql.IResultSet result = this._adoStatement.ExecuteQuery2 (this.CurrentParameters ());

				if (result != null)
				{
					return (int)result.GetRowsAffected ();
				}
				return 0;
			}
			catch (Exception ex)
			{
				throw ErrorMessages3.CreateError (500, ErrorFactory.Format ("Could not execute the specified command: {0}", new object[] { ex.Message }));
			}
		}

		/// <summary>
		/// The lock makes the check and the set of the pending flag one step, so two threads can't
		/// both start a call. The flag is shared with BeginExecuteReader, so only one async
		/// operation of either kind may be pending at a time.
		/// </summary>
		private IAsyncResult BeginExecuteNonQuery (CommandBehavior behavior, AsyncCallback callback, object state)
		{
			IAsyncResult result;
			lock (this.SyncObject)
			{
				if (_pendingAsyncRequest)
				{
					throw ErrorMessages3.CreateError (500, ErrorFactory.Format ("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
				}
				this._pendingAsyncRequest = true;
			}
			this._nonQueryEvent = new MySQLCommand.NonQueryEventHandler (this.ExecuteNonQuery);
			result = this._nonQueryEvent.BeginInvoke (behavior, callback, state);


			return result;
		}

		new public MySQLDataReader ExecuteReader ()
		{
			// Closes a reader from an earlier execution that is still open before starting a new
			// one, so each command has at most one open reader that it tracks.
			if (_reader != null && !_reader.IsClosed) { _reader.Close (); }
			_reader = base.ExecuteReader ();
			return (MySQLDataReader)_reader;
		}

		new public MySQLDataReader ExecuteReader (CommandBehavior behavior)
		{
			if (_reader != null && !_reader.IsClosed) { _reader.Close (); }
			_reader = base.ExecuteReader (behavior);
			return (MySQLDataReader)_reader;
		}

		#region ADONet ASYNC Execution
		public IAsyncResult BeginExecuteReader (CommandBehavior behavior)
		{
			IAsyncResult result;
			result = this.BeginExecuteReader (null, null, behavior);
			return result;
		}

		public IAsyncResult BeginExecuteReader ()
		{
			IAsyncResult result;
			result = this.BeginExecuteReader (null, null, CommandBehavior.Default);
			return result;
		}

		public IAsyncResult BeginExecuteReader (AsyncCallback callback, object state)
		{
			IAsyncResult result;
			result = this.BeginExecuteReader (callback, state, CommandBehavior.Default);
			return result;
		}

		public IAsyncResult BeginExecuteReader (AsyncCallback callback, object state, CommandBehavior behavior)
		{
			IAsyncResult result;
			lock (this.SyncObject)
			{
				if (_pendingAsyncRequest)
				{
					throw ErrorMessages3.CreateError (500, ErrorFactory.Format ("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
				}
				this._pendingAsyncRequest = true;
			}
			// Runs ExecuteReader(behavior) on a pool thread. The delegate is kept so
			// EndExecuteReder can collect the reader.
			this._readerQueryEvent = new MySQLCommand.ReaderQueryEventHandler (this.ExecuteReader);
			result = this._readerQueryEvent.BeginInvoke (behavior, callback, state);

			return result;
		}

		/// <summary>
		/// Like EndExecuteNonQuery, it clears the pending flag first and then returns the reader,
		/// or rethrows the exception raised by ExecuteReader.
		/// </summary>
		public MySQLDataReader EndExecuteReder (IAsyncResult asyncResult)
		{
			MySQLDataReader result;
			lock (this.SyncObject)
			{
				_pendingAsyncRequest = false;
			}

			result = _readerQueryEvent.EndInvoke (asyncResult);

			return result;
		}
		#endregion

		#region ADONet Interface methods
		public override void Prepare ()
		{
		}
		#endregion

		#region MySQL addiontal methods
		public void BuildParameters ()
		{
		}

		#endregion

		#region Internal data processing methods

		/// <summary>
		/// Returns the cached parse for this text, parsing and storing it on the first request.
		/// Lookup ignores case, as in the CommandText setter.
		/// </summary>
		internal override global::EvdeFen.Sql.SqlParser sqlparse (string commandText)
		{
			string key = commandText.ToLower ();
			global::EvdeFen.Sql.SqlParser result;
			if (!this._sqlParsers.ContainsKey (key))
			{
				this._sqlParsers.Replace (key, global::EvdeFen.Sql.SqlParser.Parse (commandText));
				result = this._sqlParsers.Get (key);
			}
			else
			{
				result = this._sqlParsers.Get (key);
			}

			return result;
		}

		/// <summary>
		/// Rebuilds Parameters from the ProcedureParameters schema of the procedure named by
		/// CommandText. The collection is cleared first, so if the schema call fails it is left
		/// empty or partly filled before the wrapped exception is thrown.
		/// </summary>
		internal void FillDeriveParameters ()
		{
			string procName = this.CommandText;

			if (String.IsNullOrEmpty (procName))
			{
				throw ErrorMessages3.CreateError (500, ErrorFactory.Format ("{0} property has not been initialized", new object[] { "CommandText" }));
			}

			try
			{
				this.parameters.Clear ();

				DataTable dataTable = this.Connection.GetSchema (MetaDataCollectionNames.ProcedureParameters, new string[] { procName });
				foreach (DataRow row in dataTable.Rows)
				{
					string parameterName = row ["PARAMETER_NAME"] as string;
					DbType parameterType = SchemaHelper.ToDbType (row ["DATA_TYPE"] as Type);

					MySQLParameter p = new MySQLParameter (parameterName, parameterType);
					string parameterMode = row ["PARAMETER_MODE"] as string;
					ParameterDirection parameterDirection = ParameterDirection.Input;

					// Modes are compared ignoring case: "OUT" gives Output and "INOUT" gives
					// InputOutput. Any other mode, including "IN" or a missing mode, stays Input.
					if (parameterMode != null)
					{
						StringComparison i = StringComparison.InvariantCultureIgnoreCase;

						if (parameterMode.Equals ("OUT", i))
						{
							parameterDirection = ParameterDirection.Output;
						}
						else if (parameterMode.Equals ("INOUT", i))
						{
							parameterDirection = ParameterDirection.InputOutput;
						}
					}

					p.Direction = parameterDirection;

					this.parameters.Add (p);
				}
			}
			catch (Exception e)
			{
				throw ErrorMessages3.WrapException (e);
			}
		}

		/// <summary>
		/// Converts each parameter into an engine parameter in collection order, and is called
		/// fresh for every execution so current values are sent.
		/// </summary>
		internal override global::EvdeFen.Sql.QueryParameterCollection CurrentParameters ()
		{
			global::EvdeFen.Sql.QueryParameterCollection _sqlParameters = new global::EvdeFen.Sql.QueryParameterCollection ();

			foreach (MySQLParameter p in this.Parameters)
			{
				int direction = 1;
	
				// Engine direction codes: Input is 0, Output is 1, InputOutput is 2. Every other
				// direction, such as ReturnValue, also maps to 1.
				switch (p.Direction)
				{
					case ParameterDirection.Input:
						direction = 0;
						break;
					case ParameterDirection.InputOutput:
						direction = 2;
						break;
					case ParameterDirection.Output:
						direction = 1;
						break;
					default:
						direction = 1;
						break;
				}

				// DateTime values are wrapped as DateValue, TimeSpan values become a DateValue
				// built from their ticks, and DBNull becomes null. Other values pass through
				// unchanged.
				object value = p.Value;
				if (p.Value is DateTime)
				{
					value = new DateValue ((DateTime)p.Value);
				}
				else if (p.Value is TimeSpan)
				{
					TimeSpan timespan = (TimeSpan)p.Value;
					value = new DateValue (timespan.Ticks);
				}
				else if (p.Value == DBNull.Value)
				{
					value = null;
				}

				// A null value keeps the default type code. Otherwise the code is the integer of
				// the parameter's DbType, or, when DbType is Object, of the DbType inferred from
				// the value's runtime type.
				int type = 13;
				if (value != null)
				{
					type = (int)(p.DbType == DbType.Object ? SchemaHelper.ToDbType (value.GetType ()) : p.DbType);
				}

				global::EvdeFen.Sql.QueryParameter qp = new global::EvdeFen.Sql.QueryParameter (p.GetTargetIdentifier (), type, direction, value);
				// Each parameter gets the preferred date formats from configuration, or an empty
				// list when none are set.
				qp.SetPreferredDateFormats(MySqlDbOptions.Config.GetConfigAsStringArray(global::EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]));
				_sqlParameters.Add (qp);
			}

			return _sqlParameters;
		}

		#endregion

		#region Connection & Error management
		private void UpdateConnection ()
		{
			global::Asn1Codec.ApiServerConnectionBase settings = null;
			if (this.providermysqljConnection != null)
			{
				settings = this.providermysqljConnection.InnerConnection;
			}
		}

		#endregion

		#region ADONet ICloneable implementation

		object ICloneable.Clone ()
		{
			return new MySQLCommand (this);
		}

		#endregion

		/// <summary>
		/// Called at the start of every execution. It throws when no connection is set, opens one
		/// that isn't Open, and runs the license check only after the connection is open.
		/// </summary>
		private void VerifyConnectionPresentAndOpen ()
		{
			if (this.Connection == null)
			{
				throw ErrorMessages3.CreateException (240);
			}

			if (this.Connection.State != ConnectionState.Open)
			{
				this.Connection.Open ();
			}
		
			this.Connection.CheckLicense ();
		}
				
		/// <summary>
		/// Attached only for CloseConnection readers. It frees the last statement's resources, then
		/// closes the connection.
		/// </summary>
		private void OnDataReaderClosed (object sender, EventArgs e)
		{
			if (this._adoStatement != null) {
				this._adoStatement.CloseResources();
			}
		
			if (this.Connection != null)
			{
				this.Connection.Close();
			}
		}
		
		/// <summary>
		/// Fires on each result-set change. It copies the engine's value into every Output,
		/// InputOutput and ReturnValue parameter, matched by target identifier. A lookup that
		/// throws is ignored, and that parameter keeps its previous value.
		/// </summary>
		private void OnSPOutputResultFetched (object sender, EventArgs e)
		{
			global::EvdeFen.Sql.ISPResultSet isps = (global::EvdeFen.Sql.ISPResultSet)sender;

			if (this.parameters != null)
			{
				foreach (MySQLParameter mySQLParameter in this.parameters){
					if (mySQLParameter.Direction == ParameterDirection.Output ||
						mySQLParameter.Direction == ParameterDirection.InputOutput ||
						mySQLParameter.Direction == ParameterDirection.ReturnValue)
					{
						try {
							mySQLParameter.Value = isps.GetOutputValue(mySQLParameter.GetTargetIdentifier(), -99);
						}
						catch (Exception){
							// do Nothing
						}
					}
				}
			}
		}
	}

	public class MySQLCommandBuilder : DbCommandBuilder{
		
		/// <summary>
		/// Identifier quotes come from configuration and fall back to square brackets.
		/// </summary>
		public MySQLCommandBuilder(){
			this.QuotePrefix = MySqlDbOptions.Config.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
			this.QuoteSuffix = MySqlDbOptions.Config.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
		}

		public MySQLCommandBuilder(MySQLDataAdapter dataAdapter) : this() {
			this.DataAdapter = dataAdapter;
		}

		/// <summary>
		/// A null command is rejected with a wrapped ArgumentNullException before any schema
		/// lookup.
		/// </summary>
		public static void DeriveParameters(MySQLCommand command){
			if (command == null){
				throw ErrorMessages3.WrapException(new System.ArgumentNullException("command"));
			}

			command.FillDeriveParameters ();
		}

		new public MySQLDataAdapter DataAdapter{
			get{return (MySQLDataAdapter)base.DataAdapter;}
			set{base.DataAdapter = value;}
		}

		protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause){
			
		}

		new public MySQLCommand GetDeleteCommand(){
			return (MySQLCommand)base.GetDeleteCommand();
		}

		new public MySQLCommand GetDeleteCommand(bool useColumnsForParameterNames){
			return (MySQLCommand)base.GetDeleteCommand(useColumnsForParameterNames);
		}

		new public MySQLCommand GetInsertCommand(){
			return (MySQLCommand)base.GetInsertCommand();
		}

		new public MySQLCommand GetInsertCommand(bool useColumnsForParameterNames){
			return (MySQLCommand)base.GetInsertCommand(useColumnsForParameterNames);
		}

		protected override string GetParameterName(int ordinal){
			return "@p" + ordinal;
		}

		protected override string GetParameterName(string name){
			return "@" + name;
		}

		protected override string GetParameterPlaceholder(int ordinal){
			return GetParameterName(ordinal);
		}

		/// <summary>
		/// Runs the source command with SchemaOnly and returns the reader's schema table, disposing
		/// the reader afterwards.
		/// </summary>
		protected override DataTable GetSchemaTable(DbCommand srcCommand){
			using (IDataReader r = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly)){
				return r.GetSchemaTable();
			}
		}

		new public MySQLCommand GetUpdateCommand(){
			return (MySQLCommand)base.GetUpdateCommand();
		}

		new public MySQLCommand GetUpdateCommand(bool useColumnsForParameterNames){
			return (MySQLCommand)base.GetUpdateCommand(useColumnsForParameterNames);
		}

		/// <summary>
		/// Backslashes are escaped first so the escapes added for brackets aren't doubled. With the
		/// default quotes, "a]b" becomes "[a\]b]".
		/// </summary>
		public override string QuoteIdentifier(string unquoted){
			unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			return this.QuotePrefix + unquoted + this.QuoteSuffix;
		}

		/// <summary>
		/// Detaches the row-updating handler when given the adapter already held by this builder,
		/// and attaches it for any other adapter.
		/// </summary>
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter){
			if (adapter == this.DataAdapter){
				((MySQLDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}else{
				((MySQLDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}
		}

		private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e){
			RowUpdatingHandler(e);
		}

		/// <summary>
		/// Only text that starts with '[' is changed. The first and last characters are dropped and
		/// escapes are undone, so "[a\]b]" becomes "a]b". Other text, including null and empty, is
		/// returned unchanged.
		/// </summary>
		public override string UnquoteIdentifier(string quoted){
			if (string.IsNullOrEmpty(quoted)){
				return quoted;
			}else{
				if (quoted[0] == '['){
					quoted = quoted.Substring(1, quoted.Length-2);
					quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
				}
				return quoted; 
			}
		}

		/// <summary>
		/// Only the getter is overridden, so it always reports OverwriteChanges whatever value is
		/// assigned.
		/// </summary>
		public override ConflictOption ConflictOption {
			get{ return System.Data.ConflictOption.OverwriteChanges; }
		}
	}
}
