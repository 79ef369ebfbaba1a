/*
 * Static SQL helpers for backup and restore work. Each table operation builds one statement with
 * the table names bracketed, parses it, and runs it through the given RealDbDataAccess with an
 * empty parameter collection. Any result set it returns is closed in a finally block. Column-name
 * matching, exact or through StringUtil.ru, is also provided.
 */
using dbops;
using System;
namespace Asn1Codec {
	/// <summary>
	/// Helper For Backup/Restore Tasks
	/// </summary>
	sealed class TableSql {
		
		
		/// <summary>
		/// PlatformEquals
		/// </summary>
		public static bool NamesEqual( string first, string second, bool exact ) {

		  // Exact mode compares ordinally, and two nulls count as equal; otherwise StringUtil.ru
		  // decides.
		  return (exact ? first == null ? second == null : first.Equals(second) : StringUtil.ru(first, second));
		}
		
		/// <summary>
		/// Index of the named column, or -1
		/// </summary>
		public static int FindColumnIndex( EvdeFen.Sql.ColumnInfo[] columns, string name, bool exact ) {

			// Returns the first match only: columns a, b, b with name b give 1. No match gives -1,
			// and a null array throws when enumerated.
			int index = 0;
            
            foreach (EvdeFen.Sql.ColumnInfo column in columns)
            {
          		if (NamesEqual(name, column.GetColumnName(), exact))
          			return index;
          		index ++;
		    }
            
			return -1;
		}
		
		/// <summary>
		/// Drop Table
		/// </summary>
		public static void  DropTable( RealDbDataAccess access, EvdeFen.Sql.SqlTable table ) {

			var builder = new System.Text.StringBuilder();
		    builder.Append("DROP TABLE ").Append(table.GetFullName('[', ']'));
		    EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.ToString()), 1);
		    EvdeFen.Sql.IResultSet result = null;
		    try
		    {
		      // Errors from execution reach the caller; DropBackupTable catches and logs them.
		      result = access.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
		    }
		    finally
		    {
		      if (result != null) {
		        try {
		          // Close failures are swallowed, so they cannot turn a completed drop into an
		          // exception.
		          result.Close();
		        } catch (Exception) { }
		      }
		    }
		}
		
		/// <summary>
		/// Alter Table
		/// </summary>
		public static void  RenameTable( RealDbDataAccess access, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlTable newTable ) {

			EvdeFen.Sql.SQLQuery query;
		    EvdeFen.Sql.IResultSet result = null;
		    try
		    {
      
		      // Only newTable's name is used, so the table keeps its own catalog and schema; the
		      // new name is bracketed by hand.
		      query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE " + 
                                        table.GetFullName('[', ']') + 
                                        " RENAME TO [" + 
                                        newTable.GetName() + "]"),1);
		      result = access.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
		    }
		    finally
		    {
		      if (result != null) {
		          // Unlike the other helpers, an exception from Close is not caught here and
		          // reaches the caller.
		          result.Close();
		      }
		    }
		}
		
		/// <summary>
		/// Delete Rows
		/// </summary>
		public static void  DeleteAllRows( RealDbDataAccess access, EvdeFen.Sql.SqlTable table ) {

			EvdeFen.Sql.SQLQuery query;
    		EvdeFen.Sql.IResultSet result = null;

      		try
      		{
     			// No WHERE clause, so every row is removed while the table itself remains.
     			query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("DELETE FROM " + 
                                        table.GetFullName('[', ']')), 1);
      			result = access.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
      		}
      		finally
      		{
        		if (result != null) {
         			try {
            			result.Close();
          			} catch (Exception) { }
        		}
      		}
		}
		
		/// <summary>
		/// Copy all rows of the source table into the target table
		/// </summary>
		public static void  CopyTableRows( RealDbDataAccess access, EvdeFen.Sql.SqlTable source, EvdeFen.Sql.SqlTable target ) {
            EvdeFen.Sql.SQLQuery query;
    		EvdeFen.Sql.IResultSet result = null;
      		try
      		{
		        // INSERT with SELECT * fills target columns by position, so both tables need the
		        // same column count and order.
		        query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("INSERT INTO " + target.GetFullName('[', ']') + " SELECT * FROM " + source.GetFullName('[', ']')), 1);
		        result = access.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
		    }
		    finally
		    {
		        if (result != null) {

		            try {
		                result.Close();
		            } catch (Exception) { }
		        }
		    }
		}
        
    
	}

}
