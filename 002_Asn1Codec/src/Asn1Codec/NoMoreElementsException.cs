using System;

namespace Asn1Codec {
  internal sealed class NoMoreElementsException : Exception {
    internal NoMoreElementsException()
      : base("No more elements.") {
    }

    internal sealed class ParseState {
      internal EvdeFen.Sql.SqlParser Parser;
      internal int Position;
    }
  }
}
