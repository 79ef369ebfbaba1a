using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Represents the transform implementation to apply manipulate out sequentially.
	/// 
	/// @exclude
	/// </summary>
    /**
     * Represents the transform implementation to apply manipulate out sequentially.
     * 
     * @exclude
     */
    internal sealed class ChainedTransform : ITransformListener {
		private ExpressionList<ITransformListener> listeners;
		
		/// <summary>
		/// Create a new ChainedTransform.
		/// </summary>
        /**
         * Create a new ChainedTransform.
         */
        public ChainedTransform(ITransformListener first, ITransformListener second) {
			listeners = new ExpressionList<ITransformListener>();
			listeners.Add(first);
			listeners.Add(second);
		}

		public void OnTransforming(EvdeFen.Sql.TransformEventArgs args) {
			if (listeners == null) {
				return;
			}

			EvdeFen.Sql.ColumnInfo[] transed = null;
			EvdeFen.Sql.TransformEventArgs e = new EvdeFen.Sql.TransformEventArgs(args.Query, args.Columns);
			
			foreach (ITransformListener o in listeners) {
				o.OnTransforming(e);
				if (e.TransformedColumns != null) {
					transed = e.TransformedColumns;
					e = new EvdeFen.Sql.TransformEventArgs(args.Query, transed);
				} else {
					e = new EvdeFen.Sql.TransformEventArgs(args.Query, e.Columns);
				}
			}
			
			args.TransformedColumns = transed;
		}

		public void OnTransformed(EvdeFen.Sql.TransformEventArgs args) {
			if (listeners == null) {
				return;
			}
			
			if (listeners.GetCount() > 0) {
				listeners.GetAt(0).OnTransformed(args);
			}
		}
	}
}
