namespace Asn1Codec
{
	/// <summary>
	/// The state of FormulaRegistry, a nested type of FormulaRegistryHolders (whose other members are defined
	/// nowhere): the formulas by column alias and the function source that overrides the setting.
	/// </summary>
	internal partial class FormulaRegistryHolders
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
