/*
 * Adds nothing to AlgorithmBase; ExtendedCertificate uses it for its middle field.
 */
namespace SqlFunctions {
    internal sealed class NullParameters : AlgorithmBase {
        public NullParameters() {
        }
    }
}
