/*
 * Defines the fifteen-column layout of the cached procedure-parameter table and converts between
 * ProcedureParameterDescription objects and its rows. Uj flattens one description into a value
 * list for inserting. Ub rebuilds a description from the handle's current row, reading each field
 * by its column's Ordinal. Columns, the Add order in Uj and the Ordinal numbers must stay aligned,
 * since the table is created and filled in Columns order but read back by Ordinal.
 */
using System.Xml.Serialization;


namespace kwo170n
{
	internal sealed class nwQ:nwj
	{
		/// <summary>
		/// Ordinals run 0 to 14 and match each column's index in Columns.
		/// </summary>
		public static readonly CacheTableColumn OrdinalColumn = new CacheTableColumn("Ordinal", 0);
		public static readonly CacheTableColumn IdColumn = new CacheTableColumn("Id", 1);
		public static readonly CacheTableColumn CatalogNameColumn = new CacheTableColumn("CatalogName", 2);
		public static readonly CacheTableColumn SchemaNameColumn = new CacheTableColumn("SchemaName", 3);
		public static readonly CacheTableColumn ProcedureNameColumn = new CacheTableColumn("ProcedureName", 4);
		public static readonly CacheTableColumn ParameterNameColumn = new CacheTableColumn("ParameterName", 5);
		public static readonly CacheTableColumn ParamTypeColumn = new CacheTableColumn("ParamType", 6);
		public static readonly CacheTableColumn DataTypeColumn = new CacheTableColumn("DataType", 7);
		public static readonly CacheTableColumn ColumnSizeColumn = new CacheTableColumn("ColumnSize", 8);
		public static readonly CacheTableColumn PrecisionColumn = new CacheTableColumn("Precision", 9);
		public static readonly CacheTableColumn ScaleColumn = new CacheTableColumn("Scale", 10);
		public static readonly CacheTableColumn IsNullableColumn = new CacheTableColumn("IsNullable", 11);
		public static readonly CacheTableColumn DataTypeNameColumn = new CacheTableColumn("DataTypeName", 12);
		public static readonly CacheTableColumn DescriptionColumn = new CacheTableColumn("Description", 13);
		/// <summary>
		/// Only ExtraInfo gets an explicit size; every other column takes the default from the
		/// two-argument constructor.
		/// </summary>
		public static readonly CacheTableColumn ExtraInfoColumn = new CacheTableColumn("ExtraInfo", 14, "string", 65535);

		/// <summary>
		/// Static initializers run in text order, so the column fields above are already set when
		/// this array is built.
		/// </summary>
		public static readonly CacheTableColumn[] Columns = new CacheTableColumn[] {
			OrdinalColumn,
			IdColumn,
			CatalogNameColumn,
			SchemaNameColumn,
			ProcedureNameColumn,
			ParameterNameColumn,
			ParamTypeColumn,
			DataTypeColumn,
			ColumnSizeColumn,
			PrecisionColumn,
			ScaleColumn,
			IsNullableColumn,
			DataTypeNameColumn,
			DescriptionColumn,
			ExtraInfoColumn
		};

		public override CacheTableColumn[] Wq()
		{
			return Columns;
		}

		/// <summary>
		/// Each of the fifteen Adds fills the slot of the Columns entry at the same index; only the
		/// last value, ExtraInfo, passes through P first.
		/// </summary>
		public override p Uj(object v)
		{
			// Any argument of another type throws InvalidCastException here.
			ProcedureParameterDescription r = (ProcedureParameterDescription)v;
			var c = new p();
			c.Add(r.m());
			c.Add(r.N());
			c.Add(r.u());
			c.Add(r.v());
			c.Add(r.Q());
			c.Add(r.P());
			c.Add(r.X());
			c.Add(r.L());
			c.Add(r.C());
			c.Add(r.i());
			c.Add(r.bh());
			c.Add(r.bb());
			c.Add(r.bF());
			c.Add(r.bm());
			c.Add(P(r.bN()));
			return c;
		}

		/// <summary>
		/// Reads only the current row; the caller advances the handle before each call.
		/// </summary>
		public override object Ub(nug handle)
		{
			int ordinal = T(handle, OrdinalColumn.Ordinal, 0);
			string id = L(handle, IdColumn.Ordinal, null);
			string catalogName = L(handle, CatalogNameColumn.Ordinal, null);
			string schemaName = L(handle, SchemaNameColumn.Ordinal, null);
			string procedureName = L(handle, ProcedureNameColumn.Ordinal, null);
			string parameterName = L(handle, ParameterNameColumn.Ordinal, null);
			int paramType = T(handle, ParamTypeColumn.Ordinal, 0);
			int dataType = T(handle, DataTypeColumn.Ordinal, 16);
			int columnSize = T(handle, ColumnSizeColumn.Ordinal, 255);
			int precision = T(handle, PrecisionColumn.Ordinal, 255);
			int scale = T(handle, ScaleColumn.Ordinal, 0);
			bool isNullable = B(handle, IsNullableColumn.Ordinal, true);
			string dataTypeName = L(handle, DataTypeNameColumn.Ordinal, null);
			string description = L(handle, DescriptionColumn.Ordinal, null);
			// The stored ExtraInfo text goes through v and is cast to nk.
			nk extraInfo = (nk)v(L(handle, ExtraInfoColumn.Ordinal, null));
			var result = new ProcedureParameterDescription(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, dataTypeName, description, extraInfo);
			return result;
		}
	}
}
