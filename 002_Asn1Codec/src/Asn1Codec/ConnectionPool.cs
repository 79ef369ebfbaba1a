/*
 * Hands out data connections for a connection string, pooling them or not depending on its
 * useconnectionpooling entry. Pooled connections sit in one static list that every instance
 * shares, guarded by syncRoot. Each pooled connection carries a state (Idle, InUse or Expired), an
 * expiry and a pool key built from its non-pooling properties. Acquire reuses or creates
 * connections and marks them InUse, and ReleaseConn sets them back to Idle with a fresh expiry.
 * RemoveExpired runs from a static timer and after acquire and release; it closes Idle connections
 * past their expiry and drops the timer once the list is empty.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;
using EvdeFen.Sql;
namespace Asn1Codec {
public class ConnectionPool : global::EvdeFen.Sql.IConnectionPool
{

	/// <summary>
	/// Process-wide pool, set once by Initialize; PooledConnection.Release hands connections back
	/// through it.
	/// </summary>
	public static global::EvdeFen.Sql.IConnectionPool Instance;

	/// <summary>
	/// Names of the properties that steer pooling; BuildPoolKey leaves all four out of the key, so
	/// different pool settings do not split the pool.
	/// </summary>
	public static readonly string UseConnectionPooling = "useconnectionpooling";

	protected internal static readonly string PoolMaxSize = "poolmaxsize";

	protected internal static readonly string PoolWaitTime = "poolwaittime";

	protected internal static readonly string PoolIdleTimeout = "poolidletimeout";

	private static readonly object syncRoot = new object();

	/// <summary>
	/// Shared by every ConnectionPool instance, and read or changed only inside lock(syncRoot).
	/// </summary>
	private static TypedStack<global::Asn1Codec.PooledConnection> connections = new TypedStack<global::Asn1Codec.PooledConnection>();

	/// <summary>
	/// Created on the first pooled Acquire and cleared by RemoveExpired when the list empties.
	/// </summary>
	private static System.Threading.Timer cleanupTimer;

	private string providerName;

	/// <summary>
	/// Milliseconds: the PoolIdleTimeout result times 1000, so 60 gives 60000. It serves as the
	/// timer interval and is added to Clock.F() for every expiry.
	/// </summary>
	private int idleTimeout = 0;

	public ConnectionPool()
	{
		providerName = "Data Provider";
	}

	public ConnectionPool(string providerName)
	{
		this.providerName = providerName;
	}

	public static void Initialize(string providerName)
	{
		if (Instance == null) {
			Instance = new global::Asn1Codec.ConnectionPool(providerName);
		}
	}

	public global::EvdeFen.Sql.IDataConnection Acquire(string connectionString)
	{
		object properties = global::Asn1Codec.ParameterBinder.Y(connectionString);
		if (StringUtil.rg((string)((ObjectHashtable)properties).Get(UseConnectionPooling), false)) {
			// A maxSize of 0 or below removes the size limit in the creation check below.
			int maxSize = StringUtil.rW((string)((ObjectHashtable)properties).Get(PoolMaxSize), 100);
			// A PoolWaitTime result of 0 leaves deadline at 0, so the loop has no time limit; a
			// result of 5 becomes 5000, which is then added to Clock.F().
			long deadline = StringUtil.rW((string)((ObjectHashtable)properties).Get(PoolWaitTime), 0) * 1000;
			idleTimeout = StringUtil.rW((string)((ObjectHashtable)properties).Get(PoolIdleTimeout), 60) * 1000;
			string poolKey = BuildPoolKey(properties as ObjectHashtable);
			lock (syncRoot) {
				if (cleanupTimer == null) {
					// idleTimeout is both the due time and the period, so expired connections are
					// swept once per idle interval.
					cleanupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ConnectionPool.RemoveExpired), (object)null, idleTimeout, idleTimeout);
				}
				if (deadline > 0) {
					deadline += Clock.F();
				}
				// Each pass scans for a reusable connection, creates one if there is room, and
				// otherwise purges expired connections and calls ArrayCopyHelper.B on syncRoot
				// before scanning again.
				while (deadline <= 0 || Clock.F() < deadline) {
					int index;
					for (index = 0; index < connections.GetCount(); index++) {
						global::Asn1Codec.PooledConnection pooled = connections.ReadAt(index);
						// Reuse needs an Idle connection whose key matches through StringsEqual;
						// the first match in list order wins and gets a fresh expiry.
						if ((pooled.IsConnected() == global::Asn1Codec.PooledConnection.Idle && MelmeTro.unauth_rst.StringsEqual<string, string>(poolKey, pooled.GetPoolKey(), 671, 738))) {
							pooled.SetExpiry(idleTimeout + Clock.F());
							pooled.SetState(global::Asn1Codec.PooledConnection.InUse);
							return pooled as global::Asn1Codec.PooledConnection;
						}
					}
					// The new connection is marked InUse and keyed, then opened, and only then
					// added to the list, so a throwing OpenConnection never leaves it in the pool.
					if (maxSize <= 0 || connections.GetCount() < maxSize) {
						global::Asn1Codec.PooledConnection created = new global::Asn1Codec.PooledConnection(providerName);
						(created as global::Asn1Codec.PooledConnection).SetExpiry(idleTimeout + Clock.F());
						(created as global::Asn1Codec.PooledConnection).SetState(global::Asn1Codec.PooledConnection.InUse);
						(created as global::Asn1Codec.PooledConnection).SetPoolKey(poolKey);
						this.ApplyProperties(created as global::Asn1Codec.PooledConnection, (ObjectHashtable)properties);
						(created as global::Asn1Codec.PooledConnection).OpenConnection();
						global::EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(connections, created as global::Asn1Codec.PooledConnection, 893, 'ͫ');
						return created as global::Asn1Codec.PooledConnection;
					}
					// With the pool full and no idle match, purging expired connections can lower
					// the count enough for the next pass to create one.
					RemoveExpired((object)null);
					ArrayCopyHelper.B(syncRoot, 20);
				}
				// This is reached only after a positive deadline has passed.
				throw new MelmeTro.MIRORELException("EvdeFenPooledConnection", "Timeout exceeded when opening pooled connection.");
			}
		}
		// With pooling off, each call opens a new connection that never enters the list and gets
		// no key or expiry.
		RemoveExpired((object)null);
		global::Asn1Codec.PooledConnection connection = new global::Asn1Codec.PooledConnection(providerName);
		this.ApplyProperties(connection, (global::Asn1Codec.ObjectHashtable)properties);
		connection.OpenConnection();
		return connection as global::Asn1Codec.PooledConnection;
	}

	public void ReleaseConn(global::EvdeFen.Sql.IDataConnection connection)
	{
		object pooled = (global::Asn1Codec.PooledConnection)connection;
		// Connections already Expired, whether closed or purged, are ignored; any other becomes
		// Idle with a new expiry and has its data access Reset.
		if ((global::Asn1Codec.PooledConnection)pooled != null && !(((global::Asn1Codec.PooledConnection)pooled).IsConnected() == global::Asn1Codec.PooledConnection.Expired)) {
			lock (syncRoot) {
				((global::Asn1Codec.PooledConnection)pooled).SetExpiry(idleTimeout + Clock.F());
				(pooled as global::Asn1Codec.PooledConnection).SetState(global::Asn1Codec.PooledConnection.Idle);
				(pooled as global::Asn1Codec.PooledConnection).GetDataAccess().Reset();
				ArrayCopyHelper.N(syncRoot);
			}
			// Called outside the lock; RemoveExpired takes syncRoot itself.
			RemoveExpired((object)null);
		}
	}

	/// <summary>
	/// Removes and closes only Idle connections whose expiry has passed; unlike RemoveExpired, it
	/// neither marks them Expired nor touches the timer.
	/// </summary>
	public void ClearAll()
	{
		lock (syncRoot) {
			for (int index = 0; index < connections.GetCount(); index++) {
				global::Asn1Codec.PooledConnection pooled = connections.ReadAt(index);
				if ((pooled as global::Asn1Codec.PooledConnection).IsConnected() == global::Asn1Codec.PooledConnection.Idle && (pooled as global::Asn1Codec.PooledConnection).GetExpiry() <= Clock.F()) {
					connections.DeleteAt(index);
					// Steps back after DeleteAt so the next iteration reads the same slot again.
					index--;
					try {
						pooled.CloseConnection();
					} catch (System.Exception) {
					}
				}
			}
		}
	}

	private static void RemoveExpired(object state)
	{
		lock (syncRoot) {
			for (int index = 0; index < connections.GetCount(); index++) {
				global::Asn1Codec.PooledConnection pooled = connections.ReadAt(index);
				if ((pooled as global::Asn1Codec.PooledConnection).IsConnected() == global::Asn1Codec.PooledConnection.Idle && (pooled as global::Asn1Codec.PooledConnection).GetExpiry() <= Clock.F()) {
					connections.DeleteAt(index);
					index--;
					(pooled as global::Asn1Codec.PooledConnection).SetState(global::Asn1Codec.PooledConnection.Expired);
					try {
						(pooled as global::Asn1Codec.PooledConnection).CloseConnection();
					} catch (System.Exception) {
					}
				}
			}
			// Once the list is empty, the timer goes through TripleDesHelper.H and its reference
			// is cleared, so the next pooled Acquire creates a new timer.
			if (connections.GetCount() == 0 && cleanupTimer != null) {
				TripleDesHelper.H<System.Threading.Timer>(cleanupTimer, 990, 'ί');
				cleanupTimer = null;
			}
		}
	}

	/// <summary>
	/// Collects every property name and passes the list to sysdatetime.M. It then appends each
	/// string-valued property to a CipherWriter, skipping the four pooling settings and names that
	/// pass HasPrefix with "_". For example, {server=a, poolmaxsize=5} and {server=a,
	/// poolmaxsize=9} both append only server=a.
	/// </summary>
	private static string BuildPoolKey(ObjectHashtable properties)
	{
		object builder = new global::Asn1Codec.CipherWriter();
		object names = new global::Asn1Codec.ObjectStack2();
		object keys = properties.GetKeyList();
		while (((global::Asn1Codec.ArrayListEnumerator)keys).HasNext()) {
			global::EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>((global::Asn1Codec.ObjectStack2)names, (string)((global::Asn1Codec.ArrayListEnumerator)keys).Next(), 330, 'Ŝ');
		}
		MelmeTro.Formatters.sysdatetime.M<System.Collections.ArrayList>(names as global::Asn1Codec.ObjectStack2, '\u008B', 142);
		for (int index = 0; index < ((global::Asn1Codec.ObjectStack2)names).GetCount(); index++) {
			string name = (string)(names as global::Asn1Codec.ObjectStack2).GetAt(index);
			object value = properties.Get(name);
			if (value is string) {
				if ((global::Asn1Codec.StringUtil.ru(name, UseConnectionPooling) || global::Asn1Codec.StringUtil.ru(name, PoolMaxSize) || global::Asn1Codec.StringUtil.ru(name, PoolWaitTime) || global::Asn1Codec.StringUtil.ru(name, PoolIdleTimeout) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "_", 896, 936))) {
					continue;
				}
				(builder as global::Asn1Codec.CipherWriter).Append(name, (string)value);
			}
		}
		return (builder as global::Asn1Codec.CipherWriter).Build();
	}

	/// <summary>
	/// Copies every property onto the connection, including pooling settings and "_" names; each
	/// value is cast to string, so a non-string value throws InvalidCastException.
	/// </summary>
	private void ApplyProperties(global::Asn1Codec.ApiServerConnectionBase connection, global::Asn1Codec.ObjectHashtable properties)
	{
		object keys = properties.GetKeyList();
		while ((keys as global::Asn1Codec.ArrayListEnumerator).HasNext()) {
			string name = (string)((global::Asn1Codec.ArrayListEnumerator)keys).Next();
			string value = (string)properties.Get(name);
			connection.SetConnectionProperty(name, value);
		}
	}

}
}
