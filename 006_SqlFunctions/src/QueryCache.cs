using System;
using System.Windows.Forms;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Caches executed statements by ID.
	/// </summary>
	internal class QueryCache
	{
		// Cached statements
		private static TypedHashtable<string, CacheEntry2> _dataObjects = new TypedHashtable<string, CacheEntry2>();

		// Get ID of cached statement, adding it when not cached yet
		public static string GetOrAddId(StatementBase statement, DateValue options)
		{
			// Lookup and insert happen under one lock, so two threads passing the same statement
			// get the same ID.
			CacheEntry2 result = null;
			lock (_dataObjects)
			{
				// Entries are matched by reference, so an equal but separate statement object gets
				// a new entry.
				result = FindByStatement(statement);

				if (result == null)
				{
					result = new CacheEntry2(statement, options);
					// Each new entry has a fresh GUID, so Replace adds rather than overwrites
					// here.
					_dataObjects.Replace(result.Id, result);
				}

				return result.Id;
			}
		}

		// Get cached entries
		public static CacheEntry2[] FindEntries(string dataSource, string id)
		{
			ExpressionList<CacheEntry2> dataObjs = new ExpressionList<CacheEntry2>();

			lock (_dataObjects)
			{
				// A non-empty ID takes the direct key lookup; a null or empty ID scans every
				// entry, filtered only by data source.
				if (!Utilities.IsNullOrEmpty(id))
				{
					CacheEntry2 conn = GetCachedCommand(id);

					// A null data source matches any entry; otherwise the match ignores case.
					if (conn != null && (dataSource == null || Utilities.EqualsIgnoreCase(conn.DataSource, dataSource)))
						dataObjs.Add(conn.Clone());
				}
				else
				{
					ListEnumerator keys = _dataObjects.GetKeyList();
					while (keys.HasMore())
					{
						CacheEntry2 conn = _dataObjects.Get((string)keys.NextItem());

						// skip over when queried data source does not match the entry's data source
						if (dataSource != null && !Utilities.EqualsIgnoreCase(dataSource, conn.DataSource))
							continue;

						// skip over when queried ID does not match the entry's ID
						if (!Utilities.IsNullOrEmpty(id) && !Utilities.EqualsIgnoreCase(id, conn.Id))
							continue;

						// add otherwise
						dataObjs.Add(conn.Clone());
					}
				}
				return dataObjs.ToArray();
			}
		}

		// Get enabled state for specified entry
		public static bool IsEnabled(string id)
		{
			if (id != null)
			{
				lock (_dataObjects)
				{
					CacheEntry2 cmd = GetCachedCommand(id);
					if (cmd != null)
					{
						return cmd.Enabled;
					}
				}
			}
			// A null or unknown ID reports disabled.
			return false;
		}

		// Set enabled state for specified entry if it exists
		public static void SetEnabled(string id, bool enabled)
		{
			if (id != null)
			{
				lock (_dataObjects)
				{
					CacheEntry2 cmd = GetCachedCommand(id);
					if (cmd != null)
					{
						cmd.Enabled = enabled;
					}
				}
			}
		}

		// Increment/Decrement counter for specified entry if it exists
		public static void AddToCounter(string id, long count)
		{
			if (id != null)
			{
				lock (_dataObjects)
				{
					CacheEntry2 cmd = GetCachedCommand(id);
					if (cmd != null)
					{
						// A negative count lowers the counter; the lock keeps concurrent updates
						// from being lost.
						cmd.Hits += count;
					}
				}
			}
		}

		// Remove entry from list of cached objects
		public static void Remove(string id)
		{
			lock (_dataObjects)
			{
				if (_dataObjects.ContainsKey(id))
					_dataObjects.Take(id);
			}
		}

		// Get cached entry using SQL object itself
		public static CacheEntry2 FindByStatement(IDataStatement sqlStmt)
		{
			// This scan takes no lock itself; GetOrAddId calls it while holding the lock.
			ListEnumerator keys = _dataObjects.GetKeyList();
			while (keys.HasMore())
			{
				CacheEntry2 status = _dataObjects.Get((string)keys.NextItem());
				if (object.ReferenceEquals(sqlStmt, status.GetStatement()))
				{
					return status;
				}
			}
			return null;
		}

		// Get cached entry using key
		private static CacheEntry2 GetCachedCommand(string id)
		{
			// The lock is re-entrant, so callers that already hold it can call this.
			lock (_dataObjects)
			{
                return _dataObjects.ContainsKey(id) ? _dataObjects.Get(id) : null;
			}
		}
	}

	// Represents cached statement
	internal class CacheEntry2
	{
		// Saved only for reference
		public readonly string Id;
		public readonly string DataSource;
		public readonly string OriginalQuery;
		public readonly DateValue Options;

		// Represents whether or not the entry is enabled
		public bool Enabled;

		// Cached counter
		public long Hits;

		// Reference to statement
		private readonly StatementBase sqlStmt;

		// Construct by statement and options
		public CacheEntry2(StatementBase statement, DateValue options)
			: this(statement, NewID(), options, false, 0L)
		{
		}

		// Construct a new entry
		private CacheEntry2(StatementBase statement, string id, DateValue options, bool enabled, long count)
		{
			// Save SQL object obtained from execution
			sqlStmt = statement;

			// Initialize
			Id = id;
			Options = options;
			Enabled = enabled;
			Hits = count;

			// Cache key parameters
			DataSource = sqlStmt.GetContext().GetConnectionName();
			OriginalQuery = sqlStmt.GetQuery().GetOriginal();
		}

		// Get statement
		public IDataStatement GetStatement()
		{
			return sqlStmt;
		}

		// Lazy clone
		public CacheEntry2 Clone()
		{
			// The clone shares the same statement and ID and copies Enabled and Hits, so later
			// changes to the cached entry do not show in it.
			return new CacheEntry2(sqlStmt, Id, Options, Enabled, Hits);
		}

		// Generate a new ID
		private static string NewID()
		{
			string id = Guid.NewGuid().ToString();
			return id;
		}
	}
}
