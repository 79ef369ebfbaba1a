using System;
using System.Windows.Forms;

namespace EvdeFen.Sql {
  /// <summary>
  /// Row conversion event args.
  /// </summary>
  public sealed class TransformRow {
	public Object[] Values;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="TransformRow"/> class.
	/// </summary>
	/// <param name="values">The values.</param>
	public TransformRow(Object[] values) {
	  this.Values = values;
	}
  }
}
