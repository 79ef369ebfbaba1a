#nullable disable
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace kwo170n
{
  /// <summary>
  /// This owns the event queue and starts a worker thread on demand. The worker ends when idle, and
  /// the next call to E starts a new one.
  /// </summary>
  internal sealed class nRH
  {
    public nnp cwe;
    private Thread worker;
    private RHv.x state;

    public nRH(nnp engine)
    {
      this.state = new RHv.x();
      this.cwe = (nnp) null;
      this.state.j = (nRv) null;
      this.state.t = (p) null;
      this.worker = (Thread) null;
      this.cwe = engine;
      this.state.t = new p();
      this.state.j = new nRv(engine, this.state.t);
    }

    public void D()
    {
      // The stop flag is set under the queue lock. The worker checks it only between items.
      lock (this.state.t)
        this.state.j.Y = true;
    }

    public void f(string script, IFeedElement parameters, IItemCallback context) => this.E(script, parameters, context, (IFeedElement) null, (IFeedElement) null);

    public void E(string script, IFeedElement parameters, IItemCallback context, IFeedElement keys, IFeedElement output)
    {
      // When CO.E() is true, queued events are dropped.
      if (CO.E())
        return;
      try
      {
        // An empty script name, or a missing engine, is silently ignored.
        if (script == null || script.Length < 1 || this.cwe == null)
          return;
        QueuedScriptRun nRl = new QueuedScriptRun(script, parameters, context, keys, output);
        lock (this.state.t)
        {
          this.state.t.Add((object) nRl);
          // A thread is started only when none is alive. This happens inside the lock, so two
          // callers cannot both start one.
          if (this.worker == null || !this.worker.IsAlive)
          {
            this.worker = new Thread(new ThreadStart(this.state.j.L));
            this.worker.Start();
          }
          Monitor.Pulse((object) this.state.t);
        }
      }
      catch (Exception ex)
      {
        // When queuing fails, the error script is called directly, unless the failing script is
        // the error script itself.
        if (StringTools.jd(nnp.o) || script.ToLowerInvariant() == nnp.o.ToLowerInvariant())
          return;
        IFeedElement zc = new IFeedElement();
        zc.xq("message", "Exception caused when trying to execute the event " + script + ".\n" + vk.L(ex));
        zc.xq("script", script);
        zc.xq("type", "error");
        zc.xq("timestamp", nEE.v());
        this.f(nnp.o, zc, context);
      }
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct x
    {
      internal uint[] T;
    }
  }
}
