/*
 * Abstract DbCommand base whose subclasses must parse SQL into a SqlParser and expose the current
 * query parameters.
 */
using System.Data.Common;

using EvdeFen.Sql;

namespace EvdeFen.ADO
{
	//! A base implementation for the ADO.NET objects implementing the IDBCommand interface
	
	public abstract class ADOCommandImpl : DbCommand
	{
		internal DbDataReader _reader;
		
		//Parse a sql query into a SqlParser
		internal abstract SqlParser sqlparse(string sql);
		
		internal abstract QueryParameterCollection CurrentParameters();
	}
}
