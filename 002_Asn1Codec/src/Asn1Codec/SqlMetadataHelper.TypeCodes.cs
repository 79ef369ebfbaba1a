namespace Asn1Codec {
    /// <summary>
    /// Type-name to type-code mapping.
    /// </summary>
    public partial class SqlMetadataHelper {
        /// <summary>
        /// Returns 0 unless the text is longer than 6 characters and starts with "binary". Base64
        /// is the default (1); the text from index 7 onward selects RAW (2), STREAM (3) or BASE64
        /// (1), and any other suffix keeps 1. Example: "binary:stream" gives 3.
        /// </summary>
        public static int ParseBinaryFormat(string c) {
            if (c == null) {
                return 0;
            }
            int d = ValueHelper.MeasureStringLength<string>(c, 940, 953);
            int e;
            if (d > 6 && StringUtil.EqualsIgnoreCase("binary", ByteConverter.Substring(c, 0, 6))) {
                e = 1;
                if (d > 7) {
                    var f = MelmeTro.unauth_rst.NormalizeName<string>(ByteConverter.SubstringFrom(c, 7), 557, 635);
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)(object)f, "RAW", 560, 589)) {
                        e = 2;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)(object)f, "STREAM", 808, 853)) {
                        e = 3;
                    } else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)(object)f, "BASE64", 541, 608)) {
                        e = 1;
                    }
                }
            } else {
                e = 0;
            }
            return e;
        }
        /// <summary>
        /// A null name gives 13. An "xs:" prefix is removed, and a "System." prefix is removed
        /// before further trimming. Matching ignores case. Unknown names become binary (1) when
        /// they carry a binary format prefix and string (16) otherwise.
        /// </summary>
        public static int ResolveTypeCode(string c) {
            int d;
            int e;
            if (c == null) {
                e = 13;
            } else {
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(c, "xs:", 36, 12)) {
                    c = ByteConverter.SubstringFrom(c, 3);
                } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(c, "System.", 27, 51)) {
                    c = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.SubstringFrom(c, 7), 52, 3);
                }
                if (ByteConverter.EqualsOrdinalIgnoreCase(c, "string")) {
                    e = 16;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "int") || ByteConverter.EqualsOrdinalIgnoreCase(c, "integer") || ByteConverter.EqualsOrdinalIgnoreCase(c, "int32")) {
                    e = 11;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "long") || ByteConverter.EqualsOrdinalIgnoreCase(c, "int64") || ByteConverter.EqualsOrdinalIgnoreCase(c, "bigint")) {
                    e = 12;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "short") || ByteConverter.EqualsOrdinalIgnoreCase(c, "int16")) {
                    e = 10;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "bool") || ByteConverter.EqualsOrdinalIgnoreCase(c, "boolean")) {
                    e = 3;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "float") || ByteConverter.EqualsOrdinalIgnoreCase(c, "real")) {
                    e = 15;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "double")) {
                    e = 8;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "decimal")) {
                    e = 7;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "datetime") || ByteConverter.EqualsOrdinalIgnoreCase(c, "timestamp")) {
                    e = 6;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "date")) {
                    e = 5;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "time") || ByteConverter.EqualsOrdinalIgnoreCase(c, "timespan")) {
                    e = 17;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "binary")) {
                    e = 1;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "uuid")) {
                    e = 9;
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(c, "DATA_TYPE_NOT_SPECIFIED")) {
                    e = -99;
                } else {
                    d = ParseBinaryFormat(c);
                    if (d > 0) {
                        e = 1;
                    } else {
                        e = 16;
                    }
                }
            }
            return e;
        }
        /// <summary>
        /// Maps codes back to names; any unknown code, including 9, 13 and -99, gives "string", so
        /// this is not the exact inverse of ResolveTypeCode.
        /// </summary>
        public static string TypeNameFromCode(int c) {
            System.IComparable<string> d;
            switch (c) {
            case 16:
                d = "string";
                break;
            case 11:
                d = "int";
                break;
            case 12:
                d = "long";
                break;
            case 10:
                d = "short";
                break;
            case 3:
                d = "bool";
                break;
            case 15:
                d = "float";
                break;
            case 8:
                d = "double";
                break;
            case 7:
                d = "decimal";
                break;
            case 6:
                d = "datetime";
                break;
            case 5:
                d = "date";
                break;
            case 17:
                d = "time";
                break;
            case 1:
                d = "binary";
                break;
            default:
                d = "string";
                break;
            }
            return (string)(object)d;
        }
        /// <summary>
        /// Both decimal and double give 6; any other name gives 0.
        /// </summary>
        public static int DecimalOrDoubleCode(string c) {
            int d;
            if (StringUtil.EqualsIgnoreCase("decimal", c) || StringUtil.EqualsIgnoreCase("double", c)) {
                d = 6;
            } else {
                d = 0;
            }
            return d;
        }
        public static int DefaultTypeCode() {
            return 16;
        }
        public static bool IsStringTypeCode(int c) {
            switch (c) {
            case 16:
                return true;
            }
            return false;
        }
    }
}
