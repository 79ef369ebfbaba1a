namespace SqlFunctions {
	internal class RowSet : EventSender {
		/// <summary>
		/// The cast throws unless the binding is an RssItem.
		/// </summary>
		public void AddRow(Binding o) {
			((RssItem) o).SetOpen(true);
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
