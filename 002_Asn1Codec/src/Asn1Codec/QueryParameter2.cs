using System;
using System.Data;

namespace Asn1Codec
{
    /// <summary>
    /// A query parameter for the cache database connection: its type, value (converted to the
    /// type where it can be) and optional name.
    /// </summary>
    public class QueryParameter2
    {
        private DbType dbType;
        private object value;
        private string name;

        public QueryParameter2(DbType type, object value)
        {
            dbType = type;
            this.value = ConvertValue(type, value);
        }

        public QueryParameter2(string name, DbType type, object value)
        {
            dbType = type;
            this.value = ConvertValue(type, value);
            this.name = name;
        }

        /// <summary>
        /// Brings a value into the CLR type that matches the DbType, parsing its string form when
        /// needed. Any parse failure is swallowed and the original value is kept, so a bad value
        /// reaches the provider unchanged. A null stays null.
        /// </summary>
        private object ConvertValue(DbType type, object value)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                switch (type)
                {
                    case DbType.UInt16:
                    case DbType.UInt32:
                        // Only ushort and uint pass through unchanged. Any other value is parsed
                        // through its string form into a uint, even for UInt16.
                        if (!(value is ushort || value is uint))
                        {
                            value = uint.Parse(value.ToString());
                        }
                        break;
                    case DbType.UInt64:
                        if (!(value is ulong))
                        {
                            value = ulong.Parse(value.ToString());
                        }
                        break;
                    case DbType.Boolean:
                        // An int that is already 0 or 1 passes through unchanged. Otherwise a bool
                        // is kept as it is, and anything else is parsed as text ("True" becomes
                        // 1). An int such as 5 fails bool.Parse and is kept as 5.
                        if (!(value is int) || ((int)value != 0 && (int)value != 1))
                        {
                            if (!(value is bool))
                            {
                                value = bool.Parse(value.ToString()) ? 1 : 0;
                            }
                        }
                        break;
                    case DbType.Byte:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.SByte:
                        // Small integer types are accepted as they are. A bool becomes 1 or 0, and
                        // anything else is parsed as text into an int, so a value of "300" for
                        // Byte stays 300 at this point.
                        if (!(value is sbyte) && !(value is byte) && !(value is short) && !(value is int))
                        {
                            if (value is bool)
                            {
                                value = (bool)value ? 1 : 0;
                            }
                            else
                            {
                                value = int.Parse(value.ToString());
                            }
                        }
                        break;
                    case DbType.Int64:
                        if (!(value is long))
                        {
                            value = long.Parse(value.ToString());
                        }
                        break;
                    case DbType.Single:
                        if (!(value is float))
                        {
                            value = float.Parse(value.ToString());
                        }
                        break;
                    case DbType.Double:
                        if (!(value is double))
                        {
                            value = double.Parse(value.ToString());
                        }
                        break;
                    case DbType.Decimal:
                        if (!(value is decimal))
                        {
                            value = decimal.Parse(value.ToString());
                        }
                        break;
                    case DbType.DateTime:
                        if (!(value is DateTime))
                        {
                            value = DateTime.Parse(value.ToString());
                        }
                        break;
                    case DbType.Time:
                        if (!(value is TimeSpan))
                        {
                            value = TimeSpan.Parse(value.ToString());
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        public DbType GetDbType()
        {
            return dbType;
        }

        public object GetParameterValue()
        {
            return value;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public bool HasName()
        {
            return name != null && name.Length > 0;
        }
    }
}
