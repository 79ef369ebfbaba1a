/*
 * Describes one database provider to the SQL layer through fixed type names, double-quoted
 * identifiers, paging flags and statement building. Statement text comes from one static dialect
 * instance, shared by every instance and clone, which is configured with the current rebuild
 * options before each build. Parameter values are passed on unchanged, and table renames are
 * refused with an exception.
 */
using EvdeFen.Sql;
using System.Data;

namespace SqlFunctions
{
    internal sealed class Db2Dialect : ProviderBase
    {

        /// <summary>
        /// Static, so every Db2Dialect and every clone renders SQL through this same dialect
        /// object.
        /// </summary>
        private static Dialect SharedDialect = new Asn1Codec.Db2Dialect();
        public override Dialect GetDialect()
        {
            return SharedDialect;
        }

        public override string GetBigIntTypeName()
        {
            return "DOUBLE";
        }

        public override string GetDateTypeName()
        {
            return "DATETIME";
        }

        public override string GetDecimalTypeName(int precision, int scale)
        {
            // Defers to the base rule, so precision and scale are handled exactly as ProviderBase
            // handles them.
            return base.GetDecimalTypeName(precision, scale);
        }

        protected internal override int GetMaxLength()
        {
            return 31;
        }

        public override string GetDoubleTypeName()
        {
            return "DOUBLE";
        }

        public override string GetIntegerTypeName()
        {
            return "INT";
        }

        public override string GetSmallIntTypeName()
        {
            return "SMALLINT";
        }

        public override string GetBitTypeName()
        {
            return "BIT";
        }

        public override string GetVarcharTypeName()
        {
            return "CLOB";
        }

        /// <summary>
        /// isLong is ignored and the length is inserted as given, so a length of 40 yields
        /// VARCHAR(40).
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            return "VARCHAR(" + length + ")";
        }

        public override string GetTimeTypeName()
        {
            return "DATETIME";
        }

        public override string GetDefaultConnectionString()
        {
            return "IBM.Data.DB2";
        }

        public override string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        /// <summary>
        /// Returns a new instance with no state copied; the rendering dialect is shared through the
        /// static field anyway.
        /// </summary>
        protected internal override ProviderBase CloneProvider()
        {
            return new Db2Dialect();
        }

        public override object ConvertParameterValue(object value, DbType type)
        {
            return value;
        }

        public override bool SupportsLimit()
        {
            return true;
        }

        public override bool SupportsTop()
        {
            return false;
        }

        public override bool SupportsOffset()
        {
            return false;
        }

        /// <summary>
        /// Table renames are not offered; this always throws the exception ErrorMessages7 builds
        /// for code 404.
        /// </summary>
        public override string BuildRenameTableSql(string oldName, string newName)
        {
            throw ErrorMessages7.CreateException(404);
        }

        /// <summary>
        /// Renders the whole parsed statement with the shared dialect and this provider's rebuild
        /// options; unlike PostgresDialect, no LIMIT or OFFSET text is appended here.
        /// </summary>
        public override string BuildStatement(SqlParser parser)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder(this.GetDialect());
            builder.SetBuildOptions(this.GetRebuildOptions());
            return builder.Build(parser.GetStatement());
        }
    }
}
