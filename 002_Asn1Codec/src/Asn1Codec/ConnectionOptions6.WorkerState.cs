using System;
using System.Collections;

namespace Asn1Codec
{
  public partial class ConnectionOptions6
  {
    internal sealed class WorkerState {
      internal ThreadedPagedQuery.PageWorker[] Workers;
      internal bool Stopped;
      internal System.Threading.Thread WorkerThread;
    }
  }
}
