/*
 * Sealed FRM subclass whose constructor calls w(23, 4, false), then sets A to 3.
 */
using MelmeTro;

namespace kwo170n {
	internal sealed partial class FFZ : FRM {
		#region Constructors and Destructors
		public FFZ() {
			w(23, 4, false);
			this.A = 3;
		}
		#endregion
	}
}
