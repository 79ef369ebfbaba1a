/*
 * Converts entries of a schema row into standardized metadata values and describes the tables,
 * columns and mappings that use them. Each converter's kU passes the row and an entry name to
 * nSY.i, casts the result to string, and turns it into an int through StringTools.FK with -1 as
 * the second argument. It then picks a result by data-type code, returning null where the value
 * does not apply. ColumnMapping ties a source name to a target name, a type code, flags and an
 * optional converter, while SchemaTableDefinition and SchemaColumnDefinition hold a table's column
 * names and type codes. Two static helpers act on a symmetric algorithm or a database connection
 * only when their key and salt combine to a fixed number.
 */
using kwo170n;

internal sealed class ParameterDirectionConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        // Codes 0 and 2 give "INOUT", 1 gives "IN", and 3, 4 and 5 all give "OUT". Any other int,
        // including -1, falls to the default and yields "IN"; for example, 7 maps to "IN".
        int direction = StringTools.FK((string)nSY.i(row, "Direction", 16), -1);
        object result;
        int value = direction;
        switch (value)
        {
            case 0:
            {
                result = "INOUT";
                break;
            }

            case 1:
            {
                result = "IN";
                break;
            }

            case 2:
            {
                result = "INOUT";
                break;
            }

            case 3:
            {
                result = "OUT";
                break;
            }

            case 4:
            {
                result = "OUT";
                break;
            }

            case 5:
            {
                result = "OUT";
                break;
            }

            default:
            {
                result = "IN";
                break;
            }
        }

        return result;
    }

    public override EFR ke()
    {
        object value = null;
        return value as EFR;
    }

    public override nvO kc()
    {
        object value = null;
        return (nvO) value;
    }
}

internal sealed class TableTypeConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        string tableType = (string) nSY.i(row, "TableType", 16);
        object result;
        // isNotTable is negated again below, so "BASE TABLE" is chosen exactly when StringTools.Fb
        // returns true for tableType and "TABLE". Otherwise the raw TableType string is returned
        // unchanged, null included.
        bool isNotTable = !StringTools.Fb(tableType, "TABLE");
        if (!isNotTable)
        {
            result = "BASE TABLE";
        }
        else
        {
            result = tableType;
        }

        return result;
    }

    public override EFR ke()
    {
        object value = null;
        return (EFR) value;
    }

    public override nvO kc()
    {
        object value = null;
        return value as nvO;
    }
}

internal sealed class ColumnNumericPrecisionConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        // Precision is returned only for codes 2, 7, 8, 10, 11, 12 and 15. For example, precision
        // 10 with type 7 returns 10, while the same precision with type 5 returns null.
        int precision = StringTools.FK((string) nSY.i(row, "NumericPrecision", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        // A precision of -1 or below gives null before the data type is looked at at all.
        bool hasPrecision = precision > -1;
        if (!hasPrecision)
        {
            result = null;
        }
        else
        {
            int type = dataType;
            switch (type)
            {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                {
                    result = precision;
                    break;
                }

                // These codes share the default branch, so listing them changes nothing; every
                // unlisted code also yields null.
                case 3:
                case 4:
                case 5:
                case 6:
                case 9:
                default:
                {
                    result = null;
                    break;
                }
            }
        }

        return result;
    }

    public override EFR ke()
    {
        object value = null;
        return (EFR) value;
    }

    public override nvO kc()
    {
        object value = null;
        return (nvO) value;
    }
}

internal sealed class ColumnDateTimePrecisionConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        // The date-time precision is taken from the NumericPrecision entry. Unlike the numeric
        // converters, there is no range check before the switch.
        int precision = StringTools.FK((string) nSY.i(row, "NumericPrecision", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        int type = dataType;
        // Types 5 and 6 fall back to 6 when precision is -1 or less, and type 17 falls back to 0;
        // otherwise precision passes through. For example, type 5 with -1 gives 6, and type 17
        // with 3 gives 3. Every other type gives null whatever the precision.
        switch (type)
        {
            case 5:
            case 6:
            {
                result = precision <= -1 ? 6 : precision;
                break;
            }

            case 17:
            {
                result = precision <= -1 ? 0 : precision;
                break;
            }

            default:
            {
                result = null;
                break;
            }
        }

        return result;
    }

    public override EFR ke()
    {
        ERj value = null;
        return (object) value as EFR;
    }

    public override nvO kc()
    {
        object value = null;
        return (nvO) value;
    }
}

internal sealed class ColumnNumericScaleConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        int scale = StringTools.FK((string) nSY.i(row, "NumericScale", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        // A scale of -1 or below gives null regardless of type.
        bool hasScale = scale > -1;
        if (!hasScale)
        {
            result = null;
        }
        else
        {
            int type = dataType;
            // Type 8 is in the precision list of the numeric-precision converter but not here, so
            // type 8 with scale 2 gives null while type 2 with scale 2 gives 2.
            switch (type)
            {
                case 2:
                case 7:
                case 10:
                case 11:
                case 12:
                {
                    result = scale;
                    break;
                }

                case 8:
                case 9:
                default:
                {
                    result = null;
                    break;
                }
            }
        }

        return result;
    }

    public override EFR ke()
    {
        ISqlVisitable value = null;
        return (EFR) (object) value;
    }

    public override nvO kc()
    {
        object value = null;
        return value as nvO;
    }

    /// <summary>
    /// Sets one size property chosen by (salt XOR key) minus 107: 0 sets KeySize, 1 sets
    /// FeedbackSize, and any other result leaves the algorithm untouched. For example, key 100 and
    /// salt 15 give 100^15 = 107, so KeySize becomes size. The SymmetricAlgorithm setters throw
    /// CryptographicException for sizes the algorithm does not accept.
    /// </summary>
    internal static void SetAlgorithmSize<TAlgorithm>(TAlgorithm algorithm, int size, int key, int salt) where TAlgorithm : System.Security.Cryptography.SymmetricAlgorithm
    {
        switch ((salt ^ key) - 107)
        {
            case 0:
            {
                algorithm.KeySize = size;
                break;
            }

            case 1:
            {
                algorithm.FeedbackSize = size;
                break;
            }
        }
    }
}

internal sealed class ParameterNumericPrecisionConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        // Same rules as ColumnNumericPrecisionConverter. A precision of -1 or below, or a code
        // outside 2, 7, 8, 10, 11, 12 and 15, yields null.
        int precision = StringTools.FK((string) nSY.i(row, "NumericPrecision", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        bool hasPrecision = precision > -1;
        if (!hasPrecision)
        {
            result = null;
        }
        else
        {
            int type = dataType;
            switch (type)
            {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                {
                    result = precision;
                    break;
                }

                case 3:
                case 4:
                case 5:
                case 6:
                case 9:
                default:
                {
                    result = null;
                    break;
                }
            }
        }

        return result;
    }

    public override EFR ke()
    {
        object value = null;
        return value as EFR;
    }

    public override nvO kc()
    {
        object value = null;
        return (nvO) value;
    }
}

internal sealed class ParameterDateTimePrecisionConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        // Same rules as ColumnDateTimePrecisionConverter. Types 5 and 6 default to 6, type 17
        // defaults to 0, and other types give null.
        int precision = StringTools.FK((string) nSY.i(row, "NumericPrecision", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        int type = dataType;
        switch (type)
        {
            case 5:
            case 6:
            {
                result = precision <= -1 ? 6 : precision;
                break;
            }

            case 17:
            {
                result = precision <= -1 ? 0 : precision;
                break;
            }

            default:
            {
                result = null;
                break;
            }
        }

        return result;
    }

    public override EFR ke()
    {
        object value = null;
        return (EFR) value;
    }

    public override nvO kc()
    {
        object value = null;
        return value as nvO;
    }
}

internal sealed class ParameterNumericScaleConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        int scale = StringTools.FK((string) nSY.i(row, "NumbericScale", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        // Only scales of 0 or more reach the switch. Of those, only codes 2, 7, 10, 11 and 12
        // return the scale.
        bool hasScale = scale > -1;
        if (!hasScale)
        {
            result = null;
        }
        else
        {
            int type = dataType;
            switch (type)
            {
                case 2:
                case 7:
                case 10:
                case 11:
                case 12:
                {
                    result = scale;
                    break;
                }

                case 8:
                case 9:
                default:
                {
                    result = null;
                    break;
                }
            }
        }

        return result;
    }

    public override EFR ke()
    {
        ISqlVisitable value = null;
        return (EFR) (object) value;
    }

    public override nvO kc()
    {
        object value = null;
        return (nvO) value;
    }

    internal sealed class ReadState
    {
        internal byte[] Buffer;
        internal ByteArrayBuilder First;
        internal ByteArrayBuilder Second;
        internal object Tag;
        internal bool Done;
        internal int Index;
    }

    internal sealed class ValueHolder
    {
        internal object Value;
    }
}

internal sealed class CharacterLengthConverter : IColumnValueConverter
{
    public object kU(object row)
    {
        int length = StringTools.FK((string) nSY.i(row, "Length", 16), -1);
        int dataType = StringTools.FK((string) nSY.i(row, "DataType", 16), -1);
        object result;
        int type = dataType;
        // Length passes through for types 1 and 16 even when it is -1, since no range check
        // precedes the switch. Every other type gives null.
        switch (type)
        {
            case 1:
            case 16:
            {
                result = length;
                break;
            }

            default:
            {
                result = null;
                break;
            }
        }

        return result;
    }

    public override EFR ke()
    {
        ERj value = null;
        return (EFR) (object) value;
    }

    public override nvO kc()
    {
        object value = null;
        return value as nvO;
    }

    /// <summary>
    /// Returns connection.CreateCommand() only when salt XOR key equals 11, and null otherwise, so
    /// callers must handle a null command. The short salt widens to int before the XOR. For
    /// example, key 8 and salt 3 give 8^3 = 11, so a command is created.
    /// </summary>
    internal static System.Data.Common.DbCommand CreateCommand<TConnection>(TConnection connection, int key, short salt) where TConnection : System.Data.Common.DbConnection
    {
        System.Data.Common.DbCommand command = null;
        if ((salt ^ key) - 11 == 0)
        {
            command = connection.CreateCommand();
        }

        return command;
    }
}

/// <summary>
/// Holds a table name with its column definitions and the count of columns to use.
/// </summary>
internal sealed class SchemaTableDefinition
{
    public string Name;
    public int ColumnCount;
    public SchemaColumnDefinition[] Columns;

    public SchemaTableDefinition(string name, SchemaColumnDefinition[] columns)
    {
        Name = name;
        Columns = columns;
        // The count is read from the array, so a null columns argument throws
        // NullReferenceException here.
        ColumnCount = Columns.Length;
    }

    /// <summary>
    /// Here the count is taken as given and not checked against Columns.Length. Code that loops up
    /// to ColumnCount relies on the caller keeping it within the array.
    /// </summary>
    public SchemaTableDefinition(string name, SchemaColumnDefinition[] columns, int columnCount)
    {
        Name = name;
        Columns = columns;
        ColumnCount = columnCount;
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime order fields freely, so this struct must not be marshalled
    /// to unmanaged code.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct TransactionState
    {
        internal System.Data.IDbTransaction Transaction;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ValueState
    {
        internal ITeaEvents Value;
    }
}

internal sealed class SchemaColumnDefinition
{
    public string Name;
    public int DataType;
    public string Description;

    /// <summary>
    /// Description becomes "" rather than null, so code reading it from this constructor never sees
    /// null.
    /// </summary>
    public SchemaColumnDefinition(string name, int dataType) : this(name, "", dataType)
    {
    }

    public SchemaColumnDefinition(string name, string description, int dataType)
    {
        Name = name;
        DataType = dataType;
        Description = description;
    }
}

/// <summary>
/// Links the name of a row entry to the name it is published under, with a data-type code, flags
/// and an optional converter.
/// </summary>
internal sealed class ColumnMapping
{
    public string SourceName;
    public int DataType;
    public int Flags;
    public string TargetName;
    public IColumnValueConverter Converter;

    /// <summary>
    /// Source and target share one name and Converter stays null, so the entry is carried over
    /// under its own name.
    /// </summary>
    public ColumnMapping(string name, int dataType, int flags) : this(name, name, dataType, flags)
    {
    }

    public ColumnMapping(string sourceName, string targetName, int dataType, int flags) : this(sourceName, targetName, dataType, flags, (IColumnValueConverter) null)
    {
    }

    /// <summary>
    /// Converter may be null; every constructor except this one leaves it null.
    /// </summary>
    public ColumnMapping(string sourceName, string targetName, int dataType, int flags, IColumnValueConverter converter)
    {
        SourceName = sourceName;
        Flags = flags;
        DataType = dataType;
        TargetName = targetName;
        Converter = converter;
    }

    /// <summary>
    /// Plain holder with seven flags, a number, six strings and settings and format objects. Every
    /// field starts at its default: false, 0 or null.
    /// </summary>
    internal sealed class MappingOptions
    {
        internal int Number;
        internal bool Flag1;
        internal bool Flag2;
        internal bool Flag3;
        internal bool Flag4;
        internal bool Flag5;
        internal bool Flag6;
        internal bool Flag7;
        internal string Text1;
        internal string Text2;
        internal string Text3;
        internal string Text4;
        internal string Text5;
        internal string Text6;
        internal RSS FirstSettings;
        internal ObjectVector Details;
        internal RSS SecondSettings;
        internal FgZ Format;
        internal Fgu Options;
        internal bool Flag8;
        internal bool Flag9;
    }
}
