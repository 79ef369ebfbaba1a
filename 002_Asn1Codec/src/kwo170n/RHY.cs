/*
 * Runs a multi-connection socket server on top of RLL. Each accepted socket is screened by ev and
 * cp, wrapped in an RdL built by u, given a copy of this listener's settings, stored in the
 * Hashtable A under a string id taken from the socket handle, and handed to a thread-pool work
 * item. Send, close and query methods find a connection by that id through eQ, which throws when
 * the id is absent. Callbacks such as Q, i, O and g update A and hai and pass the event on to
 * settings.b or hag, when the owner supplied one. X closes every connection and loops on tK until
 * A is empty, and dx reads or writes named settings as strings.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using kwo170n;

namespace kwo170n
{
    internal class RHY : RLL
    {
        /// <summary>
        /// Code passed to CodedException by eQ when a connection id is not in A.
        /// </summary>
        public const int C = 126;
        public const int x = 105;
        public const int hae = 108;
        /// <summary>
        /// Connection limit: ss compares A.Count with it, ef and Z write and read it under the
        /// lock, and the "MaxConnections" setting maps to it. ResetState sets it to 100000.
        /// </summary>
        protected internal int N;
        protected internal bool haf;
        protected internal Ewi hag;
        /// <summary>
        /// One session cache per listener: u hands this same instance to every new connection, and
        /// ResetState replaces it, so connections created after a reset get the new cache.
        /// </summary>
        protected internal TlsSessionCache hah;
        /// <summary>
        /// Live connections keyed by the string id built in jn. This field hides the ComponentCore
        /// member A, so the code reaches the lock object through a cast to ComponentCore and takes
        /// the table through plain A.
        /// </summary>
        public Hashtable A;
        /// <summary>
        /// Ids of connections that reported status 0 to Q. X compares its size with A.Count, and i
        /// drops an id again when that connection goes away.
        /// </summary>
        public ObjectVector hai;
        private int timeout;
        private int defaultConnectionTimeout;
        private QF.abg settings;
        internal RTg hak;

        public RHY(object owner, object context) : base(owner, context)
        {
            // settings must exist before ResetState runs, because ResetState writes several of its
            // fields. Otherwise the call would throw a NullReferenceException.
            settings = new QF.abg();
            N = 100000;
            W = false;
            haf = false;
            hag = null;
            hah = new TlsSessionCache();
            settings.T = 0;
            // An allowed-client list of "*" lets ev accept any address until the list is changed
            // through m or the "AllowedClients" setting.
            base.x = "*";
            ResetState();

            // The owner is checked against two types on its own terms. An owner that is both gets
            // its accept and connection events through settings.b and its other calls through hag.
            if (owner is Ewu)
            {
                settings.b = (Ewu)owner;
            }

            if (owner is Ewi)
            {
                hag = (Ewi)owner;
                Yr(false);

                // A CodedException from YX(3) is swallowed, so construction still succeeds when
                // the call fails.
                try
                {
                    this.YX(3);
                }
                catch (CodedException)
                {
                    //do nothing;
                }
            }
        }

        public override void bp()
        {
            ResetState();
        }

        /// <summary>
        /// Shared by the constructor and bp. It restores the defaults and drops every entry from A
        /// and hai by replacing them with new collections, without closing the connections they
        /// held.
        /// </summary>
        private void ResetState()
        {
            N = 100000;
            W = false;
            haf = false;
            hah = new TlsSessionCache();
            settings.Y = 1024;
            A = new Hashtable();
            hai = new ObjectVector();
            settings.v = ComponentCore.gfr;
            settings.X = false;
            timeout = 0;
            defaultConnectionTimeout = 0;
            Y = 2048;
            de(0);

            // The extra dq and dG defaults are applied only when Rdn.L() returns 6 or more.
            if (Rdn.L() >= 6)
            {
                dq(ComponentCore.b);
                dG(16384);
            }

            j = false;
            gwy = true;
        }

        public override void GV(bool active)
        {
            // When the component is being activated and ggc is false, X first closes any
            // connections still in A, then the base class switches state.
            if (active && !ggc)
            {
                X();
            }

            base.GV(active);
        }

        public void f(object connectionId, string text)
        {
            eQ(connectionId).FL(text);
        }

        public void K(object connectionId, StreamWrapperBase value)
        {
            eQ(connectionId).Fo(value);
        }

        public void E(object connectionId, byte[] data)
        {
            eQ(connectionId).FU(data);
        }

        public void w(object connectionId, StreamWrapperBase value)
        {
            eQ(connectionId).Fi(value);
        }
		
        public void v(object connectionId, string line)
        {
            // Appends CR LF to the line before gfz.S turns it into bytes. For example, "QUIT" is
            // sent as "QUIT\r\n".
            eQ(connectionId).FU(gfz.S(line + "\r\n"));
        }

        public void T(object connectionId)
        {
            eQ(connectionId).Ft(false);
        }

        public void f(string connectionId)
        {
            eQ(connectionId).be();
        }

        public void S()
        {
            X();
        }

        /// <summary>
        /// Closes all connections. The W flag, checked and set under the lock, makes a second call
        /// return at once while a shutdown is already running.
        /// </summary>
        public virtual void X()
        {
            lock (((ComponentCore)this).A)
            {
                if (W)
                {
                    return;
                }

                W = true;

                try
                {
                    // A CodedException from jp(false) is ignored so the connections below are
                    // still closed.
                    jp(false);
                }
                catch (CodedException)
                {
                    //do nothing;
                }
            }

            try
            {
                // Calls tK until hai.v() reaches the number of entries in A, before any connection
                // is told to close.
                while (hai.v() < A.Count)
                {
                    tK();
                }

                // Iterates over a clone because closing a connection can remove it from A through
                // Q or i. Changing a Hashtable while enumerating it would make the enumerator
                // throw.
                ICollection connectionSet = (ICollection) A.Clone();

                foreach (object obj in ((Hashtable) connectionSet).Keys)
                {
                    // A key may already be gone because an earlier close removed it, and eQ would
                    // throw for it.
                    if (A.ContainsKey(obj))
                    {
                        eQ(obj).v(false, false);
                    }
                }

                // Keeps calling tK until every closed connection has been removed from A, which i,
                // and Q with a nonzero status, do.
                while (A.Count > 0)
                {
                    tK();
                }
                
                hai.Clear();
            }
            finally
            {
                W = false;
            }
        }

        public void Q(object connectionId)
        {
            Ewa connection = eQ(connectionId);
            ((RdL)connection).YQ(((RdL)connection).H());
        }

        public void w(object connectionId)
        {
            eQ(connectionId).mm();
        }

        public override void dU(bool value)
        {
            haf = value;
        }

        public override bool bk()
        {
            return haf;
        }
        
        /// <summary>
        /// Each branch tests the setting name with setting.y. When setting.a() is true, the current
        /// value is returned as a string (for example, a limit of 100000 gives "100000"). Otherwise
        /// the value taken from setting is applied and the method falls through to return "". Names
        /// not handled here go to base.dx.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            if (setting.y("MaxConnections"))
            {
                if (setting.a())
                {
                    return ("" + Z());
                }
                else
                {
                    ef(setting.yx());
                }
            }
            else
            {
                // Both names read and write the same value, Y, through y and P.
                if (setting.y("MaxLineLength") || setting.y("DefaultMaxLineLength"))
                {
                    if (setting.a())
                    {
                        return ("" + y());
                    }
                    else
                    {
                        P(setting.yx());
                    }
                }
                else
                {
                    if (setting.y("PreferredDHGroupBits"))
                    {
                        if (setting.a())
                        {
                            return ("" + settings.Y);
                        }
                        else
                        {
                            settings.Y = setting.yx();
                        }
                    }
                    else
                    {
                        if (setting.y("SSLProvider"))
                        {
                            if (setting.a())
                            {
                                return ("" + bc());
                            }
                            else
                            {
                                dR(setting.C());
                            }
                        }
                        else
                        {
                            if (setting.y("SSLCipherStrength"))
                            {
                                if (setting.a())
                                {
                                    return ("" + bI());
                                }
                                else
                                {
                                    dY(setting.yx());
                                }
                            }
                            else
                            {
                                if (setting.y("SSLEnabledProtocols"))
                                {
                                    if (setting.a())
                                    {
                                        return ("" + bR());
                                    }
                                    else
                                    {
                                        dk(setting.yx());
                                    }
                                }
                                else
                                {
                                    if (setting.y("SSLEnabledCipherSuites"))
                                    {
                                        if (setting.a())
                                        {
                                            return mU();
                                        }
                                        else
                                        {
                                            YC(setting.m());
                                        }
                                    }
                                    else
                                    {
                                        if (setting.y("SSLSecurityFlags"))
                                        {
                                            if (setting.a())
                                            {
                                                return ("" + bY());
                                            }
                                            else
                                            {
                                                dt(setting.yx());
                                            }
                                        }
                                        else
                                        {
                                            if (setting.y("SSLClientMode"))
                                            {
                                                if (setting.a())
                                                {
                                                    return ("" + bt());
                                                }
                                                else
                                                {
                                                    Yr(setting.B());
                                                }
                                            }
                                            else
                                            {
                                                if (setting.y("KeepAlive"))
                                                {
                                                    if (setting.a())
                                                    {
                                                        return ("" + gS());
                                                    }
                                                    else
                                                    {
                                                        jW(setting.B());
                                                    }
                                                }
                                                else
                                                {
                                                    if (setting.y("Linger"))
                                                    {
                                                        if (setting.a())
                                                        {
                                                            return ("" + gj());
                                                        }
                                                        else
                                                        {
                                                            Fv(setting.B());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (setting.y("DefaultConnectionTimeout"))
                                                        {
                                                            if (setting.a())
                                                            {
                                                                return ("" + T());
                                                            }
                                                            else
                                                            {
                                                                X(setting.yx());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (setting.y("AllowedClients"))
                                                            {
                                                                if (setting.a())
                                                                {
                                                                    return v();
                                                                }
                                                                else
                                                                {
                                                                    m(setting.C());
                                                                }
                                                            }
                                                            else
                                                            {
                                                                return base.dx(setting);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return "";
        }

        public byte[] m()
        {
            return settings.v;
        }

        public void v(byte[] value)
        {
            settings.v = value;
        }

        public bool P()
        {
            return settings.X;
        }

        public void O(bool value)
        {
            settings.X = value;
        }

        public string v()
        {
            return base.x as string;
        }

        public void m(string value)
        {
            base.x = value;
        }

        public int K()
        {
            return timeout;
        }

        /// <summary>
        /// Besides storing the value, it calls ghv.bF with true only for a positive timeout. A
        /// value of 0 or less passes false.
        /// </summary>
        public virtual void B(int value)
        {
            timeout = value;
            ghv.bF((value > 0));
        }

        public int T()
        {
            return defaultConnectionTimeout;
        }

        public void X(int value)
        {
            defaultConnectionTimeout = value;
        }

        public int u()
        {
            return settings.T;
        }

        public virtual void K(int value)
        {
            settings.T = value;
        }

        public int y()
        {
            return Y;
        }

        public void P(int value)
        {
            Y = value;
        }
        
        /// <summary>
        /// Reads A.Count without taking the lock, so the answer can be stale when connections are
        /// added or removed on other threads.
        /// </summary>
        protected internal override bool ss()
        {
            return (A.Count < N);
        }

        protected internal override bool jn(Socket socket)
        {
            // A one-element array is passed so that cp, and the handler it calls, can change the
            // decision in place. After ev, accept[0] holds whether the address matched the
            // allowed-client list.
            bool[] accept = {A.Count < N};
            accept[0] = ev(HashtableProxy.SR(socket));

            cp(HashtableProxy.SR(socket), HashtableProxy.SS(socket), accept);

            if (accept[0])
            {
				// The id is the socket handle written as a decimal string, so a handle of 1234
				// gives "1234". The string-casting callbacks below rely on this.
				string connectionId = "" + socket.Handle.ToInt64();
                RdL connection = u(socket, connectionId);
                // Copies this listener's current settings into the new connection. Later changes
                // to the listener do not reach connections that already exist.
                connection.B(false);
                connection.de(K());
                connection.L(T());
                connection.Fr(m());
                connection.WN(P());
                connection.FG(y());
                connection.Fv(gj());
                connection.jS(ge());
                connection.jF(gN());
                connection.jY(gX());
                connection.jW(gS());
                connection.dG(gV());
                connection.dq(gw());
                connection.WQ(bw());
                connection.je(gh());
                connection.dA(((ComponentCore)this).y());
                connection.L(bl());
                connection.J(base.y());
                connection.u(a());
                connection.D(((RdL)this).X());
                ((ComponentCore) connection).P(ggd);
                connection.dR(bc());
                connection.dY(bI());
                connection.YC(mU());
                connection.dk(bR());
                connection.N(((RdL)this).P());
                connection.WS(base.Z());
                connection.C(r());
                connection.v(((RdL)this).D());
                connection.dt(bY());
                connection.YB(bD());
                connection.YX(br());
                connection.dR(bc());
                connection.Yr(false);
                connection.dW(bW());
                connection.dU(bk());
                connection.YP(this);
                connection.YL(mA());
                // The value behind "PreferredDHGroupBits", 1024 after ResetState.
                connection.hL = settings.Y;
                connection.O(u());
                // The connection is added to A under the lock before its work item is queued, so
                // eQ can find it as soon as it starts running.
                lock (((ComponentCore)this).A)
                {
                    A[connectionId] = connection;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(eT), connection);
            }

            return accept[0];
        }

        /// <summary>
        /// Runs on a thread-pool thread. It applies the configured culture names first, so
        /// formatting on this thread follows them.
        /// </summary>
        protected internal virtual void eT(object state)
        {
            try
            {
                if (!TextByteUtil.ca(this.a()))
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(this.a());
                }

                if (!TextByteUtil.ca(base.y()))
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(base.y());
                }
            }
            catch (Exception)
            {
                // ignore
            }

            // The cast needs the object built by u to be an Rvv. An override of u that returns
            // another RdL type would make this cast throw.
            Rvv connection = (Rvv)state;

            lock (connection.L())
            {
                connection.v(true, false);
            }
        }

        /// <summary>
        /// Builds the connection with the ComponentCore lock object, the id and the shared session
        /// cache hah. Subclasses can override it to supply another connection type.
        /// </summary>
        protected internal virtual RdL u(Socket socket, string connectionId)
        {
            Rvv connection = new Rvv(this, socket, ((ComponentCore)this).A, connectionId);
            connection.FS(hah);
            return connection;
        }

        public void ef(int value)
        {
            lock (((ComponentCore)this).A)
            {
                N = value;
            }
        }

        public int Z()
        {
            lock (((ComponentCore)this).A)
            {
                return N;
            }
        }

        /// <summary>
        /// Returns the live table itself, not a copy. Callers that enumerate it should take the
        /// same lock as this class.
        /// </summary>
        public Hashtable hG()
        {
            return A;
        }

        /// <summary>
        /// The lookup holds the lock, but the exception is thrown after the lock is released. A
        /// Hashtable returns null for a missing key, which becomes the 126 error. A null id makes
        /// the Hashtable indexer throw ArgumentNullException.
        /// </summary>
        protected internal RdL eQ(object connectionId)
        {
            object value = null;
            lock (((ComponentCore)this).A)
            {
                value = A[connectionId];
            }
            if (value == null)
            {
                throw new CodedException(C, "Invalid connectionID.");
            }

            return (RdL)value;
        }

        public bool ew(string host)
        {
            if (host.Contains(":"))
            {
                return false;
            }

            for (int index = 0; index < host.Length; index++)
            {
                if ((host[index] >= 'a' && host[index] <= 'z') || (host[index] >= 'A' && host[index] <= 'Z') || (host[index] == '-'))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty or whitespace list, or "*", lets every address in. Otherwise each
        /// comma-separated entry is trimmed and tried in order, and the first match accepts.
        /// </summary>
        public bool ev(string address)
        {
            if (base.x == null || base.x == "*" || base.x.Trim() == "")
            {
                return true;
            }

            string[] entries = TextByteUtil.Bv(base.x, ",");
            
            for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++)
            {
                string entry = entries[entryIndex].Trim();

                if (SqlFunctions.WildcardMatcher.Match(address, entry, false))
                {
                    return true;
                }

                // When an entry has no wildcard match and ew says it is a name, the strings
                // HashtableProxy.T returns for it are compared with the address exactly.
                if (ew(entry))
                {
                    string[] addresses = HashtableProxy.T(entry);

                    for (int addressIndex = 0; addressIndex < addresses.Length; addressIndex++)
                    {
                        if (addresses[addressIndex] == address)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        protected internal virtual void cp(string address, int port, bool[] accept)
        {
            if (settings.b != null)
            {
                settings.b.xF(address, port, accept);
            }
        }

        /// <summary>
        /// Status 0 records the id in hai and keeps the connection in A. Any other status removes
        /// it from A after the event is forwarded. Unknown ids are ignored.
        /// </summary>
        public void Q(object connectionId, int statusCode, string description)
        {
            if (A.ContainsKey(connectionId))
            {
                if (statusCode == 0)
                {
                    this.hai.Add(connectionId);
                }

                this.f((string) connectionId, statusCode, description);

                lock (((ComponentCore)this).A)
                {
                    // Checked again under the lock, because i or another call may have removed the
                    // id after the first unlocked ContainsKey.
                    if (statusCode != 0 && this.A.ContainsKey(connectionId))
                    {
                        this.A.Remove(connectionId);
                    }
                }
            }
        }

        protected internal virtual void f(string connectionId, int statusCode, string description)
        {
            if (settings.b != null)
            {
                settings.b.xM(connectionId, statusCode, description);
            }
        }

        public void O(object connectionId, byte[] data, bool endOfLine)
        {
            cn((string)connectionId, data, endOfLine);
        }

        protected internal virtual void cn(string connectionId, byte[] data, bool endOfLine)
        {
            if (settings.b != null)
            {
                settings.b.xV(connectionId, data, endOfLine);
            }
        }

        /// <summary>
        /// Forwards the event through J, then removes the id from both hai and A. This removal is
        /// what lets the final loop in X end.
        /// </summary>
        public void i(object connectionId, int statusCode, string description)
        {
            if (A.ContainsKey(connectionId))
            {
                J((string)connectionId, statusCode, description);

                lock (((ComponentCore)this).A)
                {
                    if (this.hai.Contains(connectionId))
                    {
                        this.hai.jx(connectionId);
                    }

                    this.A.Remove(connectionId);
                }
            }
        }

        protected internal virtual void J(string connectionId, int statusCode, string description)
        {
            if (settings.b != null)
            {
                settings.b.xz(connectionId, statusCode, description);
            }
        }

        public void eO(object connectionId)
        {
            em((string) connectionId);
        }

        public virtual void em(string connectionId)
        {
            if (settings.b != null)
            {
                settings.b.nq(connectionId);
            }
        }

        public void g(object connectionId, int errorCode, string description)
        {
            L((string) connectionId, errorCode, description);
        }

        /// <summary>
        /// Puts the connection id in front of the description. For example, YI with "timed out"
        /// reports "0: timed out" under id "0".
        /// </summary>
        protected internal virtual void L(string connectionId, int errorCode, string description)
        {
            if (settings.b != null)
            {
                settings.b.eA(connectionId, errorCode, connectionId + ": " + description);
            }
        }

        public override void YI(int errorCode, string description)
        {
            L("0", errorCode, description);
        }

        /// <summary>
        /// These two forwarders do something only when the owner passed to the constructor was an
        /// Ewi.
        /// </summary>
        public virtual void Q(object connectionId, string value)
        {
            if (hag != null)
            {
                hag.In((string) connectionId, value);
            }
        }

        public virtual void G(object connectionId, byte[] data, string first, string second, string third, bool[] flags)
        {
            if (hag != null)
            {
                hag.c((string) connectionId, data, first, second, third, flags);
            }
        }

        /// <summary>
        /// Passes the level on only to connections whose w() is positive. A clone is iterated so
        /// that connections added or removed during the loop do not break the enumeration.
        /// </summary>
        internal override void dI(int level)
        {
            base.dI(level);
            ICollection connectionSet = (Hashtable) A.Clone();
            
            foreach (object key in ((Hashtable) connectionSet).Keys)
            {
                RdL connection = (RdL) ((Hashtable) connectionSet)[key];

                if (connection != null && ((RdS) connection).w() > 0)
                {
                    connection.dI(level);
                }
            }
        }
    }
}
