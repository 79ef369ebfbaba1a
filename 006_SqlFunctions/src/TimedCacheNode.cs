/*
 * Shared base of the metadata cache nodes. It holds the connection and a lookup key that
 * subclasses fill, and reports its age in seconds since construction against a given limit.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
internal abstract class TimedCacheNode {
 protected internal string normalizedName;

 protected internal IDataConnection connection;

 private long createdAt;

 protected internal TimedCacheNode(IDataConnection c)
 {
  connection = c;
  createdAt = SystemHelper.NowUnixMillis();
 }

 public bool IsExpired(int c)
 {
 long e;
 bool g;
  if (!(createdAt >= 0L))
  {
   g = false;
  }
  else
  {
   e = SystemHelper.NowUnixMillis() - createdAt;
   g = e > c * 1000;
  }
  return g;
 }
}
}
