namespace kwo170n {
	/// <summary>
	/// Empty abstract root for EEp and its subclasses.
	/// </summary>
	public abstract partial class EEH {
		protected EEH() { }
	}
}
