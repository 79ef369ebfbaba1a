/*
 * An AlgorithmBase subtype that adds no members or behaviour.
 */
namespace SqlFunctions {
    internal sealed class OctetStringElement : AlgorithmBase {
        public OctetStringElement() {
        }
    }
}
