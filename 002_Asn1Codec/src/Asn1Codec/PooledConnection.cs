/*
 * Connection that carries the bookkeeping ConnectionPool relies on: a state (Idle 0, InUse 1,
 * Expired 2), an expiry value and a pool key. Closing always marks it Expired, and Release closes
 * it before handing it to ConnectionPool.Instance.
 */
using System;

namespace Asn1Codec
{
	public class PooledConnection : global::Asn1Codec.ApiServerConnectionBase, global::Asn1Codec.IPooledConnection
	{

		public PooledConnection(string providerName) : base(providerName)
		{
			// Starts Idle with zero expiry and no key; the pooled path of ConnectionPool.Acquire
			// sets all three.
			state = 0;
			LastTicks = 0L;
			ConnectionLabel = null;
		}

		public override global::Asn1Codec.StatementCache CreateDataContext()
		{
			object factory = new global::Asn1Codec.CacheStatementFactory();
			return factory as global::Asn1Codec.StatementCache;
		}

		public int IsConnected()
		{
			return state;
		}

		public long GetExpiry()
		{
			long value = LastTicks;
			return value;
		}

		public string GetPoolKey()
		{
			System.IConvertible value = ConnectionLabel;
			return (string)(object)value;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void SetExpiry(long value)
		{
			LastTicks = value;
		}

		public void SetPoolKey(string value)
		{
			ConnectionLabel = value;
		}

		public void Release()
		{
			// A connection already Expired is neither closed again nor passed to the pool.
			if (state != Expired) 
			{
				CloseConnection();
				try 
				{
					if (ConnectionPool.Instance != null) 
					{
						ConnectionPool.Instance.ReleaseConn(this);
					}
				} 
				catch (System.Exception ex) 
				{
					// A failure from ReleaseConn is rethrown as a CoreException carrying the text
					// of StringUtil.cP(ex).
					throw new MelmeTro.MIRORELException("CoreException", StringUtil.cP(ex));
				}
			}
		}

		public override void CloseConnection()
		{
			// State is set before the base close, so the connection counts as Expired even if
			// base.CloseConnection throws.
			state = Expired;
			base.CloseConnection();
		}

		public static readonly int Idle = 0;

		public static readonly int InUse = 1;

		public static readonly int Expired = 2;

		private int state;
	}
}
