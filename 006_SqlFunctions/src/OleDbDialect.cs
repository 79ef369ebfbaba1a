/*
 * Maps SQL layer types and features onto an OLE DB provider: bracket-quoted identifiers, fixed
 * type names, TOP-style paging flags and a range check on date parameters. Paged statements are
 * built by the SQL Server dialect's BuildPagedQuery helper rather than by a builder here. The
 * class is not sealed; JetOleDbDialect derives from it and changes only the provider name and the
 * clone.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class OleDbDialect : ProviderBase
    {
        public override string GetBigIntTypeName()
        {
            return "DOUBLE";
        }

        public override string GetDefaultDateType()
        {
            return "DATE";
        }

        public override string GetDateTypeName()
        {
            return "DATETIME";
        }

        /// <summary>
        /// Precision and scale are ignored, so every decimal maps to CURRENCY.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale)
        {
            return "CURRENCY";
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
            return "LONG";
        }

        /// <summary>
        /// Small integers get the same LONG name as integers.
        /// </summary>
        public override string GetSmallIntTypeName()
        {
            return "LONG";
        }

        public override string GetBitTypeName()
        {
            return "BIT";
        }

        public override string GetVarcharTypeName()
        {
            return "LONGTEXT";
        }

        /// <summary>
        /// VARCHAR(n) is used when the length is 255 or less, or at any length when isLong is true.
        /// For example, 100 gives VARCHAR(100), 300 with isLong false gives LONGTEXT, and 300 with
        /// isLong true gives VARCHAR(300).
        /// </summary>
        public override string GetStringTypeName(bool isLong, int length)
        {
            if (isLong || length <= 255)
            {
                return "VARCHAR(" + length + ")";
            }
            return "LONGTEXT";
        }

        public override string GetTimeTypeName()
        {
            return "DATETIME";
        }

        public override string GetDefaultConnectionString()
        {
            return "System.Data.OleDb";
        }

        public override string GetQuoteFormat()
        {
            return "[{0}]";
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new OleDbDialect();
        }

        /// <summary>
        /// Only DateTime values earlier than year 1753 are acted on. When IsCacheEnabled is true
        /// such a value becomes null; otherwise an error of kind SQLException is thrown that quotes
        /// the value's text. Every other value, including later dates, is returned unchanged
        /// whatever the DbType.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type)
        {
            if (value is DateTime)
            {
                if (((DateTime)value).Year < 1753)
                {
                    if (IsCacheEnabled())
                    {
                        return null;
                    }
                    throw ErrorFactory.W("SQLException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
                }
            }
            return value;
        }

        public override bool SupportsLimit()
        {
            return false;
        }

        public override bool SupportsTop()
        {
            return true;
        }

        public override bool SupportsOffset()
        {
            return false;
        }

        /// <summary>
        /// Always throws the exception for code 404, so table renames are never produced by this
        /// provider.
        /// </summary>
        public override string BuildRenameTableSql(string oldName, string newName)
        {
            throw ErrorMessages7.CreateException(404);
        }

        /// <summary>
        /// Paging is delegated to the SQL Server dialect helper, which receives the parser together
        /// with this provider's rebuild options and dialect.
        /// </summary>
        public override string BuildStatement(SqlParser parser)
        {
            return Asn1Codec.SqlServerDialect2.BuildPagedQuery(parser, GetRebuildOptions(), this.GetDialect());
        }


    }
}
