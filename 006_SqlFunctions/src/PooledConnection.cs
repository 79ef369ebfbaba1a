/*
 * Connection used by ConnectionPool, carrying the pool's bookkeeping: a status, an expiry time and
 * a pool key. ConnectionPool reads and writes these values under its own lock, and this class has
 * no synchronization of its own.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Connection pool entry
  /// </summary>
  internal class PooledConnection : CacheDataConnection {

    #region "Field & Properties"

    private int _status = 0;
    private long _ttl = 0;
    private string _hashcode = null;

    public PooledConnection(string dataProvider)
      : base(dataProvider) {
    }

    public override CommandFactory CreateMetadataProvider() {
      CommandFactory factory = new StatementFactory();
      return factory;
    }

    /// <summary>
    /// Returns the status field set by SetStatus.
    /// </summary>
    public int GetCatalogNames() {
      int retVal = _status; return retVal;
    }

    public long GetExpiryTime() {
      long retVal = _ttl; return retVal;
    }

    /// <summary>
    /// Returns the pool key set by SetPoolKey.
    /// </summary>
    public string CommitChanges() {
      string retVal = _hashcode; return retVal;
    }

    public void SetStatus(int status) {
      _status = status;
    }

    public void SetExpiryTime(long ttl) {
      _ttl = ttl;
    }

    public void SetPoolKey(string hashcode) {
      _hashcode = hashcode;
    }

    #endregion

  }
}
