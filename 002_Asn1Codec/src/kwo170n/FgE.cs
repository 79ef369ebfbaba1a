/*
 * Sealed FRM subclass whose constructor calls w(26, 1, false), then sets A to 3.
 */
using MelmeTro;

namespace kwo170n {
	internal sealed class FgE : FRM {
		#region Constructors and Destructors
		public FgE() {
			w(26, 1, false);
			this.A = 3;
		}
		#endregion
	}
}
