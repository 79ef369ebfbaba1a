/*
 * Cache slot holding a value and its store time; expires after runtime seconds.
 */
namespace SqlFunctions
{
	internal sealed class CacheEntry4 {
	  public long Timestamp;
	  public object Value;
	  public bool IsExpired(int runtime) {
		  long diff = SystemHelper.NowUnixMillis() - Timestamp;
		  bool expired = diff > runtime * 1000;
		  return expired;
	  }
	}
}
