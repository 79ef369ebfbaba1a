/*
 * Specializes the schema syncer so that column size comparison returns 0 for every source and
 * target pair.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class ColumnComparer : SchemaSyncer {
		public ColumnComparer(DataAccessBase3 dataAccess, ILogger logger) : base(dataAccess, logger, 1)
		{
		}
		protected internal override int CompareColumnSize(ColumnInfo source, ColumnInfo target) {
			int result = 0;
			return result;
		}
	}
}
