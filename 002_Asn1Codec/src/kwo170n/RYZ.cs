using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
    internal sealed class RYZ : ComponentCore, IXmlParseListener, RYu
    {
        private RYQ parser;

        private RaR outputSettings;

        private bool overwrite;

        private StreamWrapperBase outputStream;

        private bool closeOutputStream;

        private bool writerReady;

        private RBR events;

        private Rik.f data;

        public RYZ(object owner, object context) : base(context)
        {
            data = new Rik.f();
            outputSettings = new RaR();
            data.v = "";
            data.P = new StringBuilder();
            data.U = "";
            q = "";
            data.w = false;
            data.Q = false;
            data.d = null;
            outputStream = null;
            data.h = true;
            closeOutputStream = true;
            writerReady = false;
            events = null;
            if (owner is RBR)
            {
                events = (RBR)owner;
            }
            parser = new RYQ(this, context);
            data.t = new RaL(this, context);
            try
            {
                vj();
            }
            catch (CodedException)
            {
            }
        }

        public override void GV(bool value)
        {
            parser.GV(value);
            data.t.GV(value);
            base.GV(value);
        }

        public bool v()
        {
            return parser.YX();
        }

        public void a(bool value)
        {
            parser.DK(value);
        }

        public string O()
        {
            return data.v;
        }

        public void C(string value)
        {
            data.v = value;
        }

        public string g()
        {
            return (string)TextByteUtil.Hu(data.t.y());
        }

        public void r(string value)
        {
            data.P = new StringBuilder();
            EpY.j<StringBuilder, string>(data.P, value, 592, 'Ɏ');
        }

        public string u()
        {
            return data.U;
        }

        public void H(string value)
        {
            data.U = value;
        }

        public string X()
        {
            return q;
        }

        public void O(string value)
        {
            q = value;
        }

        public bool w()
        {
            return overwrite;
        }

        public void i(bool value)
        {
            overwrite = value;
        }

        public bool Q()
        {
            return parser.YJ();
        }

        public void J(bool value)
        {
            parser.Dv(value);
        }

        public ObjectVector E()
        {
            return (ObjectVector)parser.bJ();
        }

        public ObjectVector vR()
        {
            return new ObjectVector();
        }

        public string vv()
        {
            return (string)parser.pw();
        }

        public void y(string value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public string vn()
        {
            return parser.pf() as string;
        }

        public string vp()
        {
            return (string)parser.Ug();
        }

        public void S(string value)
        {
            parser.XX(value);
        }

        public string vY()
        {
            return parser.pg() as string;
        }

        public string vd()
        {
            return parser.UE() as string;
        }

        public void T(string value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public string vO()
        {
            return (string)parser.pi();
        }

        public void w(string value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public string vF()
        {
            return parser.pJ() as string;
        }

        public void v(string value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public ObjectVector vt()
        {
            return parser.Yg() as ObjectVector;
        }

        public ObjectVector vg()
        {
            return (ObjectVector)parser.bX();
        }

        public RaR vA()
        {
            return outputSettings;
        }

        public void B(RaR value)
        {
            outputSettings = value;
        }

        public void vj()
        {
            data.v = "";
            data.P = new StringBuilder();
            data.U = "";
            q = "";
            outputSettings.S();
            overwrite = false;
            data.w = false;
            data.Q = false;
            writerReady = false;
            parser.Fx();
            data.t.r();
        }

        public void vI()
        {
            if (data.d == null && yx(data.U) <= 0)
            {
                parser.DD(data.v);
                return;
            }
            try
            {
                try
                {
                    parser.Fx();
                    if (yx(data.U) > 0)
                    {
                        data.d = new RiX(data.U);
                        data.w = true;
                    }
                    else
                    {
                        data.w = data.h;
                    }
                    TextReader reader = (TextReader)HashtableProxy.y(data.d, gfz.E());
                    char[] buffer = new char[131072];
                    int count;
                    while ((count = TextReaderReadProxy.e<TextReader>(reader, buffer, 0, buffer.Length, 'ϼ', 926)) > 0)
                    {
                        parser.DD(new string(buffer, 0, count));
                    }
                }
                catch (IOException ex)
                {
                    throw new CodedException(305, FL.t<string, string, string, string>("Can't read file \"", data.U, "\": ", CodedException.P(ex), 784, '\u0344'));
                }
            }
            finally
            {
                if (data.w && data.d != null)
                {
                    try
                    {
                        data.d.bF();
                    }
                    catch (IOException)
                    {
                    }
                    data.d = null;
                }
            }
        }

        public void vM()
        {
            data.t.m();
            writerReady = false;
        }

        public void w(string name, string value)
        {
            EnsureWriter();
            data.t.f(name, value);
        }

        public void vb()
        {
            EnsureWriter();
            data.t.Q();
        }

        public void f(string name, string value, string ns)
        {
            EnsureWriter();
            data.t.P(name, value, ns);
        }

        public void da(string text)
        {
            EnsureWriter();
            data.t.Z(text);
        }

        public void dC(string text)
        {
            EnsureWriter();
            data.t.C(text);
        }

        public void P(string name, string value, string ns)
        {
            EnsureWriter();
            data.t.f(name, value, ns);
        }

        public void dr(string text)
        {
            EnsureWriter();
            data.t.r(text);
        }

        public void dH(string text)
        {
            EnsureWriter();
            data.t.Q(text);
        }

        public void dO(string text)
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        public void vc()
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        public void di(string text)
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        public void dJ(string text)
        {
            parser.DO(text);
        }

        public void dy(string text)
        {
            parser.DR(text);
        }

        public void dS(StreamWrapperBase stream)
        {
            data.d = stream;
        }

        public void dT(StreamWrapperBase stream)
        {
            outputStream = stream;
        }

        public bool dw(string xpath)
        {
            return parser.Xy(xpath);
        }

        public bool dv(string xpath)
        {
            return parser.DI(xpath);
        }

        public string dB(string xpath)
        {
            return (string)parser.Dy(xpath);
        }

        public void vl()
        {
            parser.bi();
        }

        protected internal override string dx(RTZ setting)
        {
            if (setting.y("IgnoreBadAttributePrefixes"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.f(), 'Ⱦ', 'Ɂ');
                }
                parser.B(setting.B());
                return "";
            }
            if (setting.y("IgnoreBadElementPrefixes"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.X(), '\u001D', 'b');
                }
                parser.a(setting.B());
                return "";
            }
            if (setting.y("CacheContent"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.bf(), 'ɋ', 'ȴ');
                }
                parser.Du(setting.B());
                return "";
            }
            if (setting.y("HTMLComments"))
            {
                return parser.dx(setting);
            }
            if (setting.y("ResolveXPathOnSet"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.i(), 'Ï', '°');
                }
                parser.w(setting.B());
                return "";
            }
            if (setting.y("CustomNamespace"))
            {
                if (setting.a())
                {
                    return "";
                }
                parser.u(setting.C());
                return "";
            }
            if (setting.y("PreserveWhitespace"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.E(), 'ɽ', 'Ȃ');
                }
                parser.D(setting.B());
                return "";
            }
            if (setting.y("ErrorOnEmptyAttr"))
            {
                return parser.dx(setting);
            }
            if (setting.y("HasXPath") && !setting.a())
            {
                return (string)ConcatProxy.K<object, object>("", parser.Xy(setting.C()), 'ŏ', 'İ');
            }
            if (setting.y("CheckPendingException"))
            {
                return parser.dx(setting);
            }
            if (setting.y("AllowLeadingDigit"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.Ym(), '\u000C', 's');
                }
                parser.Dp(setting.B());
                return "";
            }
            if (setting.y("FlushOnEOL"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.Yf(), '\'', 'X');
                }
                parser.DG(setting.B());
                return "";
            }
            if (setting.y("XContents") && setting.a())
            {
                return (string)parser.pO();
            }
            if (setting.y("CloseInputStreamAfterProcess"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", data.h, 'ɧ', 'Ș');
                }
                data.h = setting.B();
                return "";
            }
            if (setting.y("CloseStream") || setting.y("CloseOutputStreamAfterProcess"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", closeOutputStream, 'Ǖ', 'ƪ');
                }
                closeOutputStream = setting.B();
                return "";
            }
            if (setting.y("QuoteChar"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", data.t.v(), '̹', '͆');
                }
                data.t.g(RBg.m<string>(setting.C(), 0, 'Ϥ', 'Ϩ'));
                return "";
            }
            if (setting.y("EOL"))
            {
                if (setting.a())
                {
                    return (string)TwoPartConcatProxy.B<string, string>("", data.t.i(), 'ʀ', 656);
                }
                data.t.S(setting.C());
                return "";
            }
            if (setting.y("Indent"))
            {
                if (setting.a())
                {
                    return (string)TwoPartConcatProxy.B<string, string>("", data.t.L(), '®', 190);
                }
                data.t.X(setting.C());
                return "";
            }
            if (setting.y("ExtraSpaceChars"))
            {
                if (setting.a())
                {
                    return (string)TwoPartConcatProxy.B<string, string>("", parser.Yw(), 'ę', 265);
                }
                parser.Dm(setting.C());
                return "";
            }
            if (setting.y("ExtraNameChars"))
            {
                if (setting.a())
                {
                    return (string)TwoPartConcatProxy.B<string, string>("", parser.Yr(), '¤', 180);
                }
                parser.Dn(setting.C());
                return "";
            }
            if (setting.y("Offset"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.pE(), 'À', '¿');
                }
                return "";
            }
            if (setting.y("IncludeElementPrefix"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.O(), '̏', 'Ͱ');
                }
                parser.C(setting.B());
                return "";
            }
            if (setting.y("DisableEvalEntityEvent"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.r(), 'Ɨ', 'Ǩ');
                }
                parser.f(setting.B());
                return "";
            }
            if (setting.y("FireAttributeEvent"))
            {
                if (setting.a())
                {
                    return (string)ConcatProxy.K<object, object>("", parser.w(), 'ų', 'Č');
                }
                parser.H(setting.B());
                return "";
            }
            if (setting.y("StringProcessingOptions"))
            {
                if (setting.a())
                {
                    return string.Concat("", parser.m());
                }
                parser.O(setting.yx());
                return "";
            }
            if (setting.y("RawText") && setting.a())
            {
                return (string)parser.J();
            }
            return base.dx(setting);
        }

        private void EnsureWriter()
        {
            if (!writerReady)
            {
                if (yx(q) > 0)
                {
                    RMM outputFile = new RMM(q);
                    if (!overwrite && outputFile.i())
                    {
                        throw new CodedException(304, "OutputFile already exists and Overwrite is False.");
                    }
                }
                data.t.u(q);
                data.t.w(outputStream);
                data.t.v(closeOutputStream);
                if (!outputSettings.X())
                {
                    data.t.D(outputSettings.D(), !TextByteUtil.ca(outputSettings.v()), outputSettings.T());
                }
                writerReady = true;
            }
        }

        public void jo(string text)
        {
            if (events != null)
            {
                events.Fp(text);
            }
        }

        public void Yj(string name, string value)
        {
            if (events != null)
            {
                events.pc(name, value);
            }
        }

        public void jG(string text)
        {
            if (events != null)
            {
                events.Fo(text);
            }
        }

        public void jd(string text)
        {
            if (events != null)
            {
                events.Fq(text);
            }
        }

        public void YG(string name, string[] values)
        {
            if (events != null)
            {
                events.px(name, values);
            }
        }

        public void lW(string name, string ns, string prefix, bool flag)
        {
            if (events != null)
            {
                events.xq(name, ns, prefix, flag);
            }
        }

        public void lU(string name, string ns, string prefix, bool flag)
        {
            if (events != null)
            {
                events.xo(name, ns, prefix, flag);
            }
        }

        public void jb(string text)
        {
            if (events != null)
            {
                events.Fd(text);
            }
        }

        public void jq(string text)
        {
            if (events != null)
            {
                events.Fn(text);
            }
        }

        public void Yd(string name, string value)
        {
            if (events != null)
            {
                events.pe(name, value);
            }
        }

        public void jj(string text)
        {
            if (events != null)
            {
                events.FG(text);
            }
        }

        public override void YI(int code, string text)
        {
            if (events != null)
            {
                events.pl(code, text);
            }
        }

        public void Ua(string text)
        {
            if (events != null)
            {
                events.Fj(text);
            }
        }

        internal sealed class aix
        {
            internal bool y;

            internal bool D;

            internal aix()
            {
            }
        }
    }
}
