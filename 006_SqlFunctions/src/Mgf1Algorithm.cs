/*
 * An AlgorithmBase preset to one OID, whose parameters are a nested AlgorithmIdentifier; that
 * nested identifier has its own parameters switched off.
 */
namespace SqlFunctions {
    internal sealed class Mgf1Algorithm : AlgorithmBase {
        internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();

        public
        Mgf1Algorithm() {
            ObjectId.Oid = "1.2.840.113549.1.1.8"; // MGF1
            Parameters = HashAlgorithm; // Sha1 identifier.
            HashAlgorithm.Parameters.SetDefinite(false);
            HashAlgorithm.ObjectId.Oid = "1.3.14.3.2.26"; // Parameter object identifier
        }
    }
}
