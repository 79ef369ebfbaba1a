namespace SqlFunctions
{
    using EvdeFen.Sql;

    /// <summary>defines the driver-specific datalengths for data types</summary>
    internal partial class PostgreSqlMetaData
    {
        /// <summary> Inner class to handle mapping of types to name and length</summary>
        internal sealed class PostgreSqlDdlTypeMapper : DdlTypeMapper
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="PostgreSqlDdlTypeMapper"/> class.
            /// </summary>
            /// <param name="quoteDefault">if set to <c>true</c> [quote default].</param>
            /// <param name="parmUnnamed">if set to <c>true</c> [parm unnamed].</param>
            public PostgreSqlDdlTypeMapper(bool quoteDefault, bool parmUnnamed) : base(quoteDefault, parmUnnamed)
            {
            }

            /// <summary>
            /// gets the mapped name of a data type for use in DDL
            /// </summary>
            /// <param name="dataType">the value returned in a resultSet forcolumn metadata</param>
            /// <param name="columnSize">the overall length of a column, including storage formatting size and precision</param>
            /// <param name="decimalDigits">the scale/precision of a decimal column</param>
            /// <param name="toTruncate">default behavior is to set a value of type STRING to the maximum column size defined by a driver.  Some drivers support creation of columns larger than this maximum, TEXT, and if true this will be used instead of attempting to fit a large string into a VARCHAR</param>
            /// <returns>the appropriate data type reference</returns>
            protected override string[] BuildTypeDefinition(string dataType, string columnSize, string decimalDigits, bool toTruncate)
            {
                string[] returnArray=new string[] { "", "", ""};
                int type = DataAccessBase3.MapStandardSqlType(dataType);
                int iSize = Utilities.ParseInt(columnSize, -1);
                int iScale = Utilities.ParseInt(decimalDigits, -1);
                switch (type)
                {
                    default:
                        throw ResourceMessages.CreateException("PostgreSQLDataAccess", "The data type {0} is not supported in DDL statement.", new object[]
                        {
                    dataType
                        });
                    case 1:
                        returnArray[0] = "bytea";
                        break;
                    case 2:
                        returnArray[0] = "smallint";
                        break;
                    case 3:
                        returnArray[0] = "boolean";
                        break;
                    case 5:
                        returnArray[0] = "date";
                        break;
                    case 6:
                        returnArray[0] = "timestamp";
                        break;
                    case 7:
                        {
                            returnArray[0] = "decimal";
                            if (iSize < 1)
                            {
                                iSize = 1;
                            }
                            if (iSize > 31)
                            {
                                iSize = 31;
                            }
                            if (iScale < 0)
                            {
                                iScale = 0;
                            }
                            if (iScale > 31)
                            {
                                iScale = 31;
                            }
                            if (iScale > iSize)
                            {
                                iScale = iSize;
                            }
                            returnArray[1] = iSize.ToString();
                            returnArray[2] = iScale.ToString();
                            break;
                        }
                    case 8:
                        returnArray[0] = "float";
                        break;
                    case 10:
                        returnArray[0] = "smallint";
                        break;
                    case 11:
                        returnArray[0] = "integer";
                        break;
                    case 12:
                        returnArray[0] = "bigint";
                        break;
                    case 15:
                        returnArray[0] = "float";
                        returnArray[1] = "24";
                        break;
                    case 16:
                        if (iSize == -1 || (!toTruncate && iSize > 4000))
                        {
                            returnArray[0] = "text";
                        }
                        else
                        {
                            returnArray[0] = "varchar";
                            returnArray[1] = iSize.ToString();
                        }
                        break;
                    case 17:
                        returnArray[0] = "time";
                        break;
                }
                return returnArray;
            }
        }
    }
}
