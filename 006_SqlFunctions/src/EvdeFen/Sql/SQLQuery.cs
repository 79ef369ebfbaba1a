using System;
using System.Collections.Generic;

using EvdeFen.Sql;
using SqlFunctions;

namespace EvdeFen.Sql {
  /// <summary>
  /// Preparsed query
  /// </summary>
  public class SQLQuery {
	private static int  QUERYINDEX = 0;
	private static Object SyncObj = new Object();
	
	private readonly SqlParser _query;
    private readonly int _commandType;
    private IResultSet _preparedResults;
    private TypedHashtable<String, ExpressionList<ColumnInfo>> _preparedSchemas;
    private TypedHashtable<String, Object> _settings;
    private String _queryId = "";

	/// <summary>
	/// Initializes a new instance of the <see cref="SQLQuery"/> class.
	/// </summary>
	/// <param name="query">The query.</param>
	/// <param name="commandType">Type of the command.</param>
	public SQLQuery(SqlParser query, int commandType) {
	  this._query = query;
	  this._commandType = commandType;
	  this._queryId = GenerateQueryId();
	}
 
	public SQLQuery(SqlParser query, int commandType, String queryId) {
	  this._query = query;
	  this._commandType = commandType;
	  if (String.IsNullOrEmpty(queryId)) {
		this._queryId = GenerateQueryId();
	  } else {
		this._queryId = queryId;
	  }
	}

	/// <summary>
	/// Gets the SQL query.
	/// </summary>
	/// <returns></returns>
	public SqlParser GetQuery() {
	  return this._query;
	}

	/// <summary>
	/// Gets the type of the command.
	/// </summary>
	/// <returns></returns>
	public int GetCommandType() {
	  return this._commandType;
	}

	/// <summary>
	/// Gets the prepared result.
	/// </summary>
	/// <returns></returns>
	public IResultSet GetPreparedResult() {
	  return _preparedResults;
	}

	/// <summary>
	/// Gets the prepared schema.
	/// </summary>
	/// <returns></returns>
	public TypedHashtable<String, ExpressionList<ColumnInfo>> GetPreparedSchema() {
	  return _preparedSchemas;
	}

	/// <summary>
	/// Sets the prepared.
	/// </summary>
	/// <param name="rs">The rs.</param>
    /// <param name="schemas">The List of ColumnInfo.</param>
	public void SetPrepared(IResultSet rs, TypedHashtable<String, ExpressionList<ColumnInfo>> schemas) {
	  this._preparedResults = rs;
	  this._preparedSchemas = schemas;
	}

	/// <summary>
	/// Sets the settings.
	/// </summary>
	/// <param name="settings">The settings.</param>
	public void SetSettings(TypedHashtable<String, Object> settings) {
	  this._settings = settings;
	}

	/// <summary>
	/// Gets the settings.
	/// </summary>
	/// <returns></returns>
	public TypedHashtable<String, Object> GetSettings() {
	  return _settings;
	}

	/// <summary>
	/// Determines whether this instance is prepared.
	/// </summary>
	/// <returns>
	///   true if this instance is prepared; otherwise, false.
	/// </returns>
	public bool IsPrepared() {
	  return (_preparedResults != null);
	}

	/// <summary>
	/// Gets the query id.
	/// </summary>
	/// <returns></returns>
	public String GetQueryId() {
	  if (_queryId != null) {
		return _queryId;
	  }
	  return "";
	}

	/// <summary>
	/// Generates the query id.
	/// </summary>
	/// <returns></returns>
	private String GenerateQueryId() {
	  lock(SyncObj) {
		int r = QUERYINDEX;
		if (QUERYINDEX >= Int16.MaxValue) {
		  QUERYINDEX = 0;
		}
		QUERYINDEX++;
		return String.Concat(r);
	  }
	}
  }
}
