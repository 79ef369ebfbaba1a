/*
 * Adds no members to AlgorithmBase; DigestAlgorithmSet type-checks its children against this
 * class.
 */
namespace SqlFunctions {
    internal sealed class AlgorithmIdentifier : AlgorithmBase {
        public AlgorithmIdentifier() {
        }
    }
}
