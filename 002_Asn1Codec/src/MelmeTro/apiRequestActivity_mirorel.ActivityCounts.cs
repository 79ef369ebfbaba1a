namespace MelmeTro {
namespace src {

internal sealed partial class apiRequestActivity_mirorel {

	/// <summary>
	/// Asn1Codec.SieveRootSearch's state: the small primes, the upper bound, the step and the
	/// next sieve slot. A struct, so the field is usable without being allocated first.
	/// </summary>
	internal struct ActivityCounts {
		internal int[] methodCounts;
		internal Asn1Codec.BigNumber from;
		internal Asn1Codec.BigNumber to;
		internal int dayCount;
	}
}
}
}
