/*
 * Queries a network time server and turns its reply into UTC and local date-time strings, and can
 * also set the system clock. A caller picks protocol 0 (a text "time?" request on port 37) or
 * protocol 1 (a 48-byte SNTP request on port 123). It then calls i() to query, or J() to query and
 * set the clock. Both go through Execute, which claims the action under the lock on
 * ComponentCore.A, clears old results and sends the request. Execute then calls tK() until cW,
 * parsing the reply, fills utcTime. Only one action may run at a time.
 */
using System;
using System.Threading;
using System.Globalization;

namespace kwo170n
{
    internal sealed class RpC : RvX
    {
        public const int hgb = 1000;

        /// <summary>
        /// Byte offset of the transmit timestamp's whole seconds in an SNTP reply; cW also uses it
        /// plus 4, that is 44 bytes, as the minimum SNTP reply length.
        /// </summary>
        private const int SntpSecondsOffset = 40;

        /// <summary>
        /// Offset of the transmit timestamp's 32-bit binary fraction, read only when the reply
        /// holds at least 48 bytes.
        /// </summary>
        private const int SntpFractionOffset = 44;

        protected internal const int hgf = 0;

        protected internal const int G = 1;

        /// <summary>
        /// 0 selects the text request on port 37, 1 the SNTP packet on port 123; set through
        /// v(int), which checks the range.
        /// </summary>
        protected internal int timeProtocol;

        /// <summary>
        /// 0 while idle, otherwise the action passed to Execute: 1 only queries, 2 also sets the
        /// system clock. Reset in Execute's finally block.
        /// </summary>
        private int pendingAction;

        /// <summary>
        /// Empty until a reply is parsed; Execute's wait loop ends once this becomes non-empty, so
        /// it must be cleared before each request.
        /// </summary>
        private string utcTime;

        private string timeServer;

        private FvE.t state;

        /// <summary>
        /// Starts with protocol 0, port 37 and the fraction flag off; the owner is kept only when
        /// it is an RQd, so YI can forward errors to it.
        /// </summary>
        public RpC(object owner, object site) : base(owner, site)
        {
            state = new FvE.t();
            timeProtocol = 0;
            pendingAction = 0;
            utcTime = "";
            state.jkh = "";
            w = 37;
            timeServer = "clock.nist.gov";
            A = false;
            state.v = null;
            if (owner is RQd)
                state.v = (RQd)owner;
            this.Reset();
        }

        public override void sI()
        {
            this.Reset();
        }

        private void Reset()
        {
            timeProtocol = 0;
            pendingAction = 0;
            utcTime = "";
            state.jkh = "";
            w = 37;
            timeServer = "clock.nist.gov";
            A = false;
        }

        /// <summary>
        /// Runs action 2: queries the server, then sets the system clock from the local time
        /// computed in cW. Blocks until the reply is parsed.
        /// </summary>
        public void J()
        {
            this.T(2);
        }

        /// <summary>
        /// Runs action 1, which only fills the UTC and local strings.
        /// </summary>
        public void i()
        {
            this.T(1);
        }

        /// <summary>
        /// Handles the ReturnSecondsFraction setting: when setting.a() is true it returns the flag
        /// as "True" or "False", otherwise it stores setting.B() into A. Other settings go to the
        /// base.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            string result;
            if (setting.y("ReturnSecondsFraction"))
            {
                if (setting.a())
                    result = "" + A;
                else
                {
                    A = setting.B();
                    result = "";
                }
            }
            else
                result = base.dx(setting);
            return result;
        }

        public int v()
        {
            int action = pendingAction;
            return action;
        }

        internal void L()
        {
            utcTime = (state.jkh = "");
            base.S();
        }

        /// <summary>
        /// Runs base.be() under the same lock Execute uses and clears both result strings; Execute
        /// calls this for action 0.
        /// </summary>
        internal override void be()
        {
            object sync;
            Monitor.Enter(sync = ((ComponentCore)this).A);
            try
            {
                base.be();
                utcTime = (state.jkh = "");
                HashtableProxy.S(((ComponentCore)this).A);
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// True when no action is pending.
        /// </summary>
        public bool O()
        {
            bool idle = (pendingAction == 0);
            return idle;
        }

        public void T(int action)
        {
            this.Execute(action);
        }

        /// <summary>
        /// Action 0 calls be() and returns without sending. Any other action must find
        /// pendingAction at 0, else error 1000 is thrown; the check and the claim share one lock,
        /// so two callers cannot both start. The finally block resets pendingAction and calls
        /// P(false), so a throw from the send or the wait still leaves the component idle.
        /// </summary>
        private void Execute(int action)
        {
            ByteArrayBuilder request;
            int index;
            if (action == 0)
            {
                be();
                return;
            }
            object sync;
            Monitor.Enter(sync = ((ComponentCore)this).A);
            try
            {
                if (pendingAction != 0)
                    throw new CodedException(1000, "Control is busy performing current action.");
                this.L();
                pendingAction = action;
            }
            finally
            {
                Monitor.Exit(sync);
            }
            // Hands the current port w and server name to the base before the request is built.
            tP(w);
            tB(timeServer);
            request = new ByteArrayBuilder();
            try
            {
                // SNTP packet: byte 27 (0x1B) is the standard header for a version 3 client
                // request, followed by 47 zero bytes, 48 in all.
                if (timeProtocol == 1)
                {
                    request.r((byte)27);
                    index = 1;
                    while (index < 48)
                    {
                        request.r((byte)0);
                        index++;
                    }
                }
                else
                    request.m(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("time?"));
                this.P(true);
                this.N(request.D());
                Monitor.Enter(sync = ((ComponentCore)this).A);
                try
                {
                    // cW sets utcTime when the reply arrives; until then tK() is called repeatedly
                    // with the lock held.
                    while (utcTime.CompareTo("") == 0)
                        this.tK();
                }
                finally
                {
                    Monitor.Exit(sync);
                }
            }
            finally
            {
                pendingAction = 0;
                this.P(false);
            }
        }

        public string S()
        {
            string local = state.jkh;
            return local;
        }

        public string a()
        {
            string utc = utcTime;
            return utc;
        }

        public int B()
        {
            int port = w;
            return port;
        }

        public void L(int port)
        {
            w = port;
        }

        public string WQ()
        {
            string server = timeServer;
            return server;
        }

        public void u(string server)
        {
            timeServer = server;
        }

        public int WJ()
        {
            int protocol = timeProtocol;
            return protocol;
        }

        /// <summary>
        /// Only 0 or 1 are accepted, otherwise error 202. The port is reset to the protocol's
        /// default, 123 or 37, so a custom port must be set with L(int) after this call.
        /// </summary>
        public void v(int protocol)
        {
            if (protocol < 0 || protocol > 1)
                throw new CodedException(202, "Invalid Protocol.");
            timeProtocol = protocol;
            if (protocol == 1)
                this.L(123);
            else
                this.L(37);
        }

        /// <summary>
        /// Errors are dropped when the owner was not an RQd.
        /// </summary>
        public override void YI(int code, string message)
        {
            if (state.v != null)
                state.v.tt(code, message);
        }

        /// <summary>
        /// Protocol 0 needs 4 bytes and protocol 1 needs 44; null or shorter data is ignored and
        /// Execute keeps waiting.
        /// </summary>
        public override void cW(byte[] data, string remoteHost, int remotePort)
        {
            int minimumLength = (timeProtocol == 1 ? SntpSecondsOffset : 0) + 4;
            if (data == null || data.Length < minimumLength)
                return;
            try
            {
                // A CodedException from P(false) is swallowed so the reply is still parsed.
                this.P(false);
            }
            catch (CodedException)
            {
            }
            int secondsOffset;
            int fractionOffset;
            secondsOffset = 0;
            fractionOffset = -1;
            if (timeProtocol == 1)
            {
                secondsOffset = SntpSecondsOffset;
                fractionOffset = SntpFractionOffset;
            }
            long seconds;
            long fraction;
            double fractionValue;
            CultureInfo culture;
            DateTime utc;
            DateTime local;
            // The 4 bytes are masked to an unsigned 32-bit count of seconds since 1900-01-01 UTC,
            // the epoch both protocols use.
            seconds = TextByteUtil.L(data, secondsOffset, 4) & 4294967295L;
            fraction = 0L;
            if (fractionOffset > 0 && data.Length >= fractionOffset + 4)
            {
                fraction = TextByteUtil.L(data, fractionOffset, 4) & 4294967295L;
                // The fraction is in units of 2^-32 s; adding 0.00005 before truncating rounds to
                // 4 decimals. For example, 2147483648 gives 0.5, then 5000.5, then 5000.
                fractionValue = (double)fraction / 4.294967296E+09;
                fraction = (long)((fractionValue + 5E-05) * 10000.0);
            }
            culture = new CultureInfo("en-US", false);
            utc = new DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
            // Only whole seconds reach the DateTime; for example, 86400 gives 01/02/1900 00:00:00.
            // seconds*1000 fits in a long for any 32-bit value.
            utc = utc.AddMilliseconds((double)(seconds * 1000L));
            local = utc.ToLocalTime();
            try
            {
                // Only action 2 sets the clock; a failure is reported through dl and does not stop
                // the result strings from being set.
                if (pendingAction == 2)
                    EXa.P(local);
            }
            catch (Exception e)
            {
                string message = "Could not set system time: " + CodedException.P(e);
                dl(new CodedException(ComponentCore.V, message));
            }

            // The en-US culture fixes the format; once utcTime is set, Execute's wait loop ends.
            utcTime = utc.ToString("MM/dd/yyyy HH:mm:ss", culture);
            // With A on, the rounded 4-digit fraction is appended, for example ":05.5000"; for
            // protocol 0 it is always 0000.
            if (A)
                utcTime = utcTime + "." + fraction.ToString("d4");

            state.jkh = local.ToString("MM/dd/yyyy HH:mm:ss", culture);
        }
    }
}
