using System;
using System.Threading;

namespace MelmeTro.Data
{
	/// <summary>
	/// Summary description for EvdeFenPooling.
	/// </summary>
	internal class EvdeFenConnectionPoolManager : ICData_ConnectionPoolManager
	{
		/// <summary>
		/// The first SetCurrentConnection call creates this instance; later calls keep it and
		/// ignore their userName.
		/// </summary>
		public static ICData_ConnectionPoolManager instance;
		private static Timer cleanupTimer;
		/// <summary>
		/// The table is static, so it is shared by every manager instance, and it is only touched
		/// under lockObject.
		/// </summary>
		private static TList<EvdeFenPooledConnection> poolTable = new TList<EvdeFenPooledConnection>();
		private EvdeFen_BaseDb.EvdeFenPoolProperties poolProperties;

	    private static readonly object lockObject = new object ();

	    public EvdeFenConnectionPoolManager ()
		{
			poolProperties = new EvdeFen_BaseDb.EvdeFenPoolProperties();
			poolProperties.idleTimeout = 0;
			poolProperties.userName = "Data Provider";
		}

	    public EvdeFenConnectionPoolManager (String userName)
	    {
			poolProperties = new EvdeFen_BaseDb.EvdeFenPoolProperties();
			poolProperties.idleTimeout = 0;
			poolProperties.userName = userName;
		}

		public static void SetCurrentConnection(String userName)
		{
			if (instance == null)
				instance = new EvdeFenConnectionPoolManager(userName);
		}

		public ICData_DbConnection GetConnection(String connString)
		{
			ConnectionProperties properties = (ConnectionProperties) Parameters.ParseConnectionString(connString);
			
			// Perform the connection pooling.
			if (StringOps.ToBoolean((String) properties.Get(POOLING), false))
			{
				int maxPoolSize = StringOps.ToInt32((String) properties.Get(MAXPOOLSIZE), 100);
				// The wait is given in seconds and stored in milliseconds; 5 becomes 5000. A value
				// of 0 or less means wait with no limit.
				long waitTime = StringOps.ToInt32((String) properties.Get(WAITTIME), 0) * 1000;
                
				// The idle timeout defaults to 60 seconds, which is 60000 ms. Each pooled call
				// overwrites the value held on this instance.
				poolProperties.idleTimeout = StringOps.ToInt32((String) properties.Get(LIFETIME), 60) * 1000;
				String connect = UniqueConnectionString(properties);

				lock (lockObject)
				{
					if (cleanupTimer == null)
					{
						// The timer period is fixed at the idle timeout in force when the timer is
						// created; later changes to the timeout do not change it.
						cleanupTimer = new Timer(CleanupCallback, null, this.poolProperties.idleTimeout, this.poolProperties.idleTimeout);
					}
					if (waitTime > 0)
					{
						// This turns the relative wait into an absolute deadline, e.g. 5000 ms
						// plus the current time.
						waitTime += CommonFunctions.CurrentTimeMillis();
					}
					// If waitTime is 0 or less, the loop only ends when a connection is returned
					// or creating one throws.
					while (waitTime <= 0 || CommonFunctions.CurrentTimeMillis() < waitTime)
					{
						// Reuse an inactive connection with the same connection settings.
						for (int i = 0; i < poolTable.Count; i++)
						{
							EvdeFenPooledConnection connection = (EvdeFenPooledConnection) poolTable.Get(i);
							if (connection.GetState() == EvdeFenPooledConnection.STATE_DBCONN_INACTIVE && connect.Equals(connection.GetUniqueConnectionString()))
							{
								// First, refresh the time to live.
								connection.ExpireTimeMillis(this.poolProperties.idleTimeout + CommonFunctions.CurrentTimeMillis());

								// Second, mark it as currently in-use.
								connection.SetState(EvdeFenPooledConnection.STATE_DBCONN_ACTIVE);

								// Third, use it.
								return connection;
							}
						}
						// A maxPoolSize of 0 or less means the pool has no size limit.
						if (maxPoolSize <= 0 || poolTable.Count < maxPoolSize)
						{
							// If there are still some spots available, create a new one.
							EvdeFenPooledConnection newConnection = new EvdeFenPooledConnection(this.poolProperties.userName);
							newConnection.ExpireTimeMillis(this.poolProperties.idleTimeout + CommonFunctions.CurrentTimeMillis());
							newConnection.SetState(EvdeFenPooledConnection.STATE_DBCONN_ACTIVE);
							// The key is set before the connection is added, so later lookups can
							// match it.
							newConnection.UniqueConnectionString(connect);
							this.SetPoolProperties(newConnection, properties);
							newConnection.Open();
							poolTable.Add(newConnection);
							return newConnection;
						}

						// Otherwise wait for one to open up.
						CleanupCallback(null);
						// Wait releases the lock until a ReleaseConnection Pulse arrives or 20 ms
						// pass. The loop then checks the table and the deadline again.
						Monitor.Wait(lockObject, 20);
					}
				}

				// We are not going to be able to find a pooled connection.
				throw new ProviderException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}

			// Unpooled connections are never added to the table; the call only prunes expired
			// pooled entries.
			CleanupCallback(null);
			EvdeFenPooledConnection conn = new EvdeFenPooledConnection(this.poolProperties.userName);
			this.SetPoolProperties(conn, properties);
			conn.Open();
			return conn;
		}

		public void ReleaseConnection(ICData_DbConnection connProp)
		{
			EvdeFenPooledConnection prop = (EvdeFenPooledConnection) connProp;
			
			// Return the connection to the pool.
			if (prop != null && prop.GetState() != EvdeFenPooledConnection.STATE_DBCONN_EXPIRED)
			{
				// Reset the state of the database.
				lock (lockObject)
				{		
					if (!IsPooled(prop))
					{
						// Unpooled connections are not in the table, so close them here.
						prop.SetState(EvdeFenPooledConnection.STATE_DBCONN_EXPIRED);
						prop.ClosePermanently();
						return;
					}
					prop.ExpireTimeMillis(this.poolProperties.idleTimeout + CommonFunctions.CurrentTimeMillis());
				    prop.SetState(EvdeFenPooledConnection.STATE_DBCONN_INACTIVE);
				    prop.GetConnection().Reset();
				    Monitor.Pulse(lockObject);
				}
				// Cleanup pool
				CleanupCallback(null);
			}
		}
		
		public void CleanupConnections()
		{
			lock (lockObject)
			{
				for (int i = 0; i < poolTable.Count; i++)
				{
					EvdeFenPooledConnection connection = (EvdeFenPooledConnection) poolTable.Get(i);

					// Check to see if this connection is expired.
					if (connection.GetState() == EvdeFenPooledConnection.STATE_DBCONN_INACTIVE && CommonFunctions.CurrentTimeMillis() >= connection.ExpireTimeMillis())
					{	
						// The index is decremented after RemoveAt so the element that shifted into
						// this slot is still checked.
						poolTable.RemoveAt(i--);
					    try
					    {
					        connection.ClosePermanently();
					    }
					    catch(Exception) 
	                    {
	                        // An expired connection may fail to close; any other problem shows up again on the next database call.
	                    }
					}
				}
			}
		}

		private static bool IsPooled(EvdeFenPooledConnection conn)
		{
			for (int i = 0; i < poolTable.Count; i++)
			{
				if (Object.ReferenceEquals(poolTable.Get(i), conn))
					return true;
			}
			return false;
		}

		private static void CleanupCallback(Object o)
		{
			lock (lockObject)
			{
				for (int i = 0; i < poolTable.Count; i++)
				{
					EvdeFenPooledConnection pooledConnection = (EvdeFenPooledConnection) poolTable.Get(i);

					// Check to see if this connection is expired.
					if (pooledConnection.GetState() == EvdeFenPooledConnection.STATE_DBCONN_INACTIVE && CommonFunctions.CurrentTimeMillis() >= pooledConnection.ExpireTimeMillis())
					{
						poolTable.RemoveAt(i--);
					    // Marking the connection expired makes a later ReleaseConnection on it do
					    // nothing.
					    pooledConnection.SetState(EvdeFenPooledConnection.STATE_DBCONN_EXPIRED);
					    try
					    {
					        pooledConnection.ClosePermanently();
					    }
					    catch (Exception)
					    {
					        // An expired connection may fail to close; any other problem shows up again on the next database call.
					    }
					}
				}

				// If there are no connections left in the table, we should kill the pool so the timer thread will exit, and won't be revived.
				if (poolTable.Count == 0 && cleanupTimer != null)
				{
					cleanupTimer.Dispose();
					cleanupTimer = null;
				}
			}
		}

		/// <summary>
		/// Keys are sorted, so the same settings given in a different order produce the same key.
		/// Pool settings and underscore keys are left out, so requests that differ only in them
		/// share connections.
		/// </summary>
		private static String UniqueConnectionString(ConnectionProperties con)
		{
			ConnectionStringWriter ret = new ConnectionStringWriter();
			KeyList sorted = new KeyList();
			PropertyKeyIterator iter = con.GetKeys();

			while (iter.MoveNext())
				sorted.Add((String) iter.Current());

			// Sort keys.
			sorted.Sort();

			// Loop through and concatenate the sorted keys.
			for (int i = 0; i < sorted.Count; i++)
			{
				String key = (String) sorted.Get(i);
				Object value = con.Get(key);
				if (value is String)
				{
					// The pooling settings and internal properties shouldn't be used for unique matching
					if (!StringOps.Matches(key, POOLING) && !StringOps.Matches(key, MAXPOOLSIZE) && !StringOps.Matches(key, WAITTIME) && !StringOps.Matches(key, LIFETIME) && !key.StartsWith("_"))
						ret.Append(key, (String) value);
				}
			}
			return ret.GetString();
		}

		/// <summary>
		/// Every property is copied, including the pool settings that the key leaves out.
		/// </summary>
		private void SetPoolProperties(EvdeFenConnectionManager conn, ConnectionProperties properties)
		{
			PropertyKeyIterator iter = properties.GetKeys();
			while (iter.MoveNext())
			{
				String key = (String) iter.Current();
				conn.SetConnectionProperty(key, (String) properties.Get(key));
			}
		}

		public static readonly String POOLING = "useconnectionpooling";
		protected internal static readonly String MAXPOOLSIZE = "poolmaxsize";
		protected internal static readonly String WAITTIME = "poolwaittime";
		protected internal static readonly String LIFETIME = "poolidletimeout";
	}
}
