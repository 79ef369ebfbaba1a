using MelmeTro;

namespace kwo170n {
	internal sealed class Fgg : FRM {
		#region Constructors and Destructors
		/// <summary>
		/// Tag 30 packet; the w arguments are passed as they stand.
		/// </summary>
		public Fgg() {
			w(30, 4, false);
			this.A = 3;
		}
		#endregion
	}
}
