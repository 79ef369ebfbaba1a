/*
 * Wraps another njT and retries its setup and fetch calls when they throw EHM. The attempt limit
 * comes from the connection, then the process options, then a built-in default. WA runs the
 * child's setup, Wl fetches its items, and N exposes the errors gathered along the way. The wait
 * time, the limit, the child and the error list live in one ROB.e object that all these methods
 * share. The attempt count sits on the wrapper and is shared by WA and Wl.
 */
using System;
using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
    internal class nQB : njT
    {
        private IConnectionInfo connection;

        private int attempts;

        private ROB.e state;

        /// <summary>
        /// Default attempt limit, used when neither the connection nor the process options give
        /// one.
        /// </summary>
        public const int K = 4;

        /// <summary>
        /// Default starting wait, used when neither source gives a retry wait time.
        /// </summary>
        public const int e = 2000;

        public nQB(IConnectionInfo connection, njT child)
        {
            state = new ROB.e();
            // Must be assigned before the two lookups below, which read connection properties from
            // it.
            this.connection = connection;
            state.K = (child as njT);
            state.E = new ng<EHM>();
            this.attempts = 0;
            int retryWaitTime = this.GetRetryWaitTime();
            state.f = retryWaitTime;
            int numAttempts = this.GetMaximumRetries();
            state.l = numAttempts;
        }

        public void WA()
        {
            bool call = false;
            // The attempt counter is never reset, so failures here lower the attempts left for a
            // later Wl. When every attempt fails, the method returns without throwing and the
            // errors stay in the list for N.
            while (!this.HasReachedRetryLimit())
            {
                try
                {
                    state.K.WA();
                    call = true;
                    break;
                }
                catch (EHM error)
                {
                    // Passes the current wait to SendEmail.R before RegisterRetry doubles it. With
                    // the default, the first failure passes 2000, the next 4000, then 8000.
                    SendEmail.R(state.f, 'ǋ', 'ƻ');
                    this.RegisterRetry(error);
                }
            }
            if (call)
            {
                // A success discards the errors recorded by the failed attempts before it.
                state.E.Clear();
            }
        }

        public void m()
        {
            state.K.WA();
        }

        public ng<IScriptItem> Wl()
        {
            bool call = false;
            object retval = null;
            while (!this.HasReachedRetryLimit())
            {
                try
                {
                    retval = state.K.Wl();
                    call = true;
                    break;
                }
                catch (EHM error)
                {
                    SendEmail.R(state.f, 'À', '°');
                    this.RegisterRetry(error);
                    try
                    {
                        // After a failed fetch the child's setup is run again. A failure there is
                        // only recorded and does not count as an attempt.
                        this.m();
                    }
                    catch (EHM setupError)
                    {
                        state.E.Add(setupError);
                    }
                }
            }
            if (call)
            {
                state.E.Clear();
            }
            // Stays null when every attempt failed.
            ng<IScriptItem> result = (ng<IScriptItem>)retval;
            return result;
        }

        public ng<EHM> N()
        {
            object result = state.E;
            return result as ng<EHM>;
        }

        private bool HasReachedRetryLimit()
        {
            bool result = this.attempts >= state.l;
            return result;
        }

        private void RegisterRetry(EHM error)
        {
            this.attempts++;
            state.f = state.f * 2;
            state.E.Add(error);
            if (this.connection is nvL)
            {
                ((nvL)this.connection).et(ProviderLogMessages.E("Retrying the request attempt number [{0}] after finding error: {1}", new object[]
                {
                    this.attempts,
                    StringTools.FK((Exception)error)
                }), 2);
            }
        }

        private int GetRetryWaitTime()
        {
            int result;
            int retryWaitTime = 0;
            try
            {
                // FK's fallback of -1, or a ua thrown while reading, sends the lookup on to the
                // process option and then to the default. Unlike the attempt limit, a wait of 0 is
                // kept.
                retryWaitTime = StringTools.FK(this.connection.GetConnectionProperty("RetryWaitTime"), -1);
            }
            catch (ua)
            {
                retryWaitTime = -1;
            }
            if (retryWaitTime > -1)
            {
                result = retryWaitTime;
            }
            else
            {
                if (ProcessOptions.A.v(OptionKey.QV) > -1)
                {
                    result = ProcessOptions.A.v(OptionKey.QV);
                }
                else
                {
                    result = e;
                }
            }
            return result;
        }

        private int GetMaximumRetries()
        {
            int result;
            int numRetries = 0;
            try
            {
                numRetries = StringTools.FK(this.connection.GetConnectionProperty("MaximumRequestRetries"), -1);
            }
            catch (ua)
            {
                numRetries = -1;
            }
            if (numRetries > -1)
            {
                result = numRetries;
            }
            else
            {
                if (ProcessOptions.A.v(OptionKey.Qs) > -1)
                {
                    result = ProcessOptions.A.v(OptionKey.Qs);
                }
                else
                {
                    result = 4;
                }
            }
            // A configured 0 is raised to 1, so the wrapped call runs at least once. The limit
            // counts total tries, not retries after the first: with 4, WA calls the child up to
            // four times.
            if (result <= 0)
            {
                result = 1;
            }
            return result;
        }
    }
}
