/*
 * Defines the twenty-three-column layout of the cached column-description table and converts
 * between ColumnDescription objects and its rows, as nwQ does for procedure parameters. Uj turns
 * one description into a value list in Columns order for inserting. Ub rebuilds a description from
 * the handle's current row by each column's Ordinal. The static column fields sit below the
 * methods, but only their order relative to Columns matters for initialization.
 */
using kwo170n;

using System.Xml.Serialization;



namespace kwo170n
{
	internal sealed class nwY:nwj
	{
		/// <summary>
		/// Returns the shared static array itself, so changes to it would alter the layout for
		/// every caller.
		/// </summary>
		public override CacheTableColumn[] Wq()
		{
			return Columns;
		}

		/// <summary>
		/// The twenty-three Adds line up with the twenty-three Columns entries by index; only
		/// ExtraInfo, the last, passes through P first.
		/// </summary>
		public override p Uj(object v)
		{
			// Throws InvalidCastException for any other type; a null argument fails on the first
			// call on r.
			ColumnDescription r = (ColumnDescription)v;
			var c = new p();
			c.Add(r.a());
			c.Add(r.L());
			c.Add(r.i());
			c.Add(r.f());
			c.Add(r.v());
			c.Add(r.y());
			c.Add(r.P());
			c.Add(r.r());
			c.Add(r.m());
			c.Add(r.Q());
			c.Add(r.O());
			c.Add(r.X());
			c.Add(r.ab());
			c.Add(r.aa());
			c.Add(r.aL());
			c.Add(r.ah());
			c.Add(r.ai());
			c.Add(r.aW());
			c.Add(r.af());
			c.Add(r.av());
			c.Add(r.ae());
			c.Add(r.ay());
			c.Add(P(r.an()));
			return c;
		}

		/// <summary>
		/// Reads only the current row, taking each field from its column's Ordinal; callers such as
		/// ReadColumns advance the handle first.
		/// </summary>
		public override object Ub(nug handle)
		{
			int ordinal = T(handle, OrdinalColumn.Ordinal, 0);
			string id = L(handle, IdColumn.Ordinal, null);
			string catalogName = L(handle, CatalogNameColumn.Ordinal, null);
			string schemaName = L(handle, SchemaNameColumn.Ordinal, null);
			string tableName = L(handle, TableNameColumn.Ordinal, null);
			string tableAlias = L(handle, TableAliasColumn.Ordinal, null);
			string columnName = L(handle, ColumnNameColumn.Ordinal, null);
			string columnAlias = L(handle, ColumnAliasColumn.Ordinal, null);
			int dataType = T(handle, DataTypeColumn.Ordinal, 16);
			int columnSize = T(handle, ColumnSizeColumn.Ordinal, 255);
			int precision = T(handle, PrecisionColumn.Ordinal, 255);
			int scale = T(handle, ScaleColumn.Ordinal, 0);
			string dataTypeName = L(handle, DataTypeNameColumn.Ordinal, null);
			bool isDbGenerated = B(handle, IsDbGeneratedColumn.Ordinal, false);
			bool isOwnedByDb = B(handle, IsOwnedByDbColumn.Ordinal, false);
			bool isHidden = B(handle, IsHiddenColumn.Ordinal, false);
			bool isNullable = B(handle, IsNullableColumn.Ordinal, true);
			bool isReadonly = B(handle, IsReadonlyColumn.Ordinal, false);
			bool isKey = B(handle, IsKeyColumn.Ordinal, false);
			bool isAutoIncrement = B(handle, IsAutoIncrementColumn.Ordinal, false);
			string description = L(handle, DescriptionColumn.Ordinal, null);
			string reference = L(handle, ReferenceColumn.Ordinal, null);
			// The ExtraInfo text goes through v and is cast to nk, so a result of any other type
			// throws here.
			nk extraInfo = (nk)v(L(handle, ExtraInfoColumn.Ordinal, null));
			var result = new ColumnDescription(ordinal, id, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo);
			return result;
		}
		/// <summary>
		/// Ordinals 0 to 22 equal each column's index in Columns, which Ub relies on when reading.
		/// </summary>
		public static readonly CacheTableColumn OrdinalColumn = new CacheTableColumn("Ordinal", 0);
		public static readonly CacheTableColumn IdColumn = new CacheTableColumn("Id", 1);
		public static readonly CacheTableColumn CatalogNameColumn = new CacheTableColumn("CatalogName", 2);
		public static readonly CacheTableColumn SchemaNameColumn = new CacheTableColumn("SchemaName", 3);
		public static readonly CacheTableColumn TableNameColumn = new CacheTableColumn("TableName", 4);
		public static readonly CacheTableColumn TableAliasColumn = new CacheTableColumn("TableAlias", 5);
		public static readonly CacheTableColumn ColumnNameColumn = new CacheTableColumn("ColumnName", 6);
		public static readonly CacheTableColumn ColumnAliasColumn = new CacheTableColumn("ColumnAlias", 7);
		public static readonly CacheTableColumn DataTypeColumn = new CacheTableColumn("DataType", 8);
		public static readonly CacheTableColumn ColumnSizeColumn = new CacheTableColumn("ColumnSize", 9);
		public static readonly CacheTableColumn PrecisionColumn = new CacheTableColumn("Precision", 10);
		public static readonly CacheTableColumn ScaleColumn = new CacheTableColumn("Scale", 11);
		public static readonly CacheTableColumn DataTypeNameColumn = new CacheTableColumn("DataTypeName", 12);
		public static readonly CacheTableColumn IsDbGeneratedColumn = new CacheTableColumn("IsDbGenerated", 13);
		/// <summary>
		/// The stored name is spelled IsOwnedByDB, and that exact text is what the create and
		/// insert commands use.
		/// </summary>
		public static readonly CacheTableColumn IsOwnedByDbColumn = new CacheTableColumn("IsOwnedByDB", 14);
		public static readonly CacheTableColumn IsHiddenColumn = new CacheTableColumn("IsHidden", 15);
		public static readonly CacheTableColumn IsNullableColumn = new CacheTableColumn("IsNullable", 16);
		public static readonly CacheTableColumn IsReadonlyColumn = new CacheTableColumn("IsReadonly", 17);
		public static readonly CacheTableColumn IsKeyColumn = new CacheTableColumn("IsKey", 18);
		public static readonly CacheTableColumn IsAutoIncrementColumn = new CacheTableColumn("IsAutoIncrement", 19);
		public static readonly CacheTableColumn DescriptionColumn = new CacheTableColumn("Description", 20);
		public static readonly CacheTableColumn ReferenceColumn = new CacheTableColumn("Reference", 21);
		/// <summary>
		/// The only column with an explicit size; the rest default to "string" with size 2000.
		/// </summary>
		public static readonly CacheTableColumn ExtraInfoColumn = new CacheTableColumn("ExtraInfo", 22, "string", 65535);

		/// <summary>
		/// Static initializers run in text order, so these fields are set before this array is
		/// built; declaring Columns above them would fill it with nulls.
		/// </summary>
		public static readonly CacheTableColumn[] Columns = new CacheTableColumn[] {
			OrdinalColumn,
			IdColumn,
			CatalogNameColumn,
			SchemaNameColumn,
			TableNameColumn,
			TableAliasColumn,
			ColumnNameColumn,
			ColumnAliasColumn,
			DataTypeColumn,
			ColumnSizeColumn,
			PrecisionColumn,
			ScaleColumn,
			DataTypeNameColumn,
			IsDbGeneratedColumn,
			IsOwnedByDbColumn,
			IsHiddenColumn,
			IsNullableColumn,
			IsReadonlyColumn,
			IsKeyColumn,
			IsAutoIncrementColumn,
			DescriptionColumn,
			ReferenceColumn,
			ExtraInfoColumn
		};
	}
}
