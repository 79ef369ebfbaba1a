using System.Data;

namespace kwo170n
{
	/// <summary>
	/// Identifies the primary key of a complex set.
	/// </summary>
	public class njC : npw
	{
		/// <summary>
		/// Initializes a new instance of the DataColumnCollection class
		/// </summary>
		/// <param name="cols"></param>
		public njC( ColumnDescription[] cols ) : base(cols)
		{
		}


		/// <summary>
		/// Determines whether the specified index is a primary key.
		/// </summary>
		/// <param name="index">the index of the column</param>
		/// <returns>true if the specified index appears in the primary key.</returns>
		public bool K(int index)
		{
			// A column belongs to the primary key when its key marker is not empty.
			return! StringTools.jd((string)P(index) .ay() );
		}

		/// <summary>
		/// Determines whether the specified column name is a primary key.
		/// </summary>
		/// <param name="colname">the name of the column</param>
		/// <returns>true if the specified colname appears in the primary key.</returns>
		public bool H(string colname)
		{
			// Same test as the index overload, but looking the column up by name.
			return! StringTools.jd(X(colname) .ay() as string );
		}
	}
}
