namespace Asn1Codec
{
	/// <summary>
	/// The state of FormulaRegistry, a nested type of XlV (whose other members are defined
	/// nowhere): the formulas by column alias and the function source that overrides the setting.
	/// </summary>
	internal partial class XlV
	{
		internal sealed class FormulaStore
		{
			internal TypedHashtable<string, EvdeFen.Sql.IFormula> o;

			internal string W;

			internal FormulaStore()
			{
			}
		}
	}
}
