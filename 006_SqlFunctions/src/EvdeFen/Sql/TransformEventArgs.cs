using System;
using System.Windows.Forms;

namespace EvdeFen.Sql {
  /// <summary>
  /// Conversion event args.
  /// </summary>
  public sealed class TransformEventArgs : EventArgs {
	public readonly SqlParser Query;
	public readonly ColumnInfo[] Columns;
	public TransformRow Row;
	
	public ColumnInfo[] TransformedColumns;
	public TransformRow[] TransformedRows;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="TransformEventArgs"/> class.
	/// </summary>
	/// <param name="query">The query.</param>
	/// <param name="columns">The columns.</param>
	public TransformEventArgs(SqlParser query, ColumnInfo[] columns)
	  : base() {
	  this.Query = query;
	  this.Columns = columns;
	}
  }
}
