namespace Ciphers
{
	using System.Collections;

	internal sealed class ContextForwarder : AnnotationSource
	{
		private string separator;

		public ContextForwarder(FeedContext source)
		{
			context = null;
			this.separator = "_";
			context = source;
		}

		public override void SetAttribute(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).SetAttribute(key, value);
		}

		public override void AddChild(AnnotationSource child)
		{
			((AnnotationSource)context.GetCurrentRow()).AddChild(child);
		}

		public override void SetProperty(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).SetProperty(key, value);
		}

		public override void RemoveChild(string key)
		{
			((AnnotationSource)context.GetCurrentRow()).RemoveChild(key);
		}

		public override void Close()
		{
			((AnnotationSource)context.GetCurrentRow()).Close();
		}

		public override AnnotationSource OpenChild(string key, bool create)
		{
			var child = ((AnnotationSource)context.GetCurrentRow()).OpenChild(key, create);
			return child;
		}

		public override void AttachChild(AnnotationSource child, bool replace)
		{
			((AnnotationSource)context.GetCurrentRow()).AttachChild(child, replace);
		}

		public override string GetString(string key, bool format)
		{
			var text = ((AnnotationSource)context.GetCurrentRow()).GetString(key, format);
			return text;
		}

		public override string GetStringAt(string key, bool format, int index)
		{
			var text = ((AnnotationSource)context.GetCurrentRow()).GetStringAt(key, format, index);
			return text;
		}

		public override int GetInt(string key, bool format)
		{
			var number = ((AnnotationSource)context.GetCurrentRow()).GetInt(key, format);
			return number;
		}

		public override ObjectList GetList(string key, bool format)
		{
			var values = ((AnnotationSource)context.GetCurrentRow()).GetList(key, format);
			return values;
		}

		public override string GetValue(string key, bool format)
		{
			var value = ((AnnotationSource)context.GetCurrentRow()).GetValue(key, format);
			return value;
		}

		public override ObjectList GetItems()
		{
			var items = ((AnnotationSource)context.GetCurrentRow()).GetItems();
			return items;
		}

		public override string GetFirst(string key)
		{
			var value = ((AnnotationSource)context.GetCurrentRow()).GetFirst(key);
			return value;
		}

		public override ArgumentTable GetTable()
		{
			var table = ((AnnotationSource)context.GetCurrentRow()).GetTable();
			return table;
		}

		public override ObjectList GetChildren(string key, bool format)
		{
			var children = ((AnnotationSource)context.GetCurrentRow()).GetChildren(key, format);
			return children;
		}

		public override void Assign(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).Assign(key, value);
		}

		public override bool HasValue(string key, string value)
		{
			var exists = ((AnnotationSource)context.GetCurrentRow()).HasValue(key, value);
			return exists;
		}

		public override void Replace(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).Replace(key, value);
		}

		public override void BindText(string key, string value)
		{
			((AnnotationSource)context.GetCurrentRow()).BindText(key, value);
		}

		public override void BindList(string key, ObjectList value)
		{
			((AnnotationSource)context.GetCurrentRow()).BindList(key, value);
		}

		public override void ApplyList(ObjectList values)
		{
			((AnnotationSource)context.GetCurrentRow()).ApplyList(values);
		}

		internal static void AddEntry<T0, T1, T2>(T2 table, T0 key, T1 value, short seed, int salt) where T2 : Hashtable
		{
			table.Add(key, value);
		}
	}
}
