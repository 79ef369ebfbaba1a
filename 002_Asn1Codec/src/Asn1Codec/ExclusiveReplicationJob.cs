/*
 * Lets only one replication job run per table name at a time. Execute claims a slot shared by
 * every job with the same TableName, and Reset frees it and wakes waiters. Slots live in a static
 * dictionary guarded by syncRoot and are never removed; each slot's own lock guards its
 * IsAvailable flag. BuildCacheTableName is a separate helper that joins catalog, schema and table
 * into a dotted name.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace Asn1Codec
{
	//handles locking mechanism for replication processes
	internal sealed class ExclusiveReplicationJob : ReplicationJob
	{
		/// <summary>
		/// IsAvailable is true while no job holds the table.
		/// </summary>
		internal sealed class JobSlot
		{
			public object SyncRoot = new object();

			public bool IsAvailable = true;
		}

		private static readonly object syncRoot = new object();

		private static readonly TypedHashtable<string, ExclusiveReplicationJob.JobSlot> slots = new TypedHashtable<string, ExclusiveReplicationJob.JobSlot>();

		public ExclusiveReplicationJob(string tableName)
		{
			this.TableName = tableName;
		}

		public override void Execute(int timeout)
		{
			object obj;
			// Fast path: the slot is created on first use, and if it is free it is claimed and the
			// method returns at once.
			lock (ExclusiveReplicationJob.syncRoot)
			{
				bool flag = ExclusiveReplicationJob.slots.ContainsKey(this.TableName);
				if (flag)
				{
					obj = ExclusiveReplicationJob.slots.Get2(this.TableName);
				}
				else
				{
					obj = new ExclusiveReplicationJob.JobSlot();
					ExclusiveReplicationJob.slots.Put(this.TableName, (ExclusiveReplicationJob.JobSlot)obj);
				}
				lock (obj)
				{
					flag = ((ExclusiveReplicationJob.JobSlot)obj).IsAvailable;
					if (flag)
					{
						((ExclusiveReplicationJob.JobSlot)obj).IsAvailable = false;
						return;
					}
				}
			}
			// The global lock is released before waiting, so jobs for other tables are not
			// blocked. The loop checks IsAvailable again after each wake, because another waiter
			// may claim the slot first.
			object obj2 = obj;
			lock (obj2)
			{
				try
				{
					while (!((ExclusiveReplicationJob.JobSlot)obj).IsAvailable)
					{
						if (!ExclusiveReplicationJob.WaitSlot(obj, timeout))
						{
							throw new ReplicationBusyException("Replicate is busy.");
						}
					}
					((ExclusiveReplicationJob.JobSlot)obj).IsAvailable = false;
				}
				catch (Exception)
				{
					// Every failure, including the timeout thrown above, reaches the caller as
					// ReplicationBusyException.
					throw new ReplicationBusyException("Replicate is busy.");
				}
			}
		}

		/// <summary>
		/// Must be called by the job holding the slot; it does nothing for a table that never ran
		/// Execute.
		/// </summary>
		public override void Reset()
		{
			lock (ExclusiveReplicationJob.syncRoot)
			{
				if (ExclusiveReplicationJob.slots.ContainsKey(this.TableName))
				{
					object obj = ExclusiveReplicationJob.slots.Get2(this.TableName);
					object obj2 = obj;
					lock (obj2)
					{
						((ExclusiveReplicationJob.JobSlot)obj).IsAvailable = true;
						ExclusiveReplicationJob.PulseSlot(obj);
					}
				}
			}
		}

		private static bool WaitSlot(object slot, int timeout)
		{
			return XCD.h<object>(slot, timeout, '϶', '\u0382');
		}

		private static void PulseSlot(object slot)
		{
			Annotation.PulseWaiters<object>(slot, 122, '!');
		}

		/// <summary>
		/// Example: catalog "db", schema "dbo" and table "T", with no cacheschema override, give
		/// "db.dbo.T". A null catalog or schema is simply left out.
		/// </summary>
		public static string BuildCacheTableName(IDataConnection connection, string catalog, string schema, string table)
		{
			string text = "";
			bool flag = catalog != null;
			if (flag)
			{
				text = text + catalog + ".";
			}
			object connectionProperty = connection.GetConnectionProperty("cacheschema");
			// When StringUtil.aR is false for the cacheschema property, that property replaces the
			// given schema.
			schema = (!StringUtil.aR(connectionProperty as string) ? (connectionProperty as string) : schema);
			flag = (schema != null);
			if (flag)
			{
				text = text + schema + ".";
			}
			return text + table;
		}
	}
}
