/*
 * Sealed FRM subclass whose constructor calls w(28, 1, false), then sets A to 3.
 */
using MelmeTro;

namespace kwo170n {
	internal sealed class FgF : FRM {
		#region Constructors and Destructors
		public FgF() {
			w(28, 1, false);
			this.A = 3;
		}
		#endregion
	}
}
