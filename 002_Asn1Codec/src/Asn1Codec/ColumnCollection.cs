using System;

namespace Asn1Codec
{
	/// <summary>
	/// This collection contains all the columns and corresponding column information
	/// </summary>
	public class ColumnCollection : ColumnInfoCollection
	{
		/// <summary>
		/// Initializes the collection with passed array.
		/// </summary>
		/// <param name="arr">Array which holds information about each column.</param>
		public ColumnCollection(EvdeFen.Sql.ColumnInfo[] arr) : base(arr)
		{
		}

		/// <summary>
		/// Returns whether the column with the specified index has a reference.
		/// </summary>
		/// <param name="index">Index of the column.</param>
		/// <returns>True if the column has a reference.</returns>
		public bool HasValueAt(int index)
		{
			// A column has a reference when its reference text is neither null nor empty.
			bool variRetVar = !StringUtil.IsNullOrEmpty(this.GetAt(index).GetReference());
			return variRetVar;
		}

		/// <summary>
		/// Returns whether the column with the specified name has a reference.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>True if the column has a reference.</returns>
		public new bool ContainsKey(String columnName)
		{
			bool variRetVar;

			variRetVar = !StringUtil.IsNullOrEmpty(GetByKey(columnName).GetReference());

			return variRetVar;
		}
	}
}
