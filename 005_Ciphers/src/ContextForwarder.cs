/*
 * Presents a request context's current row as a single feed element. It holds no data of its own.
 * Each override reads the context's current row at call time, casts it to the element type and
 * makes the same call with the same arguments, returning whatever the row returns. Because the row
 * is looked up on every call, one forwarder follows the context as its current row changes. If the
 * current row is null the call fails with a null reference, and if the row is not a feed element
 * the cast throws.
 */
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers
{
	using System.Collections;

	internal sealed class ContextForwarder : AnnotationSource
	{
		private string separator;

		/// <summary>
		/// Stores the given context in `context`, which every forwarding method reads, so the
		/// forwarder cannot be used before this runs.
		/// </summary>
		public ContextForwarder(FeedContext source)
		{
			context = null;
			this.separator = "_";
			context = source;
		}

		/// <summary>
		/// Writes go to whichever row is current at this moment, not to the row that was current
		/// when the forwarder was created.
		/// </summary>
		public override void AppendValue(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).AppendValue(key, value);
		}

		public override void AddChildIfMissing(AnnotationSource child)
		{
			((AnnotationSource)context.GetCurrentRow()).AddChildIfMissing(child);
		}

		public override void PutAttribute(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).PutAttribute(key, value);
		}

		public override void RemoveAttribute(string key)
		{
			((AnnotationSource)context.GetCurrentRow()).RemoveAttribute(key);
		}

		public override void ClearChildren()
		{
			((AnnotationSource)context.GetCurrentRow()).ClearChildren();
		}

		/// <summary>
		/// The returned element comes from the current row, so the caller gets that row's object
		/// and not a forwarder.
		/// </summary>
		public override AnnotationSource CloneWithValues(string key, bool create)
		{
			var child = ((AnnotationSource)context.GetCurrentRow()).CloneWithValues(key, create);
			return child;
		}

		public override void MergeFrom(AnnotationSource child, bool replace)
		{
			((AnnotationSource)context.GetCurrentRow()).MergeFrom(child, replace);
		}

		/// <summary>
		/// The format flag is passed through unchanged, so formatting follows the current row's own
		/// rules.
		/// </summary>
		public override string ResolveValue(string key, bool format)
		{
			var text = ((AnnotationSource)context.GetCurrentRow()).ResolveValue(key, format);
			return text;
		}

		/// <summary>
		/// The index is handed to the row as is, so valid index ranges are whatever the current row
		/// accepts.
		/// </summary>
		public override string ResolveValueAt(string key, bool format, int index)
		{
			var text = ((AnnotationSource)context.GetCurrentRow()).ResolveValueAt(key, format, index);
			return text;
		}

		public override int CountValuesFor(string key, bool format)
		{
			var number = ((AnnotationSource)context.GetCurrentRow()).CountValuesFor(key, format);
			return number;
		}

		public override ObjectList ResolveValues(string key, bool format)
		{
			var values = ((AnnotationSource)context.GetCurrentRow()).ResolveValues(key, format);
			return values;
		}

		public override string ResolveFirstValue(string key, bool format)
		{
			var value = ((AnnotationSource)context.GetCurrentRow()).ResolveFirstValue(key, format);
			return value;
		}

		public override ObjectList GetChildren()
		{
			var items = ((AnnotationSource)context.GetCurrentRow()).GetChildren();
			return items;
		}

		public override string GetAttribute(string key)
		{
			var value = ((AnnotationSource)context.GetCurrentRow()).GetAttribute(key);
			return value;
		}

		public override ArgumentTable GetAttributes()
		{
			var table = ((AnnotationSource)context.GetCurrentRow()).GetAttributes();
			return table;
		}

		public override ObjectList FindMatching(string key, bool format)
		{
			var children = ((AnnotationSource)context.GetCurrentRow()).FindMatching(key, format);
			return children;
		}

		public override void ClearAttribute(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).ClearAttribute(key, value);
		}

		/// <summary>
		/// Returns the current row's result unchanged; the local is named `exists`, but the value
		/// means only what the row's `TryAddAttribute` returns.
		/// </summary>
		public override bool TryAddAttribute(string key, string value)
		{
			var exists = ((AnnotationSource)context.GetCurrentRow()).TryAddAttribute(key, value);
			return exists;
		}

		public override void ReplaceAttribute(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).ReplaceAttribute(key, value);
		}

		public override void SetAttribute(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).SetAttribute(key, value);
		}

		public override void SetAttribute(string key, ObjectList value)
		{
			((AnnotationSource)context.GetCurrentRow()).SetAttribute(key, value);
		}

		public override void ReplaceChildren(ObjectList values)
		{
			((AnnotationSource)context.GetCurrentRow()).ReplaceChildren(values);
		}

		/// <summary>
		/// Adds the pair through `Hashtable.Add`, which throws on a null key or on a key already
		/// present, so callers must not repeat a key.
		/// </summary>
		internal static void AddEntry<T0, T1, T2>(T2 table, T0 key, T1 value, short seed, int salt) where T2 : Hashtable
		{
			table.Add(key, value);
		}
	}
}
