namespace kwo170n {
	internal sealed partial class nHv {
		/// <summary>
		/// The schema's table nodes (its declaration was missing; its users fill and read it).
		/// </summary>
		internal ng<nHL> G;
	}
}
