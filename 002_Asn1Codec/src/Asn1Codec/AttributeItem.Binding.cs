using System.Collections;

namespace Asn1Codec
{
	/// <summary>
	/// The item of the 006 runtime copy (SqlFunctions.Binding, its RssItem) is this item under
	/// other member names; each one is the member of this class that RssItem's does the work of.
	/// </summary>
	internal sealed partial class AttributeItem : SqlFunctions.Binding
	{
		void SqlFunctions.Binding.SetIncludeHidden(bool trim) { SetRawValues(trim); }
		void SqlFunctions.Binding.SetPrefixedString(string name, string value) { AppendAttr(name, value); }
		void SqlFunctions.Binding.SetListValue(string name, SqlFunctions.ObjectList value) { SetAttrValues(name, value); }

		void SqlFunctions.Binding.SetArrayList(string name, ArrayList value)
		{
			if (value != null)
			{
				SetAttrValues(name, value);
			}
		}

		void SqlFunctions.Binding.SetNullValue(string name) { ClearAttrs(name); }
		void SqlFunctions.Binding.CopyFrom(SqlFunctions.Binding item) { CopyFrom(item as MelmeTro.MIRORELItem); }
		int SqlFunctions.Binding.GetColumnIndex(string name) { return GetAttrIndex(name); }
		string SqlFunctions.Binding.GetString(string name) { return GetAttr(name); }
		string SqlFunctions.Binding.GetStringAt(string name, int position) { return GetAttr(name, position); }
		string SqlFunctions.Binding.GetStringByIndex(int position) { return GetAttr(position); }
		string SqlFunctions.Binding.GetStringAtIndex(int position, int valuePosition) { return GetAttr(position, valuePosition); }
		int SqlFunctions.Binding.GetValueCount(string name) { return GetAttrCount(name); }
		int SqlFunctions.Binding.GetCountByIndex(int position) { return GetAttrCount(position); }
		string SqlFunctions.Binding.GetLiteral(string name) { return GetNamespace(name); }
		bool SqlFunctions.Binding.IsOpen() { return IsWritable(); }
		string[] SqlFunctions.Binding.GetNames() { return ListAttrs(); }
		string[] SqlFunctions.Binding.GetNamesMatching(string name) { return ListAttrs(name); }
		void SqlFunctions.Binding.SetStringField(string name, string value) { SetAttr(name, value); }
		void SqlFunctions.Binding.SetIndexedStringField(string name, string value, int row) { SetAttr(name, value, row); }
		void SqlFunctions.Binding.SetStringFieldByIndex(int position, string value) { SetAttr(position, value); }
		void SqlFunctions.Binding.SetIndexedStringFieldByIndex(int position, string value, int row) { SetAttr(position, value, row); }
		void SqlFunctions.Binding.SetTextValue(string name, string value) { SetNamespace(name, value); }
		void SqlFunctions.Binding.SetOpen(bool readOnly) { SetWritable(readOnly); }
		void SqlFunctions.Binding.SetCollapsed(bool trim) { UseVectorItem(trim); }
		bool SqlFunctions.Binding.IsArray() { return IsVectorItem(); }
		Hashtable SqlFunctions.Binding.GetHashtable() { return GetKeyIndex(); }
		void SqlFunctions.Binding.SetHashtable(Hashtable value) { SetKeyIndex(value); }
		ArrayList SqlFunctions.Binding.GetArrayList() { return GetValues(); }
		void SqlFunctions.Binding.ReplaceList(ArrayList value) { SetValues(value); }
	}
}
