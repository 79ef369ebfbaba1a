/*
 * Holds one cached list of stored-procedure parameters, together with a clone of the table that
 * identifies it, so a caller can find the list again by matching catalog and name.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ProcedureCacheEntry
    {
        private EvdeFen.Sql.SqlTable table;
        private TypedList<ProcedureParameter> parameters = new TypedList<ProcedureParameter>();

        /// <summary>
        /// Appends to any parameters already held rather than replacing them, then clones source. A
        /// null items list adds nothing, and the result is 0 in every case.
        /// </summary>
        public int SetParameters(EvdeFen.Sql.SqlTable source, TypedList<ProcedureParameter> items) {
            if (items != null) {
                for (int index = 0; index < items.GetCount(); index++) {
                    parameters.Add(items.PeekAt(index));
                }
            }

            table = (SqlTable) source.Clone();

            int result = 0;
            return result;
        }

        public bool Matches(EvdeFen.Sql.SqlTable other) {
            String catalog = table.GetCatalog();
            // A null stored catalog matches any catalog, so only the names are compared, ignoring
            // case.
            if (catalog != null && !StringUtil.EqualsIgnoreCase(catalog, other.GetCatalog())) {
                bool sameCatalog = false;
                return sameCatalog;
            }

            String tableName = table.GetName();

            bool sameName = StringUtil.EqualsIgnoreCase(tableName, other.GetName());
            return sameName;
        }

        public TypedList<ProcedureParameter> GetParameters() {
            return parameters;
        }
    }
}
