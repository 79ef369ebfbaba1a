/*
 * An AlgorithmBase subtype that adds no members or behaviour.
 */
namespace SqlFunctions {
    internal sealed class RawValue : AlgorithmBase {
        public RawValue()
        {
        }
    }
}
