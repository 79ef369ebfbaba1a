using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	/// <summary>
	/// The command parameter ProviderSession makes when the SQLite provider's factory can't be
	/// loaded: a plain parameter holding its name, type, direction, size and value.
	/// </summary>
	internal partial class ParameterFallback : DbParameter
	{
		private DbType dbType = DbType.String;
		private ParameterDirection direction = ParameterDirection.Input;
		private string parameterName = "";
		private string sourceColumn = "";

		public override DbType DbType { get { return dbType; } set { dbType = value; } }

		public override ParameterDirection Direction { get { return direction; } set { direction = value; } }

		public override bool IsNullable { get; set; }

		public override string ParameterName { get { return parameterName; } set { parameterName = value ?? ""; } }

		public override int Size { get; set; }

		public override string SourceColumn { get { return sourceColumn; } set { sourceColumn = value ?? ""; } }

		public override bool SourceColumnNullMapping { get; set; }

		public override object Value { get; set; }

		public override void ResetDbType()
		{
			dbType = DbType.String;
		}
	}
}
