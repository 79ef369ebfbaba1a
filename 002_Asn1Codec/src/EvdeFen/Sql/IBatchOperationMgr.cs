using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Queues statements for one batch run (the data access classes and the batch managers implement
	/// it; the ADO command's batch calls go through it).
	/// </summary>
	public interface IBatchOperationMgr
	{
		void AddBatch(SqlParser query);
		void AddBatch(SqlParser query, QueryParameterCollection queryParameters);
		void ClearBatch();
		int[] ExecuteBatch();
		int GetBatchAffectedRows(int index);
		Exception GetBatchError(int index);
		int GetBatchCount();
	}
}
