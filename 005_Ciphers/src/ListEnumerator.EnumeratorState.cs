using System.Collections;
using LastStatement = Asn1Codec.LastKeyword;
using FormatTemplate = Asn1Codec.FormatParser;

namespace Ciphers {
    internal partial class ListEnumerator {
   internal sealed class EnumeratorState {
      internal FormatTemplate Head;
      internal FormatTemplate Tail;
      internal bool Flag;
      internal FormatTemplate Node;
      internal LastStatement Source;
      internal bool Done;
      internal EnumeratorState() {
      }
   }
    }
}
