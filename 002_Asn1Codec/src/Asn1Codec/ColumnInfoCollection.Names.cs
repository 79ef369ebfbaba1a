namespace Asn1Codec {
	public partial class ColumnInfoCollection {
		// The names the statement/cache classes call: the count, a column by name, adding one.
		public int B() { return Count(); }
		public int GetCount() { return Count(); }
		public bool ContainsColumn(string name) { return ContainsKey(name); }
		public bool Q(string name) { return ContainsKey(name); }
		public void Add(EvdeFen.Sql.ColumnInfo column) { Add2(column); }
		// Whether the column at index references another (a foreign key), as sys_foreignkeys lists.
		public bool HasValueAt(int index) { return !StringUtil.IsNullOrEmpty(ReferenceAt(index)); }
	}
}
