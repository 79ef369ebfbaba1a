/*
 * Traces the route to a host hop by hop and keeps one Rig record per hop. Rid.P sends one probe
 * per hop and waits under lock A until lb, which handles incoming ICMP messages, marks that hop's
 * slot in state.e, or until the hop times out. Each hop is then reported through K, which can
 * start an asynchronous name lookup that OnHostResolved completes. The counter l tracks finished
 * hops so the trace can wait for all lookups before it clears busy. RiS owns an Eii handle,
 * releases it at most once, and compares instances by handle fields and stored key values.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace kwo170n
{
    /// <summary>
    /// Per-hop record. Address and round-trip time live in result, host name and error details in
    /// fields, and n holds the millisecond timestamp at which the probe was sent.
    /// </summary>
    internal sealed class Rig : ICloneable
    {
        private string hostName;

        private int errorCode;

        private string errorDescription;

        internal long n = 0L;

        private Fu.C result = new Fu.C();

        public Rig(string address, string host, int time)
        {
            result.u = address;
            hostName = host;
            result.y = time;
        }

        public Rig()
        {
            result.u = "";
            hostName = "";
            result.y = 0;
            errorCode = 0;
            errorDescription = "";
        }

        public string f()
        {
            return result.u;
        }

        public string K()
        {
            return hostName;
        }

        public int E()
        {
            return result.y;
        }

        public int w()
        {
            return errorCode;
        }

        public string v()
        {
            return errorDescription;
        }

        public void y(string address)
        {
            result.u = address;
        }

        public void P(string host)
        {
            hostName = host;
        }

        public void a(int time)
        {
            result.y = time;
        }

        public void L(int code)
        {
            errorCode = code;
        }

        public void C(string description)
        {
            errorDescription = description;
        }

        public object Clone()
        {
            // MemberwiseClone would leave both copies sharing one result object. A fresh Fu.C gets
            // the copied address and time, so setting them on the clone leaves the original
            // unchanged.
            Rig copy = (Rig)MemberwiseClone();
            copy.result = new Fu.C();
            copy.result.u = result.u;
            copy.result.y = result.y;
            return copy;
        }
    }

    internal sealed class Rid : RCH
    {
        /// <summary>
        /// These codes are passed to CodedException when a trace is started while busy (F), and to
        /// YI and the hop record for a timed-out hop (h) or an unreachable hop (ikd).
        /// </summary>
        internal const int R = 17000;

        internal const int F = 17312;

        internal const int h = 17302;

        internal const int ikd = 17303;

        internal const int G = 0;

        internal const int I = 1;

        internal const int v = 2;

        internal const int b = 3;

        internal const int Q = 4;

        /// <summary>
        /// Sizes the state.e and state.s arrays. Reply handling reads the hop index from a single
        /// byte, so any index from 0 to 255 fits.
        /// </summary>
        private const int MaxHopSlots = 256;

        /// <summary>
        /// The probe is PayloadLength + 1 = 21 bytes. Byte 0 holds the hop index, bytes 1 to 3 the
        /// 24-bit id d, bytes 4 to 19 the value 42, and byte 20 stays 0.
        /// </summary>
        private const int PayloadLength = 20;

        private int currentHop;

        /// <summary>
        /// The per-hop wait is timeout * timeoutUnit milliseconds. The defaults 10 and 1000 give
        /// 10000 ms; with HopTimeoutInMilliseconds enabled the unit is 1, so timeout counts
        /// milliseconds directly.
        /// </summary>
        private int timeout;

        private int timeoutUnit;

        private bool resolveNames;

        private AsyncCallback resolveCallback;

        private ObjectVector hops;

        private bool busy;

        /// <summary>
        /// Counter frequency divided by 1000. For example, a frequency of 10,000,000 gives 10,000
        /// ticks per millisecond. A value of 0 makes GetTickMilliseconds use FFi.T instead.
        /// </summary>
        private long ticksPerMillisecond;

        private vR.T state;

        internal Rid(object owner, object context) : base(null, context)
        {
            state = new vR.T();
            state.A = 64;
            currentHop = 0;
            timeout = 10;
            timeoutUnit = 1000;
            d = 0;
            state.e = new int[MaxHopSlots];
            resolveNames = false;
            state.s = new IAsyncResult[MaxHopSlots];
            l = 0;
            hops = new ObjectVector();
            busy = false;
            ticksPerMillisecond = 0L;
            j = null;
            if (owner is Rii)
            {
                j = (Rii)owner;
            }

            resolveCallback = OnHostResolved;
            sI();
        }

        /// <summary>
        /// Restores every setting to its default and creates new hop arrays and a new hop list, so
        /// nothing from an earlier trace survives.
        /// </summary>
        public override void sI()
        {
            base.sI();
            state.A = 64;
            currentHop = 0;
            timeout = 10;
            timeoutUnit = 1000;
            d = 0;
            state.e = new int[MaxHopSlots];
            resolveNames = false;
            l = 0;
            hops = new ObjectVector();
            busy = false;
            ticksPerMillisecond = 0L;
            de(60);
            ((RdS)this).S(true);
            if (!EMY.r(ref ticksPerMillisecond))
            {
                ticksPerMillisecond = 0L;
            }

            ticksPerMillisecond /= 1000L;
            if (uS.x<Version>(nBd.G<OperatingSystem>(REB.T(434, 'ƍ'), 628, 'ȡ'), 'J', '`') > 5)
            {
                L(true);
            }
        }

        /// <summary>
        /// A counter of 50,000,000 with 10,000 ticks per millisecond gives 5,000 ms. If no
        /// frequency was read or EMY.i fails, the value comes from FFi.T.
        /// </summary>
        private long GetTickMilliseconds()
        {
            long counter = 0L;
            if (ticksPerMillisecond == 0L || !EMY.i(ref counter))
            {
                return FFi.T('ß', 241);
            }

            return counter / ticksPerMillisecond;
        }

        /// <summary>
        /// Handles only HopTimeoutInMilliseconds and passes other properties to the base. When
        /// property.a() holds, it returns whether timeoutUnit is 1, as text. Otherwise it sets the
        /// unit to 1 or 1000 from property.B().
        /// </summary>
        protected internal override string dx(RTZ property)
        {
            if (!property.y("HopTimeoutInMilliseconds"))
            {
                return base.dx(property);
            }

            if (property.a())
            {
                return ConcatProxy.K<object, object>("", timeoutUnit == 1, 'ɹ', 'Ȇ');
            }

            timeoutUnit = property.B() ? 1 : 1000;
            return "";
        }

        /// <summary>
        /// Clears all 256 hop states and empties the hop list. This matters because P adds one Rig
        /// per hop, so list index and hop index must start together at 0.
        /// </summary>
        private void ResetHops()
        {
            currentHop = 0;
            for (int i = 0; i < MaxHopSlots; i++)
            {
                state.e[i] = 0;
            }

            RXH.a<ArrayList>(hops, 524, 624);
        }

        public ObjectVector B()
        {
            return hops;
        }

        public int y()
        {
            return currentHop;
        }

        public int m()
        {
            return state.A;
        }

        /// <summary>
        /// Negative limits are stored as 0, and P treats 0 as a limit of 255 hops.
        /// </summary>
        internal void m(int maxHops)
        {
            state.A = maxHops < 0 ? 0 : maxHops;
        }

        internal int C()
        {
            return timeout;
        }

        internal void T(int value)
        {
            timeout = value;
        }

        /// <summary>
        /// Calls P only when the flag actually changes, so repeated calls with the same value do
        /// nothing.
        /// </summary>
        private void SetBusy(bool value)
        {
            if (busy != value)
            {
                busy = value;
                ((RvO)this).P(value);
            }
        }

        private bool IsBusy()
        {
            return busy;
        }

        public bool S()
        {
            return !busy;
        }

        protected override int FU()
        {
            // Remaining wait is j + H() * ggj - RMO.v(). It goes through MathMinProxy.j together
            // with the hop timeout in milliseconds; a positive result is returned, and anything
            // else falls back to base.FU().
            int remaining = (int)(((RdS)this).j + ((RdS)this).H() * ggj - RMO.v());
            remaining = MathMinProxy.j(remaining, C() * timeoutUnit, 499, 385);
            if (remaining > 0)
            {
                return remaining;
            }

            return base.FU();
        }

        protected override bool sk()
        {
            return false;
        }

        /// <summary>
        /// Runs a whole trace on the calling thread. A null or empty host only calls P(false) and
        /// returns. A second call while a trace is running throws F.
        /// </summary>
        internal void P(string host)
        {
            if (host == null || aR.h<string>(host, 'ʸ', '˝') == 0)
            {
                ((RvO)this).P(false);
                return;
            }

            if (IsBusy())
            {
                throw new CodedException(F, "Busy performing current action.");
            }

            base.S();
            SetBusy(true);
            ResetHops();
            base.tB(host);
            // base.m gets 128 for isIPv6 or an IPv6 target and 8 otherwise.
            if (isIPv6 || (remoteIPAddress != null && pC.r<IPAddress>(remoteIPAddress, 585, 558) == AddressFamily.InterNetworkV6))
            {
                base.m(128);
            }
            else
            {
                base.m(8);
            }

            P(0);
            // Only the low 24 bits are kept because the probe carries the id in three bytes. For
            // example, d = 0x123456 is written as 0x56, 0x34, 0x12, and lb rebuilds it in the same
            // order to match replies.
            d = (int)(GetTickMilliseconds() & 16777215L);
            byte[] packet = new byte[PayloadLength + 1];
            packet[1] = (byte)d;
            packet[2] = (byte)(d >> 8);
            packet[3] = (byte)(d >> 16);
            for (int i = 4; i < PayloadLength; i++)
            {
                packet[i] = 42;
            }

            object syncRoot;
            try
            {
                l = 0;
                currentHop = 0;
                // The loop stops at the hop limit, or at 255 hops when the limit is 0, or as soon
                // as base.L() turns false.
                while (currentHop < (state.A != 0 ? state.A : 255) && base.L())
                {
                    // Adding the record before sending keeps hops.i(currentHop) valid when lb
                    // handles the reply.
                    Rig hop = new Rig();
                    hops.u(hop);
                    state.s[currentHop] = null;
                    // Byte 0 carries the hop index so that lb can find the right slot from an echo
                    // reply.
                    packet[0] = (byte)currentHop;
                    jt(currentHop + 1);
                    hop.n = GetTickMilliseconds();

                    while (true)
                    {
                        // Error 135 causes a wait through tK under lock A and then a resend. Error
                        // 201 waits once and stops resending, but still waits for a reply below.
                        // Any other error ends the trace, and the finally block still clears busy.
                        try
                        {
                            v(packet, 0, packet.Length);
                            break;
                        }
                        catch (CodedException ex)
                        {
                            if (ex.T() != 135 && ex.T() != 201)
                            {
                                throw ex;
                            }

                            Yd.w<object>(syncRoot = A, 193, 246);
                            try
                            {
                                tK();
                            }
                            finally
                            {
                                MonitorExitProxy.e<object>(syncRoot, 748, 'ʘ');
                            }

                            if (ex.T() == 201)
                            {
                                break;
                            }
                        }
                    }

                    Yd.w<object>(syncRoot = A, 468, 483);
                    try
                    {
                        // Waits under lock A until lb writes a non-zero state for this hop. The
                        // timeout branch writes 4 itself, so a hop that never gets a reply still
                        // ends the loop.
                        while (state.e[currentHop] == 0 && base.L())
                        {
                            if (GetTickMilliseconds() > hop.n + timeout * timeoutUnit)
                            {
                                hop.y("");
                                state.e[currentHop] = 4;
                                break;
                            }

                            tK();
                        }

                        string message = ConcatProxy.K<object, object>("Hop ", currentHop, 'ˠ', 'ʟ');
                        // A timed-out hop starts no name lookup because its address is empty, so l
                        // is counted here. This keeps l equal to the number of finished hops for
                        // the wait in the finally block.
                        if (state.e[currentHop] == 4)
                        {
                            hop.a(-1);
                            message = TwoPartConcatProxy.B<string, string>(message, " timed out.", '°', 160);
                            hop.L(h);
                            hop.C(message);
                            YI(h, message);
                            l++;
                        }
                        else if (state.e[currentHop] == 2)
                        {
                            message = TwoPartConcatProxy.B<string, string>(message, " destination unreachable.", '\u0091', 129);
                            hop.L(ikd);
                            hop.C(message);
                            YI(ikd, message);
                        }

                        // Reports the hop and may start a name lookup. It runs for every outcome,
                        // including timeouts, where the time is -1.
                        K(currentHop, hop.f(), hop.E());
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(syncRoot, 32, 'T');
                    }

                    currentHop++;
                }
            }
            finally
            {
                try
                {
                    // With name resolution on, waits until every hop has counted into l or busy is
                    // cleared elsewhere. busy is always reset afterwards, even when the trace
                    // ended with an exception.
                    if (resolveNames)
                    {
                        Yd.w<object>(syncRoot = A, 151, 160);
                        try
                        {
                            while (l < currentHop && IsBusy())
                            {
                                tK();
                            }
                        }
                        finally
                        {
                            Monitor.Exit(syncRoot);
                        }
                    }
                }
                finally
                {
                    SetBusy(false);
                }
            }
        }

        internal bool J()
        {
            return resolveNames;
        }

        internal void K(bool value)
        {
            resolveNames = value;
        }

        internal void i(string host)
        {
            P(host);
        }

        internal void K(int hop, string address, int time)
        {
            // A lookup starts only for a non-empty address and a slot with no stored lookup. The
            // stored IAsyncResult lets OnHostResolved ignore results that no longer match that
            // slot.
            if (resolveNames && aR.h<string>(address, '\u038D', 'Ϩ') > 0 && state.s[hop] == null)
            {
                state.s[hop] = EpQ.o<AsyncCallback, string, object>(address, resolveCallback, hop, 249, '÷');
            }

            // Listeners get 1-based hop numbers, so internal slot 0 is reported as hop 1.
            H(hop + 1, address, time);
        }

        private void OnHostResolved(IAsyncResult asyncResult)
        {
            // AsyncState carries the slot index passed to EpQ.o. A result is applied only when it
            // is still the one stored for that slot, which P clears to null before each new probe.
            int hop = (int)asyncResult.AsyncState;
            if (state.s[hop] == asyncResult)
            {
                Rig entry = (Rig)hops.i(hop);
                try
                {
                    IPHostEntry hostEntry = (IPHostEntry)ndn.m<IAsyncResult>(asyncResult, 605, 'ȫ');
                    entry.P(ESR.F<IPHostEntry>(hostEntry, 45, 104));
                }
                catch (Exception ex)
                {
                    // A failed lookup stores an explanatory message as the host name and still
                    // reports the hop through O.
                    entry.P(TwoPartConcatProxy.B<string, string>("Address could not be resolved. ", EYR.T<Exception>(ex, 165, 'Å'), '\u000F', 31));
                }

                O(hop + 1, 0, entry.K());
            }

            // Counted for every callback so the completion count matches the lookups started,
            // under the lock the trace thread counts and waits under.
            lock (A)
            {
                l++;
            }
        }

        /// <summary>
        /// Turns an incoming ICMP message into a hop state: 1 for a reply to the probe, 2 for
        /// unreachable, 3 for another error, and 4 when the reply came too late. It then records
        /// the address and elapsed time and signals on A.
        /// </summary>
        public override void lb(int type, int code, byte[] data, bool flag, string address)
        {
            int hop = 0;
            int id;
            switch (type)
            {
                case 8:
                    if (!(P() || u()))
                    {
                        return;
                    }

                    break;
                // Echo replies carry the probe back unchanged, so the id sits in bytes 1 to 3 and
                // the hop index in byte 0. When neither P() nor u() holds, replies with a
                // different id are dropped.
                case 0:
                case 129:
                    if (!(P() || u()))
                    {
                        if (data.Length < 4)
                        {
                            return;
                        }

                        id = data[1] | data[2] << 8 | data[3] << 16;
                        if (id != d)
                        {
                            return;
                        }
                    }

                    hop = data[0];
                    state.e[hop] = 1;
                    break;
                case 1:
                case 3:
                case 11:
                    if (!(P() || u()))
                    {
                        // The length check covers the three id bytes. For example, with isIPv6
                        // false the offset is 29, so bytes 29 to 31 need at least 32 bytes of
                        // data; with isIPv6 true they need 52.
                        if (data.Length < 32 + (isIPv6 ? PayloadLength : 0))
                        {
                            return;
                        }

                        // Error replies quote the original probe. Its id starts at offset 29, or
                        // PayloadLength bytes later when isIPv6 is set, and the hop index sits in the
                        // byte just before it.
                        int offset = 29 + (isIPv6 ? PayloadLength : 0);
                        id = data[offset] | (data[offset + 1] << 8) + (data[offset + 2] << 16);
                        if (id != d)
                        {
                            return;
                        }

                        hop = data[offset - 1];
                    }
                    else
                    {
                        // When P() or u() holds, the id is not checked and the reply is credited
                        // to the hop currently being probed.
                        hop = currentHop;
                    }

                    // The error type is mapped to state 2 (unreachable, reported as ikd) or state
                    // 3. Which type means unreachable depends on isIPv6.
                    if (isIPv6)
                    {
                        state.e[hop] = type == 1 ? 2 : 3;
                    }
                    else
                    {
                        state.e[hop] = type == 3 ? 2 : 3;
                    }

                    break;
                default:
                    return;
            }

            Rig entry = (Rig)hops.i(hop);
            // Elapsed time is masked to 32 bits. For example, a probe sent at 1000 ms with a reply
            // at 1350 ms gives 350, which is below the 10000 ms default and is recorded. A reply
            // at or past the limit is marked as a timeout instead.
            int elapsed = (int)((GetTickMilliseconds() - entry.n) & 4294967295L);
            if (elapsed < timeout * timeoutUnit)
            {
                entry.y(address);
                entry.a(elapsed);
            }
            else
            {
                state.e[hop] = 4;
            }

            // Only a reply to the probe itself (state 1) calls P(false); error states leave that
            // flag as it is.
            if (state.e[hop] == 1)
            {
                ((RvO)this).P(false);
            }

            HashtableProxy.S(A);
        }

        public override void YI(int code, string description)
        {
            if (j != null)
            {
                j.f(code, description);
            }
        }

        public void H(int hop, string address, int time)
        {
            // Hop results reach j only when gga is null; the same rule applies to O.
            if (j != null && gga == null)
            {
                j.Y(hop, address, time);
            }
        }

        public void O(int hop, int code, string host)
        {
            if (j != null && gga == null)
            {
                j.v(hop, code, host);
            }
        }
    }

    /// <summary>
    /// Owns one Eii handle, held in settings.F, together with key values set through o, and
    /// releases the handle through EOM.f.
    /// </summary>
    internal sealed class RiS : IDisposable
    {
        private bool disposed;

        private int keyNumber;

        private bool keyFlag1;

        private bool keyFlag2;

        private int keyCount;

        private string keyText;

        private ObjectVector.h settings;

        public RiS(Eii connection)
        {
            settings = new ObjectVector.h();
            disposed = false;
            settings.F = connection;
        }

        ~RiS()
        {
            Release(false);
        }

        public Eii T()
        {
            return settings.F;
        }

        public void Dispose()
        {
            Release(true);
            FgZ.M<object>(this, '͐', 821);
        }

        private void Release(bool disposing)
        {
            // Errors from EOM.f are swallowed and F is set to null in every case. Because disposed
            // is then set, a later call from the finalizer or a second Dispose does nothing.
            if (!disposed && settings.F != null)
            {
                try
                {
                    try
                    {
                        EOM.f(settings.F);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    settings.F = null;
                }
            }

            disposed = true;
        }

        public override bool Equals(object obj)
        {
            RiS other = obj as RiS;
            if (other == null)
            {
                return false;
            }

            // An instance without a handle is never equal to anything, not even itself, and two
            // handles are equal only when both their R and S fields match.
            if (settings.F == null || other.T() == null)
            {
                return false;
            }

            return settings.F.R == other.T().R && settings.F.S == other.T().S;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Stores the values that W later compares; flag3, name and handle go into settings.
        /// </summary>
        public void o(int number, bool flag1, bool flag2, bool flag3, int count, string text, string name, IntPtr handle)
        {
            keyNumber = number;
            keyFlag1 = flag1;
            keyFlag2 = flag2;
            settings.g = flag3;
            keyCount = count;
            keyText = text;
            settings.H = name;
            settings.u = handle;
        }

        /// <summary>
        /// Returns true only if all key values match. Strings count as equal when both are null or
        /// when StringEqualsProxy.Q accepts them.
        /// </summary>
        public bool W(int number, bool flag1, bool flag2, bool flag3, int count, string text, string name, IntPtr handle)
        {
            // The handle comparison is done by EpY.M.
            return keyNumber == number
                && keyFlag1 == flag1
                && keyFlag2 == flag2
                && settings.g == flag3
                && keyCount == count
                && ((keyText == null && text == null) || (keyText != null && StringEqualsProxy.Q<string, string>(keyText, text, 568, 514)))
                && ((settings.H == null && name == null) || (settings.H != null && StringEqualsProxy.Q<string, string>(settings.H, name, 24, 34)))
                && EpY.M(settings.u, handle, 52, 76);
        }

        /// <summary>
        /// Runs a step loop whose next step depends on key, seed, the pass count and entries of the
        /// shared tables. Step 2 clears the result, steps 5 and 10 look up the property named by
        /// name on type, and steps 4 and 11 return it. name is converted with as string, so a
        /// non-string name reaches GetProperty as null.
        /// </summary>
        internal static PropertyInfo D<T0, T1>(T0 type, T1 name, int key, short seed) where T0 : Type where T1 : class
        {
            PropertyInfo property = null;
            int[] table = SaslPlainMechanism.S;
            char[] chars = nXQ.DK;
            byte[] bytes = ETd.gW.DI;
            int pass = 0;
            int step = 0;
            while (true)
            {
                switch (step)
                {
                    case 0:
                        step = ((key ^ seed) - 26 ^ pass) == 0 ? table[29] - 34923 : 2;
                        break;
                    case 1:
                        step = 0;
                        break;
                    case 2:
                        property = null;
                        step = 6;
                        break;
                    case 3:
                    case 6:
                        pass++;
                        step = (seed * seed + seed) % 2 == 0 ? bytes[46] - bytes[19] : chars[447] - 42416;
                        break;
                    case 4:
                    case 11:
                        return property;
                    case 5:
                    case 10:
                        property = type.GetProperty(name as string);
                        step = 6;
                        break;
                    case 8:
                        pass = 0;
                        step = 0;
                        break;
                    case 9:
                        step = 0;
                        break;
                    default:
                        step = table[144] - 11977;
                        break;
                }
            }
        }
    }
}
