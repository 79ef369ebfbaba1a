/*
 * Drives periodic cleanup of one QueryCache2. Once started, a System.Threading.Timer fires
 * immediately and then every 15 seconds. Each tick removes every table whose entry has outlived
 * its stored lifetime.
 */
using System.Threading;

namespace SqlFunctions
{
internal sealed class CacheExpiryTimer {
 private QueryCache2 cache;

 private Timer timer;

 public CacheExpiryTimer(QueryCache2 c)
 {
  cache = c;
  timer = null;
 }

 public void StartTimer()
 {
  // Repeated starts are ignored, so AddEntry can call this on every insert.
  if (timer != null)
  {
   return;
  }
  timer = new Timer(new TimerCallback(OnTimer), null, 0, 15000);
 }

 private void ExpireEntries()
 {
  string[] c = cache.GetTableNames();
  string[] h = c; int i = 0; for (; i < h.Length; i++)
  {
   string e = h[i]; CacheEntry3 g = cache.GetEntry(e);
   if (!g.IsExpired())
   {
    continue;
   }
   cache.RemoveTable(e);
  }
 }

 public void StopTimer()
 {
  if (timer != null)
  {
   timer.Dispose();
  }
  timer = null;
 }

 private void OnTimer(object c)
 {
  this.ExpireEntries();
 }
}
}
