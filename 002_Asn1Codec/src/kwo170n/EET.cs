namespace kwo170n {
	/// <summary>
	/// Passes all into the distinct slot and distinct into the all slot, so m() returns the all
	/// argument.
	/// </summary>
	public sealed class EET : EEp {
		public EET(CloneableList<ColumnDeclaration> defines, bool distinct, bool all) : base(ERn.y, defines, all, distinct, false) { }
    }
}
