/*
 * Declares an exception whose constructors pass their arguments unchanged to the base type, with a
 * nested mutable holder class.
 */
namespace kwo170n {
	internal sealed class ApiException : FSj {
		public ApiException() {
		}

		public ApiException(string message) : base(message) {
		}

		public ApiException(string message, string detail) : base(message, detail) {
		}

		public ApiException(string message, StreamWrapperBase cause) : base(message, cause) {
		}

		/// <summary>
		/// Fields are open to the whole assembly and start at defaults: false, zero and null.
		/// </summary>
		internal sealed class State {
			internal bool Flag;
			internal int Count;
			internal RSS First;
			internal RSS Second;

			internal State() {
			}
		}
	}
}
