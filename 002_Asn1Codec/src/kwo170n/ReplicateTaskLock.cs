/*
 * Named lock shared across the whole process. One static map ties each Key to a SyncTask whose
 * IsFree flag marks the lock as taken. Acquire claims a free task right away; otherwise it waits
 * until Release frees the task and signals it. Acquire throws ReplicationBusyException when the
 * wait fails or times out. GetQualifiedTableName builds a dotted table name, where a cacheschema
 * connection property can replace the schema.
 */
using System;

namespace kwo170n
{
	sealed class ReplicateTaskLock : ReplicateLock
	{
		public ReplicateTaskLock(string key)
		{
			Key = key;
		}

		public override void Acquire(int timeout)
		{
			SyncTask task;

			// The lookup and insert run under the static lock, so concurrent acquirers with the
			// same Key always share one SyncTask.
			lock (_lock)
			{
				if (_SyncTasks.ContainsKey(Key))
				{
					task = _SyncTasks.e(Key);
				}
				else
				{
					task = new SyncTask();
					_SyncTasks.t(Key, task);
				}

				lock (task)
				{
					// Fast path: a free task is claimed while the map lock is still held.
					if (task.IsFree)
					{
						task.IsFree = false;
						return;
					}
				}
			}

			// Slow path: if Wait returns false, the lock is busy, and any other exception during
			// the wait is also rethrown as ReplicationBusyException.
			lock (task)
			{
				try
				{
					while (!task.IsFree)
					{
						if (!Wait(task, timeout))
						{
							throw new Asn1Codec.ReplicationBusyException("Replicate is busy.");
						}
					}
					task.IsFree = false;
				}
				catch (Exception)
				{
					throw new Asn1Codec.ReplicationBusyException("Replicate is busy.");
				}
			}
		}

		/// <summary>
		/// Any instance with the same Key can free the lock; a Key that was never acquired does
		/// nothing.
		/// </summary>
		public override void Release()
		{
			lock (_lock)
			{
				if (_SyncTasks.ContainsKey(Key))
				{
					SyncTask task = _SyncTasks.e(Key);

					lock (task)
					{
						task.IsFree = true;
						Signal(task);
					}
				}
			}
		}

		private static bool Wait(object task, int timeout) { return VersionNumberElement.d<object>(task, timeout, '̪', 'ͱ'); }

		private static void Signal(object task) { FgZ.M<object>(task, '͵', 787); }

		/// <summary>
		/// For example, with catalog "C", effective schema "S" and table "T" the result is "C.S.T";
		/// a null catalog gives "S.T".
		/// </summary>
		public static string GetQualifiedTableName(IConnectionInfo connection, string catalog, string schema, string replicateFullTableName)
		{
			string tableNamePrefix = "";
			if (catalog != null)
			{
				tableNamePrefix += catalog + ".";
			}

			// If not null or empty, the Table name should be cataloged with Cache Schema
			object cacheSchema = connection.GetConnectionProperty("cacheschema");
			schema = (!StringTools.jd(cacheSchema as string)) ? cacheSchema as string : schema;

			if (schema != null)
			{
				tableNamePrefix += schema + ".";
			}

			return tableNamePrefix + replicateFullTableName;
		}

		private static readonly object _lock = new object();
		/// <summary>
		/// Entries are added per Key and never removed.
		/// </summary>
		private static readonly nn<string, SyncTask> _SyncTasks = new nn<string, SyncTask>();

		internal sealed class SyncTask
		{
			public object Lock = new object();
			public bool IsFree = true;
		}
	}
}
