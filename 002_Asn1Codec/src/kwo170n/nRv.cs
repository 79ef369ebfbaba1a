#nullable disable
using System;
using System.IO;
using System.Threading;

namespace kwo170n
{
  /// <summary>
  /// This is the worker loop for queued event scripts. It exits after 20 idle waits of 100 ms each,
  /// which is about 2 seconds with an empty queue, or when Y is set.
  /// </summary>
  internal sealed class nRv
  {
    private nnp engine;
    public bool Y = false;
    private p queue = (p) null;

    public nRv(nnp engine, p queue)
    {
      this.engine = engine;
      this.queue = queue;
    }

    public void L()
    {
      int num1 = 0;
      while (!this.Y && num1 < 20)
      {
        QueuedScriptRun nRl = (QueuedScriptRun) null;
        if (this.engine.i() == null)
        {
          try
          {
            // When the engine has no i value, it waits through this call. If the call throws, the
            // worker stops.
            MelmeTro.AppOps.SendEmail.R(500, '£', 'Ó');
          }
          catch (Exception)
          {
            return;
          }
        }
        else
        {
          lock (this.queue)
          {
            if (this.queue.R() > 0)
            {
              // The head of the queue is removed while the lock is held. The script runs outside
              // the lock, so callers can keep adding work.
              nRl = (QueuedScriptRun) this.queue.c(0);
              this.queue.R(0);
            }
            else
            {
              ++num1;
              Monitor.Wait((object) this.queue, 100);
            }
            Monitor.Pulse((object) this.queue);
          }
          if (nRl != null)
          {
            // Any work resets the idle counter.
            num1 = 0;
            try
            {
              IOperationContext zs = (IOperationContext) this.engine.T((string) null, (string) null, (string) null);
              string script = nRl.cwd;
              IScriptItem scriptParams = nRl.f == null ? (IScriptItem) null : (IScriptItem) new nnQ(nRl.f);
              IItemCallback context = nRl.Q;
              IScriptItem keys = nRl.d == null ? (IScriptItem) null : (IScriptItem) new nnQ(nRl.d);
              IScriptItem output = nRl.r == null ? (IScriptItem) null : (IScriptItem) new nnQ(nRl.r);
              zs.p(script, scriptParams, context, keys, output);
            }
            catch (Exception ex)
            {
              // A failing script queues the error script with details of the failure. A failure in
              // the error script itself is not queued again, so failures cannot loop. The name
              // comparison ignores case.
              if (!StringTools.jd(nnp.o) && nRl.cwd.ToLowerInvariant() != nnp.o.ToLowerInvariant())
              {
                IFeedElement zc = new IFeedElement();
                zc.xq("message", "Exception caused when trying to execute the event " + nRl.cwd + ".\n" + vk.L(ex));
                zc.xq("script", nRl.cwd);
                zc.xq("type", "error");
                zc.xq("timestamp", nEE.v());
                QueuedScriptRun nRl2 = new QueuedScriptRun(nnp.o, zc, (IItemCallback) null, (IFeedElement) null, (IFeedElement) null);
                lock (this.queue)
                {
                  this.queue.Add((object) nRl2);
                  Monitor.Pulse((object) this.queue);
                }
              }
            }
          }
        }
      }
    }

    internal static void G<T0, T1>(T1 writer, T0 text, char key1, char key2)
      where T0 : class
      where T1 : TextWriter
    {
      writer.Write((string) (object) text);
    }
  }
}
