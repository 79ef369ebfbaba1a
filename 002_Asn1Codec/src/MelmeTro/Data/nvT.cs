using kwo170n;
using System;

namespace MelmeTro.Data
{
	/// <summary>
	/// Summary description for EvdeFenConnection.
	/// </summary>
	public abstract class EvdeFen_BaseConnection : ICData_Database, ICData_Connection
	{
		internal string _originalUserName;
		internal string _originalCatalog;

		protected ICData_Database database = null;
		protected ICData_Connection connection = null;

		/// <summary>
		/// The wrapped database may be null; every forwarding method below then returns a neutral
		/// default instead of throwing.
		/// </summary>
		public EvdeFen_BaseConnection (ICData_Database db)
		{
			this.database = db;
		}
		
		/// <summary>
		/// This method returns the ConnectionOption associated with this database.
		/// If the database is not associated with any options object it simply returns a null.
		/// </summary>
		/// <returns>The ConnectionOption object associated with this db, null, if none are associated.</returns>
		public virtual ConnectionOption GetDbOption()
		{
			// Determine whether the underlying database is associated with a ConnectionOption object.
			// If this database does not have any option info then simply return null.
		    return (database != null) ? database.GetDbOption() : null;
		}
		
		/// <summary>
		/// Set the connection object on this database.
		/// </summary>
		/// <param name="conn">The connection object to set on this database.</param>
		public virtual void SetConnection(ICData_DbConnection conn)
		{
			if (database != null)
				database.SetConnection(conn);
		}
		
		/// <summary>
		/// Returns the auto commit mode of this database.
		/// </summary>
		public virtual bool GetAutoCommit()
		{
			// With no database, auto commit is reported as on.
			return (database != null) ? database.GetAutoCommit() : true;
		}
		
		/// <summary>
		/// Sets the auto commit mode on the underlying database.
		/// </summary>
		public virtual void SetAutoCommit(bool value)
		{
			if (database != null)
				database.SetAutoCommit(value);
		}
		
		/// <summary>
		/// Starts a new transaction on this connection.
		/// </summary>
		public virtual void BeginTransaction()
		{
			if (database != null)
				database.BeginTransaction();
		}
		
		/// <summary>
		/// Commits the currently active transaction on this connection.
		/// </summary>
		public virtual void CommitTransaction()
		{
			if (database != null)
				database.CommitTransaction();
		}
		
		/// <summary>
		/// Rolls back the currently active transaction on this database.
		/// </summary>
		public virtual void RollbackTransaction()
		{
			if (database != null)
				database.RollbackTransaction();
		}
		
		/// <summary>
		/// Returns the transaction isolation level of this database.
		/// </summary>
		public virtual int GetIsolationLevel()
		{
			// With no database, the isolation level is reported as 0.
			return (database != null) ? database.GetIsolationLevel() : 0;
		}
		
		/// <summary>
		/// Sets the transaction isolation level of this database.
		/// </summary>
		public virtual void SetIsolationLevel(int value)
		{
			if (database != null)
				database.SetIsolationLevel(value);
		}
		
		/// <summary>
		/// Resets the state of this database.
		/// </summary>
		public virtual void Reset()
		{
		}

		/// <summary>
		/// Returns a list of all the catalogs defined in the database.
		/// </summary>
		public virtual string[] GetCatalogs()
		{
		    // The metadata getters return empty arrays rather than null when there is no database,
		    // so callers can iterate without a null check.
		    return (database != null) ? database.GetCatalogs() : new string[0];
		}
		
		/// <summary>
		/// Returns a list of all the schemas in the database, optionally filtered out based on the catalog.
		/// </summary>
		/// <param name="catalog">The catalog to match against.</param>
		public virtual Schema[] GetSchemas(string catalog)
		{
		    return (Schema[]) ((database != null) ? database.GetSchemas(catalog) : new Schema[0]);
		}
		
		/// <summary>
		/// Returns a list of all the tables in the database, optionally matching against the catalog/schema/tablePattern
		/// </summary>
		/// <param name="catalog">The catalog to look in.</param>
		/// <param name="schemaPattern">The schema pattern to use in the filter criteria.</param>
		/// <param name="tableNamePattern">The table name in the filter criteria.</param>
		/// <returns>An array of Table objects that match the criteria. If the database does not support filtering then simply returns all the tables.</returns>
		public virtual Table[] GetTables(string catalog, string schema, string tableNamePattern)
		{
		    return (Table[]) (database != null ? database.GetTables(catalog, schema, tableNamePattern) : new Table[0]);
		}
		
		/// <summary>
		/// Returns a list of all the views in the database, optionally matching against the catalog/schema/tablePattern?
		/// </summary>
		/// <param name="catalog">The catalog to look in.</param>
		/// <param name="schemaPattern">The schema pattern to use in the filter criteria.</param>
		/// <param name="tableNamePattern">The table name in the filter criteria.</param>
		/// <returns>An array of Table objects that match the criteria. If the database does not support filtering then simply returns all the views.</returns>
		public virtual Table[] GetViews(string catalog, string schema, string tableNamePattern)
		{
		    return (Table[]) (object) ((database != null) ? database.GetViews(catalog, schema, tableNamePattern) : new Table[0]);
		}

		/// <summary>
		/// Returns a list of all the columns in the database, optionally matching against the catalog/schema/tableName
		/// </summary>
		/// <param name="catalog">The catalog to look in.</param>
		/// <param name="schemaPattern">The schema pattern to use in the filter criteria.</param>
		/// <param name="tableName">The table name in the filter criteria.</param>
		/// <returns>An array of Column objects that match the criteria. If the database does not support filtering then simply returns all the columns.</returns>
		public virtual Column[] GetColumns(string catalog, string schema, string tableName)
		{
		    return (Column[]) ((database != null) ? database.GetColumns(catalog, schema, tableName) : new Column[0]);
		}
		
		/// <summary>
		/// Returns a list of all the indexes in the database, optionally matching against the catalog/schema/tableName
		/// </summary>
		/// <param name="catalog">The catalog to look in.</param>
		/// <param name="schemaPattern">The schema pattern to use in the filter criteria.</param>
		/// <param name="tableName">The table name in the filter criteria.</param>
		/// <returns>An array of Index objects that match the criteria. If the database does not support filtering then simply returns all the associated indexes.</returns>
		public virtual Index[] GetIndexes(string catalog, string schema, string tableName)
		{
		    return (Index[]) ((database != null) ? database.GetIndexes(catalog, schema, tableName) : new Index[0]);
		}
		
		/// <summary>
		/// Get a list of procedures matching the search criteria.
		/// </summary>
		/// <param name="catalog">the catalog of the procedures, or null. Either the complete name or a regular expression.</param>
		/// <param name="schemaPattern">the schema of the procedures, or null. Either the complete name or a regular expression.</param>
		/// <param name="procedureNamePattern">the name of the procedures, or null. Either the complete name or a regular expression.</param>
		/// <returns>An array of CProcedure metadata objects that match the search criteria.</returns>
		public virtual Procedure[] GetProcedures(string catalog, string schema, string procedureNamePattern)
		{
		    return (Procedure[]) ((database != null) ? database.GetProcedures(catalog, schema, procedureNamePattern) : new Procedure[0]);
		}
		
		/// <summary>
		/// Returns a description of the stored procedure parameters.
		/// </summary>
		public virtual ProcedureParameter[] GetProcedureParameters(string catalog, string schema, string procedureNamePattern)
		{
		    return (ProcedureParameter[]) ((database != null) ? database.GetProcedureParameters(catalog, schema, procedureNamePattern) : new ProcedureParameter[0]);
		}

		/// <summary>
		/// Prepares a native statement so it can be executed.
		/// </summary>
		/// <param name="nativeQuery">The SQL statement to prepare.</param>
		/// <returns>The prepared result set. May be null if there were no columns returned.</returns>
		public virtual ICData_QueryResult PrepareQuery (EvdeFen_NativeQuery nativeQuery)
		{
			// The "as" cast turns a result that is not an ICData_QueryResult into null, the same
			// value returned when there is no database.
			return (database != null) ? database.PrepareQuery(nativeQuery) as ICData_QueryResult : null;
		}

		/// <summary>
		/// Executes a native statement.
		/// </summary>
		/// <param name="query">The native statement to execute.</param>
		/// <param name="maxLimit">The maximum number of rows to return with PrepareQuery.</param>
		/// <returns>The result set of the executed statement.</returns>
		public virtual ICData_QueryResult ExecuteQuery (EvdeFen_NativeQuery nativeQuery, EvdeFen_Parameters parms, int maxLimit)
		{
			return (database != null) ? database.ExecuteQuery(nativeQuery, parms, maxLimit) : null;
		}

		/// <summary>
		/// This method tests the connection to the underlying database by simply
		/// trying to connect. If the attempt succeeds the method simply returns, 
		/// if the connection fails it throws an exception.
		/// </summary>
		public virtual void TestConnection()
		{
			if (database != null)
				database.TestConnection();
		}
		
		/// <summary>
		/// Opens the database.
		/// </summary>
		public virtual void Connect()
		{
			if (database != null)
				database.Connect();
		}

		/// <summary>
		/// Closes the database.
		/// </summary>
		public virtual void Disconnect()
		{
			if (database != null)
				database.Disconnect();
		}
		
		/// <summary>
		/// Returns the next database in the list.
		/// </summary>
		public virtual ICData_Database GetNext()
		{
			// The next link in the chain is the wrapped database itself, so walking GetNext goes
			// from wrapper to wrapped object.
			return database as ICData_Database;
		}
		
		/// <summary>
		/// Sets the parent of this database.
		/// </summary>
		public virtual void SetParent(ICData_Connection next)
		{
			// This stores the parent as the connection field; GetParent returns exactly what was
			// last set here, or null if it was never set.
			connection = next;
		}
		
		/// <summary>
		/// Returns the parent database of this database.
		/// </summary>
		public virtual ICData_Connection GetParent()
		{
			return connection as ICData_Connection;
		}

		/// <summary>
		/// A mutable holder, so a single row can be handed out and replaced by reference.
		/// </summary>
		internal sealed class RowHolder
		{
			internal ResultRow row;

			internal RowHolder()
			{
			}
		}
	}
	
	/// <summary>
	/// Summary description for EvdeFenConnectionManager.
	/// </summary>
	internal class EvdeFenConnectionManager_EvdeFen : EvdeFen_BaseConnectionManager
	{
		internal EvdeFenConnectionManager dbMgr;

		public EvdeFenConnectionManager_EvdeFen(EvdeFenConnectionManager db)
	    {
			dbMgr = db;
		}

		/// <summary>
		/// A few reserved names are answered here; every other name goes to the manager.
		/// </summary>
		public string GetConnectionProperty(string pName)
		{
			object retVal = null;
			// The final "as string" turns any non-string value into null. That includes the hash
			// code and the connection object unless they are already strings.
			if (pName == "_hashcode")
			{
				retVal = dbMgr.mGetHashCode();
			}
			else if (pName == "connectionobject")
			{
				retVal = dbMgr.Connection(false);
			}
			else if (pName == "_defaultlocation")
			{
				retVal = dbMgr.GetConnectionProperty("Location");
				// If Location is null or empty, the directory of the database path is used
				// instead. If that lookup throws, the empty or null Location value is kept.
				if (((string) retVal) == null || ((string) retVal).Length == 0)
				{
					try
					{
						retVal = new FilePath(dbMgr.mGetDatabase()).GetDirectory();
					}
                    catch (Exception) {}
				}
			}
			else
				retVal = dbMgr.GetConnectionProperty(pName);
			return retVal as string;
		}

		public string SetConnectionProperty(string pName, string pValue)
		{
			// Underscore names other than "_hashcode" go to the internal property store, names
			// without an underscore go to the manager, and "_hashcode" is ignored and returns null.
			if (pName.StartsWith("_") && pName != "_hashcode")
			{
				// If this is being called internally (with the "_" before it)
				// then we do _not_ want to call the setconnectionproperty
				// method.
				dbMgr.SetInternalProperty(pName, pValue);
				return pValue;
			}
			else if (!pName.StartsWith("_"))
			{
				dbMgr.SetConnectionProperty(pName, pValue);
				return pValue;
			}
			else
				return null;
		}

		public string[] GetPropertyNames()
		{
			ObjectList<string> dbList = dbMgr.ListConnectionPropertyNames() as ObjectList<string>;
			// This assumes the manager's list is an ObjectList<string>; otherwise the "as" cast
			// yields null and Add throws. "connectionobject" is appended so the reserved name
			// shows up in listings.
			dbList.Add("connectionobject");
			return (string[]) dbList.ToArray(typeof(string));
		}

		public string GetConnectionString()
		{
			// A constant value, independent of the manager's settings.
			return "_connection";
		}
	}
}
