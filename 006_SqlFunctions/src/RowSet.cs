/*
 * Collects bindings in insertion order, marking each one open as it is added.
 */
namespace SqlFunctions {
	internal class RowSet : EventSender {
		public void AddRow(Binding o) {
			o.SetOpen(true);
			rows.Add(o);
			count++;
		}

		internal ExpressionList<Binding> GetRows() {
			return rows;
		}

		ExpressionList<Binding> rows = new ExpressionList<Binding>();
		int count = 0;
	}
}
