using System;

namespace Asn1Codec {
  internal sealed class UnknownHostException : Exception {
    internal UnknownHostException()
      : base("Host unknown.") {
    }
  }
}
