using System;
using EvdeFen.Sql;
using Asn1Codec;

namespace EvdeFen.ADO
{
	/// <summary>
	/// The batch of the "General" batch mode (DbOptions.BatchOperationMode, which the MySQL
	/// provider's options set): the connection's data access runs the batch itself, as the data
	/// accesses implement IBatchOperationMgr (MySqlDataAccess bundles the statements); every call
	/// goes to it. 006's copy of ADODataAdapterImpl, BatchingDataAdapter, names it
	/// GeneralBatchManager.
	/// </summary>
	internal sealed class BatchOperationMgr : IBatchOperationMgr
	{
		private readonly IBatchOperationMgr dataAccess;

		public BatchOperationMgr(ApiServerConnectionBase connection)
		{
			dataAccess = connection.GetDataAccess() as IBatchOperationMgr;
			if (dataAccess == null)
			{
				throw new Exception(ErrorFactory2.a("Batch operations are not supported.", new object[0]));
			}
		}

		public void AddBatch(SqlParser query)
		{
			dataAccess.AddBatch(query);
		}

		public void AddBatch(SqlParser query, QueryParameterCollection queryParameters)
		{
			dataAccess.AddBatch(query, queryParameters);
		}

		public void ClearBatch()
		{
			dataAccess.ClearBatch();
		}

		public int[] ExecuteBatch()
		{
			return dataAccess.ExecuteBatch();
		}

		public int GetBatchAffectedRows(int index)
		{
			return dataAccess.GetBatchAffectedRows(index);
		}

		public Exception GetBatchError(int index)
		{
			return dataAccess.GetBatchError(index);
		}

		public int GetBatchCount()
		{
			return dataAccess.GetBatchCount();
		}
	}
}
