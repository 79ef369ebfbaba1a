using System;
using EvdeFen.Sql;
using EvdeFen;
using System.Threading;

namespace SqlFunctions {
  /// <summary>
  /// Connection pool
  /// </summary>
  internal class ConnectionPool : EvdeFen.Sql.IConnectionPool {

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public ConnectionPool() {
      _dataProvider = "Data Provider";
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dataProvider">Data provider name</param>
    public ConnectionPool(string dataProvider) {
      _dataProvider = dataProvider;
    }

    /// <summary>
    /// Create pool instance if necessary
    /// </summary>
    /// <param name="dataProvider">Data provider name</param>
    public static void Initialize(string dataProvider) {
      // There is no lock here, so two threads calling this at once can both create an instance and
      // the last write wins.
      if(Instance == null) {
        Instance = new ConnectionPool(dataProvider);
      }
    }

    #endregion

    #region Connection Pool

    /// <summary>
    /// Get a connection from pool
    /// </summary>
    /// <param name="connectionString">Connection string</param>
    /// <returns>IDataConnection object</returns>
    public IDataConnection Acquire(string connectionString) {
      // Property keys are compared in lower case elsewhere, for example "useconnectionpooling".
      ExtraInfoMap connInfo = SchemaHelper.ParseParameters(connectionString);

      // Return raw connection if connection pooling is not enabled
      if(Utilities.ParseBool((string)connInfo.GetValue(UseConnectionPooling), false)) {
        int maxSize = Utilities.ParseInt((string)connInfo.GetValue(PoolMaxSize), 100);
        // Seconds are converted to milliseconds. Zero or less means wait without limit; for
        // example, 5 gives an absolute deadline of now plus 5000 ms.
        long deadline = Utilities.ParseInt((string)connInfo.GetValue(PoolWaitTime), 0) * 1000;
        // This is an instance field, so each Acquire overwrites the idle timeout used by later
        // releases.
        _idleTimeout = Utilities.ParseInt((string)connInfo.GetValue(PoolIdleTimeout), 60) * 1000;
        string hashcode = CreateHashCode(connInfo);
        lock(LOCK) {
          if(cleaner == null) {
            // The sweep timer runs every idle-timeout interval and is disposed again by
            // ReleaseExpired once the pool is empty.
            cleaner = new Timer(new TimerCallback(ReleaseExpired), null, _idleTimeout, _idleTimeout);
          }
          if(deadline > 0)
            deadline += SystemHelper.NowUnixMillis();
          // Loops until an entry is returned; with no deadline this can block forever while the
          // pool stays full.
          while(deadline <= 0 || SystemHelper.NowUnixMillis() < deadline) {
            // Reuse an idle connection with the same settings
            for(int i = 0; i < pool.GetCount(); i++) {
              PooledConnection entry = pool.PeekAt(i);
              if(entry.GetCatalogNames() == NOT_USED && hashcode.Equals(entry.CommitChanges())) {
                // Reusing an entry pushes its expiry one idle timeout into the future.
                entry.SetExpiryTime(_idleTimeout + SystemHelper.NowUnixMillis());
                entry.SetStatus(USED);
                return entry;
              }
            }
            // Create a new pooled connection if the pool is not full
            if(maxSize <= 0 || pool.GetCount() < maxSize) {
              PooledConnection poolConn = new PooledConnection(_dataProvider);
              poolConn.SetExpiryTime(_idleTimeout + SystemHelper.NowUnixMillis());
              poolConn.SetStatus(USED);
              poolConn.SetPoolKey(hashcode);
              SetConnectionProperties(poolConn, connInfo);
              // Open runs while the pool lock is held, so a slow connect blocks every other
              // Acquire and Release. If Open throws, the entry is never added to the pool.
              poolConn.Open();
              pool.Add(poolConn);
              return poolConn;
            }
            // The pool is full, so expired idle entries are evicted to free slots before waiting.
            ReleaseExpired(null);
            // Waits up to 20 ms on the lock; ReleaseConn signals it when an entry is returned to
            // the pool.
            LockHelper.Wait(LOCK, 20);
          }
        }
        throw new NamedException("EvdeFenPooledConnection", "Create connection timeout.");
      }

      // Raw connections are never added to the pool, but this call still sweeps expired pooled
      // entries.
      ReleaseExpired(null);
      PooledConnection rawConn = new PooledConnection(_dataProvider);
      SetConnectionProperties(rawConn, connInfo);
      rawConn.Open();
      return rawConn;
    }

    /// <summary>
    /// Release an pooled connection
    /// Called to indicate the connection is no longer to be used
    /// </summary>
    /// <param name="conn">The connection to release</param>
    public void ReleaseConn(IDataConnection conn) {
      // The cast runs before the null check; a null connection still reaches the return because
      // casting null succeeds.
      PooledConnection c = (PooledConnection)conn;
      if(conn == null)
        return;
      // An entry with status NOT_USED is either a raw connection or one already released, so it is
      // closed instead of being returned to the pool.
      if(c.GetCatalogNames() == NOT_USED) {
        c.Close();
      }
      else {
        lock(LOCK) {
          c.SetExpiryTime(_idleTimeout + SystemHelper.NowUnixMillis());
          c.SetStatus(NOT_USED);
          // Wakes the threads in Acquire that wait for a free slot.
          LockHelper.PulseAll(LOCK);
        }
        ReleaseExpired(null);
      }
    }

    /// <summary>
    /// Close and remove the expired idle connections in the pool
    /// </summary>
    public void ClearAll() {
      int i;
      PooledConnection entry;
      lock(LOCK) {
        for(i = 0; i < pool.GetCount(); i++) {
          entry = pool.PeekAt(i);
          if(entry.GetCatalogNames() == NOT_USED && entry.GetExpiryTime() <= SystemHelper.NowUnixMillis()) {
            // Decrementing i after removal keeps the next entry from being skipped.
            pool.RemoveIndex(i);
            i--;
            try {
              // Close errors are ignored so that one bad entry does not stop the sweep.
              entry.Close();
            }
            catch(Exception) {}
          }
        }
      }
    }

    /// <summary>
    /// Release all expired idle connections in the pool
    /// </summary>
    private static void ReleaseExpired(object state) {
      int i;
      PooledConnection entry;
      lock(LOCK) {
        for(i = 0; i < pool.GetCount(); i++) {
          entry = pool.PeekAt(i);
          if(entry.GetCatalogNames() == NOT_USED && entry.GetExpiryTime() <= SystemHelper.NowUnixMillis()) {
            pool.RemoveIndex(i);
            i--;
            try {
              entry.Close();
            }
            catch(Exception) {}
          }
        }
        // Disposing the timer once the pool is empty stops periodic sweeps; the next pooled
        // Acquire creates a new timer.
        if(pool.GetCount() == 0 && cleaner != null) {
          cleaner.Dispose();
          cleaner = null;
        }
      }
    }
    
    #endregion

    #region Helper Functions

    /// <summary>
    /// Create a hash string to keep track the connection pool entries
    /// </summary>
    /// <param name="connInfo">Connection info</param>
    /// <returns>Connection string hash</returns>
    private static string CreateHashCode(ExtraInfoMap connInfo) {
      ConnectionStringBuilder sb = new ConnectionStringBuilder();
      ObjectList codes = new ObjectList();
      ListEnumerator ienum = connInfo.GetKeys();
      while(ienum.HasMore()) {
        string code = (string)ienum.NextItem();
        codes.Add(code);
      }
      // Keys are sorted so that the same settings given in a different order produce the same pool
      // key.
      codes.Sort();
      for(int i = 0; i < codes.GetCount(); i++) {
        string code = (string)codes.GetAt(i);
        object val = connInfo.GetValue(code);
        if(!(val is string))
          continue;
        string v = (string)val;
        // Pool-tuning keys are left out of the key, so connections that differ only in pool
        // settings can share entries.
        if(Utilities.EqualsIgnoreCase(code, UseConnectionPooling) ||
           Utilities.EqualsIgnoreCase(code, PoolMaxSize) ||
           Utilities.EqualsIgnoreCase(code, PoolWaitTime) ||
           Utilities.EqualsIgnoreCase(code, PoolIdleTimeout)) {
          continue;
        }
        // Keys starting with "_" are internal properties and do not affect pool identity.
        if(code.StartsWith("_"))
          continue;
        sb.AppendPair(code, v);
      }
      string hc = sb.BuildString();
      return hc;
    }

    /// <summary>
    /// Copy properties from connection info to database connection
    /// </summary>
    /// <param name="conn">Connection object</param>
    /// <param name="connInfo">Connection info</param>
    private void SetConnectionProperties(CacheDataConnection conn, ExtraInfoMap connInfo) {
      ListEnumerator ienum = connInfo.GetKeys();
      while(ienum.HasMore()) {
        string key = (string)ienum.NextItem();
        // The cast assumes every parsed value is a string; a non-string value would throw here,
        // while CreateHashCode skips such values.
        string v = (string)connInfo.GetValue(key);
        conn.SetConnectionProperty(key, v);
      }
    }
    
    #endregion

    #region Member Variables
    
    // Preserved connection pool configuration property names
    public static readonly string UseConnectionPooling = "useconnectionpooling";
    protected internal static readonly string PoolMaxSize = "poolmaxsize";
    protected internal static readonly string PoolWaitTime = "poolwaittime";
    protected internal static readonly string PoolIdleTimeout = "poolidletimeout";

    // Connection pool object lock
    private static readonly object LOCK = new object();

    // Connection status in the pool
    private static readonly int NOT_USED = 0;
    private static readonly int USED = 1;

    // Actual pool entry count
    private static TypedList<PooledConnection> pool = new TypedList<PooledConnection>();

    // Singleton
    public static EvdeFen.Sql.IConnectionPool Instance;

    // The data provider this connection pool is created for
    private string _dataProvider = null;

    // A thread steping in to close all expired idle connections
    // periodically when there are no new connections being established
    private static Timer cleaner = null;
    /// <summary>
    /// Milliseconds; this stays 0 until the first pooled Acquire, so a release before that makes
    /// the entry expire at once.
    /// </summary>
    private int _idleTimeout = 0;
    
    #endregion

  }
}
