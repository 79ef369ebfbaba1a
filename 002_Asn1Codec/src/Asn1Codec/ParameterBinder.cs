namespace Asn1Codec
{
    using System;
    using System.Data;
    using EvdeFen.Sql;

    /// <summary>
    /// Binding query parameters: their ADO.NET types and their values in a parsed query.
    /// </summary>
    public static partial class ParameterBinder
    {
        /// <summary>
        /// The ADO.NET type of a column type code (ColumnInfo.DATA_TYPE_*); a code not listed is a
        /// string.
        /// </summary>
        internal static DbType Ug(int dataType)
        {
            switch (dataType)
            {
                case 1: return DbType.Binary;
                case 2: return DbType.Byte;
                case 3: return DbType.Boolean;
                case 5: return DbType.Date;
                case 6: return DbType.DateTime;
                case 7: return DbType.Decimal;
                case 8: return DbType.Double;
                case 9: return DbType.Guid;
                case 10: return DbType.Int16;
                case 11: return DbType.Int32;
                case 12: return DbType.Int64;
                case 13: return DbType.Object;
                case 15: return DbType.Single;
                case 17: return DbType.Time;
                default: return DbType.String;
            }
        }

        /// <summary>
        /// Gives each parameter of the parsed query the value of the parameter of the same name
        /// (without its @, : or ? mark, case ignored); a procedure call's '?' takes the parameter at
        /// its place (the parser names any other '?' @n). A date given as text is read in the date
        /// format. Parameters with no value stay unbound.
        /// </summary>
        internal static void ResolveParameterValues(SqlParser query, QueryParameterCollection parameters, string dateFormat)
        {
            if (query == null || query.GetStatement() == null || parameters == null)
            {
                return;
            }
            int position = 0;
            foreach (SqlValueExpression expression in query.GetStatement().GetParameterList())
            {
                string name = expression.GetParameterName();
                QueryParameter bound = null;
                if (name == "?")
                {
                    bound = position < parameters.Size() ? parameters.Get(position) : null;
                    position++;
                }
                else
                {
                    string bare = name.TrimStart('@', ':', '?');
                    foreach (QueryParameter parameter in parameters)
                    {
                        if (string.Equals(parameter.GetName().TrimStart('@', ':', '?'), bare, StringComparison.OrdinalIgnoreCase))
                        {
                            bound = parameter;
                            break;
                        }
                    }
                }
                if (bound != null)
                {
                    expression.UpdateValue(new SqlValue(bound.GetDataType(), bound.GetOriginalValue(), dateFormat));
                }
            }
        }

        internal static void a(SqlParser query, QueryParameterCollection parameters, string dateFormat)
        {
            ResolveParameterValues(query, parameters, dateFormat);
        }
    }
}
