using MelmeTro;

namespace kwo170n {
	internal sealed class Fgn : FRM {
		#region Constructors and Destructors
		/// <summary>
		/// Tag 25 packet; the w arguments are passed as they stand.
		/// </summary>
		public Fgn() {
			w(25, 5, false);
			this.A = 3;
		}
		#endregion
	}
}
