using MelmeTro;

namespace Asn1Codec {
    /// <summary>
    /// Raised, with code mirorel:item, when an item cannot be modified.
    /// </summary>
    internal sealed class ReadOnlyItemException : MIRORELException {

        internal ReadOnlyItemException()
            : base("mirorel:item", "This item cannot be modified.") {}

	}
}
