using System;

using EvdeFen.Sql;

using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// Result slot for one queued statement, holding the temp row insert, its parameters, and the
	/// status and error filled in after the run.
	/// </summary>
	internal class BatchEntry
	{
		/// <summary> EvdeFen.Sql.SqlParser </summary>
		private SqlParser query;

		/// <summary> EvdeFen.Sql.QueryParameterCollection </summary>
		private QueryParameterCollection parameters;

		/// <summary> int </summary>
		private int affectedRows;

		/// <summary> System.Exception </summary>
		private System.Exception error;

		/// <summary> SqlFunctions.BatchEntry(EvdeFen.Sql.SqlParser, EvdeFen.Sql.QueryParameterCollection) </summary>
		/// <param name="insQ"> insQ </param>
		/// <param name="insParams"> insParams </param>
		public BatchEntry(SqlParser insQ, QueryParameterCollection insParams)
		{
			query = insQ;
			parameters = insParams;
			// Stays 0 until a run sets it, so reading it before the batch runs gives 0.
			affectedRows = 0;
		}

		/// <summary> void SqlFunctions.BatchEntry.SetAffectedRows(int) </summary>
		/// <param name="affected"> affected </param>
		public void SetAffectedRows(int affected)
		{
			affectedRows = affected;
		}

		/// <summary> void SqlFunctions.BatchEntry.SetError(System.Exception) </summary>
		/// <param name="error"> error </param>
		public void SetError(System.Exception error)
		{
			// Null means no error was reported for this row. It is set on every run, so a later
			// run overwrites the earlier error.
			this.error = error;
		}

		/// <summary> int SqlFunctions.BatchEntry.GetAffectedRows() </summary>
		public int GetAffectedRows()
		{
			int result = affectedRows;
			return result;
		}

		/// <summary> System.Exception SqlFunctions.BatchEntry.GetError() </summary>
		public System.Exception GetError()
		{
			System.Exception result = this.error;
			return result;
		}
	}
}
