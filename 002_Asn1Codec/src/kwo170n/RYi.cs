using System;

namespace kwo170n
{
    internal sealed class RYi : RdH
    {
        public const int T = 125;

        public const int B = 531;

        private const int WhoisPort = 43;

        private const int StateIdle = 0;

        private const int StateBusy = 1;

        private int state;

        private string server;

        private string rootServer;

        private RBE events;

        private FBX.H reply;

        public RYi(object owner, object context) : base(owner, context)
        {
            reply = new FBX.H();
            state = StateIdle;
            server = "";
            rootServer = "whois.internic.net";
            reply.T = new Riw();
            events = null;
            if (owner is RBE)
            {
                events = (RBE)owner;
            }
            try
            {
                N(WhoisPort);
                WN(true);
            }
            catch (CodedException)
            {
            }
        }

        public override void bp()
        {
            state = StateIdle;
            server = "";
            rootServer = "whois.internic.net";
            reply.T = new Riw();
        }

        public bool K()
        {
            return state == StateIdle;
        }

        public void w(string domain)
        {
            if (domain == null)
            {
                return;
            }
            if (aR.h<string>(domain, 'Ư', 'Ǌ') == 0)
            {
                be();
                return;
            }
            object sync;
            Yd.w<object>(sync = ((ComponentCore)this).A, 616, 607);
            try
            {
                if (state != StateIdle)
                {
                    throw new CodedException(B, "Busy performing current action.");
                }
                u();
                state = StateBusy;
                authDomain = domain;
            }
            finally
            {
                MonitorExitProxy.e<object>(sync, 944, 'τ');
            }
            try
            {
                if (aR.h<string>(server, 'Ŷ', 'ē') == 0)
                {
                    Fk(rootServer);
                    Yd.w<object>(sync = ((ComponentCore)this).A, 441, 398);
                    try
                    {
                        v(true, true);
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(sync, 718, 'ʺ');
                    }
                    FU(TextByteUtil.HP(RvB.J<string, string, string>("domain ", domain, "\r\n", 'Η', 929)));
                    while (aR.h<string>(server, '̀', 'ͥ') == 0)
                    {
                        bj();
                        int start = MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(b, 539, 'ȼ'), "whois server:", 171, 225);
                        int end = 0;
                        if (start != -1)
                        {
                            try
                            {
                                start += aR.h<string>("whois server:", '̂', 'ͧ');
                                while (RBg.m<string>(b, start, 'ϭ', 'ϡ') == ' ' || RBg.m<string>(b, start, '%', ')') == '\t')
                                {
                                    start++;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                end = start;
                                while (RBg.m<string>(b, end, 'Ľ', 'ı') != ' ' && RBg.m<string>(b, end, 'Ž', 'ű') != '\t')
                                {
                                    end++;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            server = TextByteUtil.Sk(b, start, end);
                        }
                    }
                    Yd.w<object>(sync = ((ComponentCore)this).A, 720, 743);
                    try
                    {
                        v(false, true);
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(sync, 166, 'Ò');
                    }
                }
                reply.T.O(0);
                Fk(server);
                v();
                FU(TextByteUtil.HP(TwoPartConcatProxy.B<string, string>(domain, "\r\n", 'ɘ', 584)));
                try
                {
                    while (mI())
                    {
                        bj();
                        reply.T.Fz(b).Fz("\r\n");
                    }
                }
                catch (CodedException ex)
                {
                    if (ex.T() != xK)
                    {
                        throw ex;
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Enter(sync = ((ComponentCore)this).A);
                try
                {
                    try
                    {
                        v(false, true);
                    }
                    catch (CodedException)
                    {
                    }
                    state = StateIdle;
                    bN();
                }
                finally
                {
                    System.Threading.Monitor.Exit(sync);
                }
                if (server.Length == 0)
                {
                    throw new CodedException(T, "Can't find registrar server for domain. Please supply in the Server property.");
                }
            }
        }

        public string H()
        {
            return reply.T.B() as string;
        }

        public string O()
        {
            return server;
        }

        public void Q(string value)
        {
            object sync;
            Yd.w<object>(sync = ((ComponentCore)this).A, 557, 538);
            try
            {
                if (state != StateIdle)
                {
                    throw new CodedException(B, "Busy performing current action.");
                }
                server = value != null ? value : "";
            }
            finally
            {
                MonitorExitProxy.e<object>(sync, 82, '&');
            }
        }

        public string g()
        {
            return rootServer;
        }

        public void C(string value)
        {
            object sync;
            Yd.w<object>(sync = ((ComponentCore)this).A, 364, 347);
            try
            {
                if (state != StateIdle)
                {
                    throw new CodedException(B, "Busy performing current action.");
                }
                rootServer = value != null ? value : "";
            }
            finally
            {
                MonitorExitProxy.e<object>(sync, 831, '͋');
            }
        }

        public int J()
        {
            return mK();
        }

        public void N(int port)
        {
            FP(port);
        }

        public override void YY(int code, string text)
        {
            if (events != null)
            {
                events.WV(code, text);
            }
        }

        public override void lY(string host, int port, string text, string extra)
        {
            if (events != null)
            {
                events.Rj(host, port, text);
            }
        }

        public override void YU(int code, string text)
        {
            if (events != null)
            {
                events.Wz(code, text);
            }
        }

        public override void YI(int code, string text)
        {
            if (events != null)
            {
                events.pA(code, text);
            }
        }
    }
}
