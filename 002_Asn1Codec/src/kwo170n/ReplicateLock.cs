/*
 * Base of named locks: Key names the lock, Acquire takes it within a timeout, and Release frees
 * it.
 */
namespace kwo170n
{
	abstract class ReplicateLock
	{
		internal string Key;
		public abstract void Acquire(int timeout);
		public abstract void Release();
	}
}
