namespace EvdeFen.Functions
{
	public partial class EXPR
	{
		/// <summary>
		/// The function a FunctionEvaluator runs; a value held in the evaluator's field, so setting
		/// Function needs no instance made first.
		/// </summary>
		internal struct FunctionHolder
		{
			internal EvdeFen.Sql.IFunction Function;
		}
	}
}
