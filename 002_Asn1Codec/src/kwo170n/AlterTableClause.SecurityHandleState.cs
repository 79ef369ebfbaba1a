namespace kwo170n
{
	public abstract partial class AlterTableClause
	{
		/// <summary>
		/// The security handle, its use count and whether it is still valid, held by EOZ.
		/// </summary>
		internal sealed class K
		{
			internal nsoftware.Sys.Internal.Public.SecHandle b;

			internal int a;

			internal bool L;
		}
	}
}
