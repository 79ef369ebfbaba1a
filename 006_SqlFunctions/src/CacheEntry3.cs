/*
 * Stamps a cache entry's creation time and tests whether more than a lifetime in seconds has
 * passed since then; -1 disables expiry.
 */
namespace SqlFunctions
{
internal class CacheEntry3 {
 private long createdAt;

 private int lifetime;

 public CacheEntry3(int c)
 {
  createdAt = SystemHelper.NowUnixMillis();
  lifetime = c;
 }

 public bool IsExpired()
 {
 long c;
 bool e;
  if (lifetime == -1)
  {
   e = false;
  }
  else
  {
   c = SystemHelper.NowUnixMillis();
   // With a lifetime of 30, the entry expires once more than 30000 ms have elapsed.
   e = c - createdAt > lifetime * 1000;
  }
  return e;
 }

 public bool IsExpired(int c)
 {
 long e;
 bool g;
  if (c == -1)
  {
   g = false;
  }
  else
  {
   e = SystemHelper.NowUnixMillis();
   g = e - createdAt > c * 1000;
  }
  return g;
 }
}
}
