using System;
using System.Collections;

namespace Asn1Codec
{
  public partial class ConnectionOptions6
  {
    internal sealed class WorkerState {
      internal ThreadedPagedQuery.PageWorker[] buffers;
      internal bool isRunning;
      internal System.Threading.Thread worker;
    }
  }
}
