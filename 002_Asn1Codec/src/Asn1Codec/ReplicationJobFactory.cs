/*
 * Maps a LockMode to a job. LockMode.J gives an ExclusiveReplicationJob for the table, LockMode.P
 * throws a NotImplemented MIRORELException, and any other mode returns null, so callers must check
 * the result.
 */
namespace Asn1Codec
{
	//creates replication objects for a replication type
	internal sealed class ReplicationJobFactory
	{
		internal static ReplicationJob CreateJob(string tableName, LockMode mode)
		{
			LockMode lockMode = mode;
			ReplicationJob result;
			if (lockMode != LockMode.J)
			{
				if (lockMode != LockMode.P)
				{
					result = null;
				}
				else
				{
					throw new MelmeTro.MIRORELException("NotImplemented", "This feature is not yet implemented.");
				}
			}
			else
			{
				result = new ExclusiveReplicationJob(tableName);
			}
			return result;
		}
	}
}
