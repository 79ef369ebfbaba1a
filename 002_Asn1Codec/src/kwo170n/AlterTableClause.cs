namespace kwo170n {
	/// <summary>
	/// Empty abstract root for AlterTableActionClause and its subclasses.
	/// </summary>
	public abstract partial class AlterTableClause {
		protected AlterTableClause() { }
	}
}
