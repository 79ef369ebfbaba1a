/*
 * Adds only a parameterless constructor to AlgorithmIdentifierElement.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed partial class ContentObject : AlgorithmIdentifierElement {
        public ContentObject() {
        }
    }
}
