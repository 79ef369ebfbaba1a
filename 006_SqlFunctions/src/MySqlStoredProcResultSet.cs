/*
 * Adds stored-procedure output parameters to the MySQL result set. When the base class loads the
 * first row of a result that followed an OK packet, OnColumnsLoaded keeps rowBuffer.Copy() as
 * outputRow. LoadParameters builds parameter descriptions once from the column metadata.
 * GetOutputValue finds a parameter's ordinal by name and decodes that column from outputRow.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MySqlStoredProcResultSet : MySqlResultSet, ISPResultSet
	{
		private ParameterBuffer outputRow;

		private global::Asn1Codec.IParameterRows parameters;

		public MySqlStoredProcResultSet(MySqlCommand connection, global::Asn1Codec.SqlValueConverter convert) : base(connection, convert)
		{
		}

		public SpParameterInfo[] GetOutputParameters()
		{
			SpParameterInfo[] result;

			// Output parameters exist only when the header set rowAvailable; otherwise the result
			// is null.
			if (IsRowAvailable()) {
				LoadParameters();
				result = this.parameters.Items.ToArray();
			} else {
				result = null;
			}
			return result;
		}

		public object GetOutputValue(string parameterName, int fieldType)
		{
			object result;

			if (this.outputRow != null) {
				LoadParameters();
				// An unknown name gives -1, and the method then returns null.
				int columnOrdinal = this.parameters.IndexOfKey(parameterName);

				if (columnOrdinal > -1) {
					result = ReadTypedValue(this.outputRow, columnOrdinal, fieldType);
					return result;
				}
			}
			result = null;
			return result;
		}

		public object GetReturnValue(int index)
		{
			object result = null;
			return result;
		}

		protected internal override void OnColumnsLoaded()
		{
			if (rowBuffer != null) {
				outputRow = rowBuffer.Copy();
			}
		}

		private void LoadParameters()
		{
			if (parameters == null) {
				parameters = new global::Asn1Codec.IParameterRows();

				// A failure while building leaves the list as filled so far. Because parameters is
				// already non-null, the list is not rebuilt.
				try {
					EvdeFen.Sql.ColumnInfo[] metadata = GetMetadata();

					for (int i = 0; i < metadata.Length; i++) {
						EvdeFen.Sql.ColumnInfo columnInfo = metadata[i];
						parameters.Add2(new SpParameterInfo(i, "", null, null, null, columnInfo.GetColumnName(), 4, columnInfo.GetDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), false, columnInfo.GetDataTypeName(), null, null));
					}
				} catch (Exception) {
				}
			}
		}
	}
}
