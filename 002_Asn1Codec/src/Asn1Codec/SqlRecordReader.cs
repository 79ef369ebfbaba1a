/*
 * Builds the reader's column slots from the statement's column list on top of NumberParser,
 * tagging each slot with the column name. Formula columns get slot index -1 and the rest keep
 * their list position.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Net.Security;
using System.Web;
using System.Reflection.Emit;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;
using System.Windows.Forms;
using EvdeFen.Sql;
using System.Resources;

#pragma warning disable
namespace Asn1Codec {
	internal sealed class SqlRecordReader : NumberParser {
		public SqlRecordReader(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlStatement statement, ApiServerConnectionBase connection) 
		: base(resultSet, statement, connection, true) { }

		/// <summary>
		/// Replaces ColumnSlots with one slot per column in list order; e.g. columns [id, a formula
		/// named total, name] give slots (0,id), (-1,total), (2,name).
		/// </summary>
		protected internal override void LoadColumns() {
			object columns = Statement.GetColumns();
			ColumnSlots = new NumberParser.ColumnSlot[((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) columns).Size()];
			int index = 0;
			int count = ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) columns).Size();
			for (; index < count; index++) {
				object column = ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) columns).Get(index);
				bool isNotFormula = !((EvdeFen.Sql.SqlColumn) column is EvdeFen.Sql.SqlFormulaColumn);
					// The flag is negated, so this branch handles formula columns; later columns
					// keep their own index, so indexes are not compacted.
					if (!isNotFormula) {
						this.ColumnSlots[index] = new NumberParser.ColumnSlot(-1, (column as EvdeFen.Sql.SqlColumn).GetColumnName());
					} else {
						this.ColumnSlots[index] = new NumberParser.ColumnSlot(index, (column as EvdeFen.Sql.SqlColumn).GetColumnName());
					}
			}
			
		}

		/// <summary>
		/// Auto layout lets the runtime choose field order, so this struct's memory layout must not
		/// be relied on for interop.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct ColumnBuffer {
			internal BitBuffer Binding;
		}
	}
}
