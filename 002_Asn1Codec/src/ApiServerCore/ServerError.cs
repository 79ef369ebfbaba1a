/*
 * A sealed error type whose constructors add no logic and pass a message and an optional text or
 * ErrorInfo detail to ServerErrorBase.
 */
namespace ApiServerCore {
    internal sealed class ServerError : ServerErrorBase {
        public ServerError() {
        }
        public ServerError(string message) : base(message) {
        }
        public ServerError(string message, string detail) : base(message, detail) {
        }
        public ServerError(string message, ErrorInfo detail) : base(message, detail) {
        }
    }
}
