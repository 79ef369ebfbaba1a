using MelmeTro;

namespace kwo170n {
	internal sealed class Fgk : FRM {
		#region Constructors and Destructors
		/// <summary>
		/// Tag 24 packet; the w arguments are passed as they stand.
		/// </summary>
		public Fgk() {
			w(24, 1, false);
			this.A = 3;
		}
		#endregion
	}
}
