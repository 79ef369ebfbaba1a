namespace MelmeTro {
using Asn1Codec;

namespace SchedulerOps {
public partial class Get {
  internal sealed class Holder {
    internal WebSocketClient data;
  }
}
}
}
