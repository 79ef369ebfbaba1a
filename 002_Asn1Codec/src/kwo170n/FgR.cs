/*
 * Sealed FRM subclass whose constructor calls w(27, 4, false), then sets A to 3.
 */
using MelmeTro;

namespace kwo170n {
	internal sealed class FgR : FRM {
		#region Constructors and Destructors
		public FgR() {
			w(27, 4, false);
			this.A = 3;
		}
		#endregion
	}
}
