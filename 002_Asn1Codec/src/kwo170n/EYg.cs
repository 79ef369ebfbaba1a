using System;
using kwo170n;
using MelmeTro;
using System.IO;
using System.Collections;
using System.Security.Principal;
using System.Data.SqlTypes;

namespace kwo170n
{
    internal class EYg: IJsonReaderEvents, IDisposable
    {
        public const int t = 0;
        public const int fct = 1;
        public const int P = 2;
        public const int W = 3;
        public const int fcu = 4;
        public const int h = 5;
        private Rpk inner;     
        private BerElement.p sink;
    public EYg() : this((nXi) null) {
    }

    public EYg(nXi b) 
    {
      this.sink = new BerElement.p();
      this.inner = (Rpk) null;
      this.sink.i = b;
      try
      {
        this.inner = new Rpk((ESR) this, (IJsonReaderEvents) this);
        this.inner.f(true);
        this.inner.w("");
        this.inner.J("");
        this.inner.C("");
        this.inner.u("");
        this.inner.S(false);
        this.inner.D(true);
        this.inner.O("");
        this.inner.L("");
        this.inner.m("");
        this.inner.P("");
      }
      catch (CodedException)
      {
      }
    }

    public void Dispose()
    {
      if (this.inner == null)
        return;
      this.inner.Dispose();
      this.inner = (Rpk) null;
    }

    public void K(nXi b)
    {
      this.sink.i = b;
    }

    public bool K()
    {
      return this.inner.Q();
    }

    public void m(bool b)
    {
      try
      {
        this.inner.f(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string m()
    {
      return this.inner.J() as string;
    }

    public void f(string b)
    {
      try
      {
        this.inner.w(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string f()
    {
      return (string) this.inner.v();
    }

    public void C(string b)
    {
      try
      {
        this.inner.J(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string C() => (string) this.inner.i();
    public void S(string b)
    {
      try
      {
        this.inner.C(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string S() => this.inner.L() as string;
    public void v(string b)
    {
      try
      {
        this.inner.u(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public bool v() => this.inner.O();
    public void O(bool b)
    {
      try
      {
        this.inner.S(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public bool O() => this.inner.S();
    public void L(bool b)
    {
      try
      {
        this.inner.D(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void i(int b) => RHn.j<ArrayList>(this.inner.a(), b, 248, 'ñ');
    public void L() => RXH.a<ArrayList>(this.inner.a(), 264, 372);
    public void i() => ListAddProxy.R<object, ArrayList>(this.inner.a(), new RpR(), 532, 631);
    public int g() => aR.O<ArrayList>(this.inner.a(), 'ʙ', '˼');
    public string g(int b) => (string) ((RpR) MM.E<ArrayList>(this.inner.a(), b, 43, 37)).u();
    public string B(int b) => (string) ((RpR) MM.E<ArrayList>(this.inner.a(), b, 1, 15)).D();
    public void u(int b) => RHn.j<ArrayList>(this.inner.B(), b, 86, '_');
    public void B() => RXH.a<ArrayList>(this.inner.B(), 821, 841);
    public void u() => ListAddProxy.R<object, ArrayList>(this.inner.B(), new RvS(), 387, 480);
    public void D(string b) => ListAddProxy.R<object, ArrayList>(this.inner.B(), new RvS(b), 532, 631);
    public int D() => aR.O<ArrayList>(this.inner.B(), 'ϫ', 'Ύ');
    public string J(int b) => ((RvS) MM.E<ArrayList>(this.inner.B(), b, 961, 975)).r() as string;
    public void K(int b, string c)
    {
      try
      {
        ((RvS) MM.E<ArrayList>(this.inner.B(), b, 0, 14)).S(c);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string J() => this.inner.WQ() as string;
    public void w(string b)
    {
      try
      {
        this.inner.O(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public int w() => (int) this.inner.WJ();
    public string Z()
    {
      try
      {
        int num = this.w();
        switch (num)
        {
          case 0:
            return "OBJECT";
          case 1:
            return "ARRAY";
          case 2:
            return "STRING";
          case 3:
            return "NUMBER";
          case 4:
            return "BOOL";
          case 5:
            return "NULL";
          default:
            throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", '¹', 233));
        }
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string xK() => this.inner.Wi() as string;
    public void Z(string b)
    {
      try
      {
        this.inner.L(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string xm() => this.inner.Wv() as string;
    public string xf() => (string) this.inner.WL();
    public void xK(string b)
    {
      try
      {
        this.inner.m(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string xC() => (string) this.inner.WO();
    public string xS() => this.inner.WS() as string;
    public void xm(string b)
    {
      try
      {
        this.inner.P(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string xf(string b)
    {
      try
      {
        return (string) ((ComponentCore) this.inner).m(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xv()
    {
      try
      {
        this.inner.tS();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xO()
    {
      try
      {
        this.inner.tL();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xL()
    {
      try
      {
        this.inner.tJ();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public int xC(int b)
    {
      try
      {
        return this.inner.fe(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public string xS(int b)
    {
      try
      {
        return (string) this.inner.fJ(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public int xi()
    {
      try
      {
        return this.inner.tB();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public bool xv(string b)
    {
      try
      {
        return this.inner.fV(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xO(string b)
    {
      try
      {
        this.inner.fw(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xg()
    {
      try
      {
        this.inner.tQ();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xL(string b)
    {
      try
      {
        this.inner.ff(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xi(string b)
    {
      try
      {
        this.inner.Z(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void v(string b, string c, int e)
    {
      try
      {
        this.inner.T(b, c, e);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xg(string b)
    {
      try
      {
        this.inner.fG(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void u(string b, int c)
    {
      try
      {
        this.inner.y(b, c);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xB()
    {
      try
      {
        this.inner.ta();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xu()
    {
      try
      {
        this.inner.WB();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xD()
    {
      try
      {
        this.inner.ti();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xB(Stream b)
    {
      try
      {
        this.inner.fI((StreamWrapperBase) b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xu(Stream b)
    {
      try
      {
        this.inner.fC((StreamWrapperBase) b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xJ()
    {
      try
      {
        this.inner.tO();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public void xw()
    {
      try
      {
        this.inner.tv();
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public bool xD(string b)
    {
      try
      {
        return this.inner.fb(b);
      }
      catch (CodedException ex)
      {
        throw new FpB(ex);
      }
    }

    public virtual void nG(string b)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.WI(b);
    }
    
    public virtual void nd(string b)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.WR(b);
    }

    public virtual void Ij(int b, string c)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.cA(b, c);
    }

    public virtual void nj(string b)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.WY(b);
    }

    public virtual void ns(string b)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.Wk(b);
    }

    public virtual void nb(string b)
    {
      if (this.sink.i == null)
        return;
      this.sink.i.Wt(b);
    }
    }
}
