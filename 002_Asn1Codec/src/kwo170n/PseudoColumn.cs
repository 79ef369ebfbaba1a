/*
 * Holds one parsed pseudo-column entry. ParsePseudoColumns sets ColumnName from the column list,
 * Value from the table part, and ColumnType from the "*" or "-" markers.
 */
namespace kwo170n
{
	using System.Runtime.InteropServices;

	internal class PseudoColumn
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct XInfo { internal string ChildCatalog; internal string ChildSchema; internal string ChildTable; internal object Value; internal string ParentTable; internal bool Flag; };

		public PseudoColumn() { }

		#region Derived attributes

		public string ColumnName;
		public string Value;

		public PseudoColumnType ColumnType;
		#endregion // Derived attributes
	}

	internal enum PseudoColumnType
	{
		tableAndValue,
		table,
		value
	}
}
