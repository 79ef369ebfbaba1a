namespace kwo170n {
    abstract partial class ClientEventHandlerBase {
        /// <summary>
        /// Holds a reference to the handler's target; the class is sealed, so nothing can extend
        /// it.
        /// </summary>
        internal sealed class State {
            internal EFC Target;
        }
    }
}
