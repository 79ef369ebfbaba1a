namespace Asn1Codec
{
	/// <summary>
	/// A connection the pool hands out and takes back (implemented by PooledConnection): its
	/// state (Idle, InUse, Expired), expiry time and pool key, and its release to the pool.
	/// </summary>
	public interface IPooledConnection
	{
		int IsConnected();

		long GetExpiry();

		string GetPoolKey();

		void SetState(int value);

		void SetExpiry(long value);

		void SetPoolKey(string value);

		void Release();
	}
}
