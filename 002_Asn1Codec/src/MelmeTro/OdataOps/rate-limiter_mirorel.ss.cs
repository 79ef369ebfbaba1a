/*
 * Enforces per-user request limits with counters held in static fields, so every RateLimiter
 * instance shares them under the lock on syncObj. Each instance is tied to one user, context and
 * response; Enter is called before handling and Leave afterwards. Enter checks the user's
 * concurrent-request limit and then an hourly request quota, writing a 429 response and throwing
 * RateLimiterException when either is reached. Limits come from the user's record in the
 * appGetUsers feed, falling back to site settings, and a limit of zero or less disables that
 * check.
 */
using Asn1Codec;
using System;
using System.Web;

namespace MelmeTro.OdataOps
{
    public class RateLimiter
    {
        /// <summary>
        /// Guards the static counters; Enter and Leave take it with Monitor and release it in
        /// finally.
        /// </summary>
        static object syncObj = new object();

        /// <summary>
        /// Start of the current one-hour window in milliseconds; starting at 0 makes the first
        /// quota check reset the counts.
        /// </summary>
        static long LastRefreshTime = 0;
        static TypedHashtable<string, int> RequestCounts = new TypedHashtable<string, int>(); // the quota count per hour per user
        static TypedHashtable<string, int> ConcurrentRequests = new TypedHashtable<string, int>(); // the current concurrent request count per user
        static int AllConcurrentRequests = 0;     // the current concurrent request count for all

        private string username = null;
        internal MIRORELItem settings = null;
        private bool isEntered = false;
        private HttpResponse response = null;
        private MIRORELContext ctx = null;

        public RateLimiter(string username, MIRORELContext ctx)
        {
            this.ctx = ctx;
            this.username = username;
            // The settings item supplies the default limits used when a user has no value of their
            // own.
            this.settings = ((MIRORELLanguageService)ctx.GetService("language.service")).GetItem("_settings");
            // InvalidRequest writes the 429 status to this response.
            this.response = (HttpResponse)StringUtil.GetPage(ctx).GetResponse();
        }

        /// <summary>
        /// Called when a new request is to be handled. It will check the rate limit, and defer the request if not allowed.
        /// </summary>
        /// <exception cref="RateLimiterException">If the request is not allowed.</exception>
        public void Enter()
        {
            System.Threading.Monitor.Enter(syncObj);
            try
            {
                //////////////////////////////////
                // 1. check concurrent requests
                int count1 = 0;
                // Both user lookups run while the lock is held, so they are serialized with every
                // other Enter and Leave.
                int maxConcurrents = GetUserMaxConcurrent();
                if (maxConcurrents > 0)
                {
                    if (ConcurrentRequests.ContainsKey(username))
                    {
                        count1 = ConcurrentRequests.Get2(username);
                    }

                    // With a limit of 2 and 2 requests in flight, the request is rejected before
                    // any counter changes.
                    if (count1 >= maxConcurrents)
                    {
                        InvalidRequest(429, "Too Many Requests");
                        throw new RateLimiterException(
                            RateLimiterException.CONCURRENT_EXCEED, username +
                            " rate limit exceeded. User Concurrent Requests " + maxConcurrents +
                            " but already requested " + count1 + " times.");
                    }
                }

                //////////////////////////////////
                // 2. check for request count per hour
                int count2 = 0;
                int maxRequests = GetUserMaxRequest();
                if (maxRequests > 0)
                {
                    // Fixed window: once 3600000 ms, one hour, have passed since the last reset,
                    // counts for all users are dropped together, so a user who used up the quota
                    // late in a window can continue right after the reset.
                    if (LastRefreshTime + 3600000 <= Clock.CurrentTimeMillis())
                    {
                        //
                        // Time to refresh the count
                        //
                        RequestCounts = new TypedHashtable<string, int>();
                        LastRefreshTime = Clock.CurrentTimeMillis();
                    }

                    if (RequestCounts.ContainsKey(username))
                    {
                        count2 = RequestCounts.Get2(username);
                    }

                    // With maxRequests 100, a count of 100 is rejected, while a count of 99 passes
                    // and becomes 100.
                    if (count2 >= maxRequests)
                    {
                        InvalidRequest(429, "Too Many Requests");
                        throw new RateLimiterException(
                            RateLimiterException.REQUEST_EXCEED, username +
                            " rate limit exceeded. Quota count is " + maxRequests +
                            " but already requested " + count2 + " times.");
                    }
                }

                //////////////////////////////////
                // 3. pass
                //
                if (maxRequests > 0)
                    RequestCounts.Put(username, count2 + 1);
                if (maxConcurrents > 0)
                    ConcurrentRequests.Put(username, count1 + 1);

                // Counters were increased only after both checks passed, so a rejected request
                // uses neither quota nor a concurrency slot; this flag lets Leave release the
                // slot.
                isEntered = true;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncObj);
            }
        }

        private int GetUserMaxRequest()
        {
            int dft = -1;
            if (ctx != null && !StringUtil.IsNullOrWhiteSpace(username))
            {
                MIRORELItem req = ctx.CreateItem();
                req.SetAttr("userName", username);
                // Reads maxrequest from the first record returned for the user; without a context,
                // a username or a record the value stays -1.
                MIRORELItem[] values = ctx.GetFeed("appGetUsers", req);
                if (values != null && values.Length > 0)
                    dft = StringUtil.ToInt(values[0].GetAttr("maxrequest"));
            }

            // A negative value falls back to defaultmaxrequest from settings, defaulting to 0,
            // which Enter treats as no limit.
            if (dft < 0)
                dft = StringUtil.ToInt(settings.GetAttr("defaultmaxrequest"), 0);
            return dft;

        }

        private int GetUserMaxConcurrent()
        {
            int dft = -1;
            if (ctx != null && !StringUtil.IsNullOrWhiteSpace(username))
            {
                MIRORELItem req = ctx.CreateItem();
                req.SetAttr("userName", username);
                // Same lookup as GetUserMaxRequest but for maxconcurrent, with
                // defaultmaxconcurrent as the fallback.
                MIRORELItem[] values = ctx.GetFeed("appGetUsers", req);
                if (values != null && values.Length > 0)
                    dft = StringUtil.ToInt(values[0].GetAttr("maxconcurrent"));
            }

            if (dft < 0)
                dft = StringUtil.ToInt(settings.GetAttr("defaultmaxconcurrent"), 0);
            return dft;

        }

        /// <summary>
        /// Called when request handling ends.
        /// </summary>
        public void Leave()
        {
            // Does nothing unless Enter completed on this instance, so a rejected request never
            // frees a slot it did not take.
            if (isEntered) {
                 System.Threading.Monitor.Enter(syncObj);
                 try
                 {
                    AllConcurrentRequests--;

                    if (AllConcurrentRequests < 0) {
                        AllConcurrentRequests = 0;
                    }

                    if (ConcurrentRequests.ContainsKey(username))
                    {
                        int c1 = ConcurrentRequests.Get2(username);
                        c1--;
                        // The user's entry is removed when its count reaches zero rather than
                        // being stored as zero.
                        if (c1 <= 0)
                        {
                            ConcurrentRequests.RemoveAndReturn(username);
                        }
                        else
                        {
                            ConcurrentRequests.Put(username, c1);
                        }
                    }
                }
                finally
                {
                  System.Threading.Monitor.Exit(syncObj);
                }
            }
         }

        private void InvalidRequest(int statusCode, String errorMsg)
        {
            // Failures while writing the response are ignored so Enter still goes on to throw its
            // RateLimiterException.
            try
            {
                response.StatusCode = statusCode;
                response.StatusDescription = errorMsg;

                ResponseListenerBase.SetNoCacheHeaders(response);

                MelmeTro.Formatters.tourl.SendAndClose(response);
            }
            catch (Exception)
            {
            }

        }
    }

    internal sealed class RateLimiterException : MIRORELException
    {
        /// <summary>
        /// limitCode tells which check failed: CONCURRENT_EXCEED for the concurrent limit,
        /// REQUEST_EXCEED for the hourly quota.
        /// </summary>
        public const int CONCURRENT_EXCEED = 0;
        public const int REQUEST_EXCEED = 1;

        private int limitCode = 0;

        public RateLimiterException(int limitCode, String message)
            : base("RateLimter", message)
        {
            this.limitCode = limitCode;
        }

        public int GetLimitCode()
        {
            return limitCode;
        }
    }
}
