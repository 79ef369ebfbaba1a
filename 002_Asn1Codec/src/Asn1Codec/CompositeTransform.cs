/*
 * Chains two transforms into one. For columns, each transform receives the columns the previous
 * one produced, and the last non-null output is reported; rows are passed through every transform
 * in order on the same arguments.
 */
using MelmeTro;
using System;
using EvdeFen.Sql;

namespace Asn1Codec {
internal sealed class CompositeTransform : ConnectionSettings2 {
	private TypedList<ConnectionSettings2> transforms;
	public CompositeTransform(ConnectionSettings2 first, ConnectionSettings2 second) {
		transforms = new TypedList<ConnectionSettings2>();
		transforms.Add(first);
		transforms.Add(second);
	}
	public void TransformColumns(TransformEventArgs args) {
		if (transforms == null) {
			return;
		}
		Array columns = null;
		// Each transform gets fresh arguments, so one that sets no output does not leave a stale
		// value for the next.
		Object step = new TransformEventArgs(args.Query, args.Columns);
		TypedEnumerator<ConnectionSettings2> enumerator = transforms.GetTypedEnumerator();
		try {
			while (enumerator.MoveNext()) {
				ConnectionSettings2 item = enumerator.Current;
				item.TransformColumns(step as TransformEventArgs);
				// For example, if the first transform yields five columns and the second yields
				// none, the five columns are reported.
				if ((step as TransformEventArgs).TransformedColumns != null) {
					columns = (step as TransformEventArgs).TransformedColumns;
					step = new TransformEventArgs(args.Query, columns as ColumnInfo[]);
				} else {
					step = new TransformEventArgs(args.Query, (step as TransformEventArgs).Columns);
				}
			}
		} finally {
			if (enumerator != null) {
				((IDisposable) enumerator).Dispose();
			}
		}
		// Stays null when no transform produced columns, so the caller falls back to the original
		// metadata.
		args.TransformedColumns = columns as ColumnInfo[];
	}
	public void TransformRow(TransformEventArgs args) {
		if (transforms == null) {
			return;
		}
		for (int i = 0; i < transforms.GetCount(); i++) {
			// All transforms share one argument object, so each sees the row and row list left by
			// the ones before.
			transforms.Get(i).TransformRow(args);
		}
	}
}
}
