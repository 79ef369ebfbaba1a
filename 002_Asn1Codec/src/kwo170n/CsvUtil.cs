/*
 * Helpers for CSV operations driven by an IOperationContext. They read named inputs, split comma
 * lists, and collect prefixed input groups, checking names against a column list when asked. They
 * load and store the table text through the service registered as file.service. Compare orders
 * cell strings by parsing them into a shared cache, and Quote escapes values for output.
 */
namespace kwo170n {
    using System;
    using System.IO;
    using System.Collections;
    using MelmeTro;
    using System.Text;

    internal class CsvUtil {
        /// <summary>
        /// Descriptor strings naming the operation's inputs and output, with their descriptions and
        /// defaults.
        /// </summary>
        public const string NamespaceDeclaration = "<ns prefix=csv name=http://www.melmetro.com/ns?CsvOps/v2/>";
        public const string ScriptPrefix = "mirorel:csv";
        public const string FileInput = "file";
        public const string DataInput = "data";
        public const string FromRowInput = "fromrow";
        public const string MaxRowsInput = "maxrows";
        public const string RecordInput = "rec:*";
        public const string NewInput = "new:*";
        public const string OperatorInput = "op:*";
        public const string ColumnsInput = "cols";
        public const string ColumnNamesInput = "colnames";
        public const string SortInput = "sort";
        public const string MapInput = "map:*";
        public const string UnitTestFlag = "thisisunittestflg";
        public const string SeparatorInput = "separator";
        public const string RequireHeaderInput = "requireheader";
        public const string AllColumns = "*";
        public const int DefaultFromRow = 0;
        public const int DefaultMaxRows = -1;
        public const string FileInputInfo = "<input name=file desc='The path to the comma delimited file.'/>";
        public const string DataInputInfo = "<input name=data desc='The data of the comma delimited file.' style='multiline'/>";
        public const string FromRowInputInfo = "<input name=fromrow desc='Number of rows to skip from start. Default (0) starts at the first row.' default='0'/>";
        public const string MaxRowsInputInfo = "<input name=maxrows desc='Maximum number of rows to return from the database. Default (-1) gets all of the results.' default='-1'/>";
        public const string RecordInputInfo = "<input name=rec:* desc='The record attributes that will be used for searching.'/>";
        public const string NewInputInfo = "<input name=new:* desc='The record attributes that will be used for the update.' required=true/>";
        public const string OperatorInputInfo = "<input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=,<>,>,<,>=,<=,LIKE' default='='/>";
        public const string ColumnsInputInfo = "<input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/>";
        public const string ColumnNamesInputInfo = "<input name=colnames desc='The column names that will be used for the result. These can be comma separated.' />";
        public const string SortInputInfo = "<input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/>";
        public const string SeparatorInputInfo = "<input name=separator desc='The separator used to seperate columns.' values='comma,tab' default='comma' />";
        public const string RequireHeaderInputInfo = "<input name=requireheader desc='The boolean value that indicates whether the first row of data was treated as column header. If FALSE, use generic column names (i.e. c1, c2, etc).' values='TRUE,FALSE' default='TRUE' />";
        public const string OutputInfo = "<output name=* desc='Output varies based upon the cols parameter and table definition.' />";
        private const string FileServiceName = "file.service";

        public static string Replace(string text, string oldValue, string newValue) {
            return jO.G<string, string, string>(text, oldValue, newValue, 759, '˨');
        }

        public static int ToInt(object value) {
            // A plain unboxing cast, so the value must be a boxed int. Any other type throws
            // InvalidCastException.
            return (int)value;
        }

        public static int ParseInt(string text) {
            return aR.h<string>(text, 'Ƕ', 'Ɛ');
        }

        public static bool IsEmpty(string text) {
            return (text == null || aR.h<string>(text, 'Ψ', 'ύ') < 1);
        }

        /// <summary>
        /// Throws whenever the map:* input yields a non-empty string array, which rejects any
        /// column mapping.
        /// </summary>
        public static void CheckNoColumnMappings(IOperationContext context) {
            if ((string[])context.Ib().Yt(MapInput) != null && ((string[])context.Ib().Yt(MapInput)).Length > 0) {
                throw new Asn1Codec.LocalizedException("Column mappings are not supported in this version.");
            }
        }

        /// <summary>
        /// Inline data wins over the file. The file is read only when data is empty and the
        /// unit-test flag input is also empty. With the flag set, empty data is returned as is and
        /// the file is not touched.
        /// </summary>
        public static string GetData(IOperationContext context) {
            string file = GetInput(context, FileInput);
            string data = context.Rx(DataInput);

            if (IsEmpty(data) && IsEmpty(context.Rx(UnitTestFlag))) {
                if (IsEmpty(file)) {
                    throw new Asn1Codec.LocalizedException("The data and file should not be both empty.");
                }

                MIRORELFileService fileService = GetFileService(context);

                // The reader is disposed when the block exits, including when the text is returned
                // from inside it.
                using (var reader = new StreamReader(fileService.Open(file, "r", false), FileEncoding)) {
                    return EFX.A<TextReader>(reader, 76, 55);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns silently when no file input is given. The path is passed through context.Rc
        /// before opening.
        /// </summary>
        public static void WriteData(IOperationContext context, string data) {
            string file = GetInput(context, "file");

            if (IsEmpty(file)) {
                return;
            }

            file = (context.Rc(file));
            MIRORELFileService fileService = GetFileService(context);

            using (var writer = new StreamWriter(fileService.Open(file, "w", true), FileEncoding)) {
                nRv.G<string, TextWriter>(writer, data, 'ć', 'Š');
            }
        }

        public static void DeleteFile(IOperationContext context) {
            string file = GetInput(context, FileInput);

            if (IsEmpty(file)) {
                return;
            }

            file = (context.Rc(file));

            // Only an IOException is rewrapped, with the file name added to the message; other
            // exceptions pass through unchanged.
            try {
                MIRORELFileService fileService = GetFileService(context);
                fileService.Delete(file);
            } catch (IOException e) {
                throw new Asn1Codec.LocalizedException(FL.t<string, string, string, string>("Unable to delete ", file, ". Error: ", EYR.T<Exception>(e, 831, '͟'), 278, 'ł'));
            }
        }

        public static string GetInput(IOperationContext context, string name) {
            string value = context.Rx(name);
            // Null or empty input becomes "", so callers never see null from this method.
            return IsEmpty(value) ? "" : (SE.V<string>(value, 763, 715));
        }

        public static string[] GetList(IOperationContext context, string name) {
            return GetList(context, name, true);
        }

        public static string[] GetList(IOperationContext context, string name, bool removeEmpty) {
            return GetList(context, name, removeEmpty, false, null);
        }

        /// <summary>
        /// Returns null, not an empty array, when the input is empty. Items split on ','; empty
        /// items are dropped unless removeEmpty is false. When checkColumns is set, each item is
        /// checked against columns, and the input name is added to the error message.
        /// </summary>
        public static string[] GetList(IOperationContext context, string name, bool removeEmpty, bool checkColumns, p columns) {
            string value = GetInput(context, name);

            if (IsEmpty(value)) {
                return null;
            }

            var items = (string[])nCO.j<string>(value, new[] { ',' }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None, 'Ɩ', 'Ǒ');

            for (int index = 0; index < items.Length; index++) {
                items[index] = SE.V<string>(items[index], 754, 706);

                if (checkColumns) {
                    CheckColumn(items[index], columns, name);
                }
            }

            return items;
        }

        public static nk GetPrefixedInputs(IOperationContext context, string name) {
            return GetPrefixedInputs(context, name, false, null);
        }

        /// <summary>
        /// Returns null unless the prefixed name lookup yields a non-empty string array. Each key
        /// is cut at an offset one less than the pattern's length, which is 4 for "rec:*", the
        /// length of "rec:". The key's input value is stored under the cut name.
        /// </summary>
        public static nk GetPrefixedInputs(IOperationContext context, string name, bool checkColumns, p columns) {
            object names = context.Ib().Yt(name);

            if (!(names is string[] && ((string[])names).Length > 0)) {
                return null;
            }

            var result = new nk();
            for (int index = 0; index < ((string[])names).Length; index++) {
                string key = ((string[])names)[index];

                if (checkColumns) {
                    CheckColumn(Ek.n(key, aR.h<string>(name, 'Ū', 'ď') - 1), columns, key);
                }

                result.R(Ek.n(key, aR.h<string>(name, 'Ƅ', 'ǡ') - 1), context.Rx(key));
            }
            return result;
        }

        public static void CheckColumn(string name, p columns) {
            CheckColumn(name, columns, null);
        }

        /// <summary>
        /// Normalizes name the same way GetColumnIndex does, then throws when it is absent from
        /// columns. detail is appended to the message.
        /// </summary>
        public static void CheckColumn(string name, p columns, string detail) {
            if (name != null) {
                name = Http2ConnectionState.T<string>(name, 561, 'Ȗ');
            }

            if (!RXu.K<ArrayList, object>(columns, name, '2', 4)) {
                throw new Asn1Codec.LocalizedException("The column name " + name + " could not be found in the data. " + detail);
            }
        }

        /// <summary>
        /// Accepts only names that start with "c" after normalization, then parses the rest. A
        /// parse exception is swallowed, so it, a blank name, and a name without the prefix all end
        /// in the same not-found exception.
        /// </summary>
        public static int GetGenericColumnIndex(string name) {
            if (!IsEmpty(name)) {
                name = Http2ConnectionState.T<string>(name, 789, '̲');
                if (Fwa.K<string, string>(name, "c", 'Ð', 147)) {
                    name = Ek.n(name, aR.h<string>("c", '̜', '\u0379'));

                    try {
                        return ParseInt(name);
                    } catch (Exception) {
                    }
                }
            }

            throw new Asn1Codec.LocalizedException("The column name " + name + " could not be found in the data. ");
        }

        /// <summary>
        /// Throws instead of returning null, so every caller gets a usable service.
        /// </summary>
        public static MIRORELFileService GetFileService(IOperationContext context) {
            MIRORELFileService service = (MIRORELFileService)context.RY(FileServiceName);

            if (service == null) {
                throw new Asn1Codec.LocalizedException("The Service 'file.service' can not be found.");
            }

            return service;
        }

        /// <summary>
        /// Letters that pass Rkd.t, and '-', '_' and ':', are kept. Any other run of characters
        /// becomes a single '_'. A ':' after the first kept character becomes '_' unless the
        /// previous output was already '_'. Example: "-:-" becomes "-_-". Runs of input underscores
        /// are kept by the loop, so the final Replace collapses "__" pairs.
        /// </summary>
        public static string ToIdentifier(string name) {
            EF builder = new EF();
            bool started = false;
            char last = '.';

            char[] chars = (char[])MelmeTro.AppOps.WebEnd.j<string>(name, 863, 782);

            for (int index = 0; index < chars.Length; index++) {
                char current = chars[index];

                if (Rkd.t(current, 86, '8') || current == '-' || current == '_' || current == ':') {
                    if (current == ':' && started && last != '_') {
                        builder.l('_');
                        last = '_';
                    } else {
                        started = true;
                        last = current;
                        builder.l(current);
                    }
                } else if (last != '_') {
                    builder.l('_');
                    last = '_';
                }
            }


            return Replace(nXk.Y<object>(builder, 16, ']'), "__", "_");
        }

        /// <summary>
        /// An empty input defaults to "comma". Only "comma" and "tab" map to a separator; any other
        /// value throws.
        /// </summary>
        public static string GetSeparator(IOperationContext context) {
            string separator = GetInput(context, "separator");

            if (IsEmpty(separator)) {
                separator = "comma";
            }

            if (StringEqualsProxy.Q<string, string>("comma", separator, 831, 773)) {
                return ",";
            } else if (StringEqualsProxy.Q<string, string>("tab", separator, 499, 457)) {
                return "\t";
            }

            throw new Asn1Codec.LocalizedException("Invalid operator " + separator);
        }

        /// <summary>
        /// Empty input becomes "" via GetInput, so a missing value reads as false.
        /// </summary>
        public static bool IsTrue(IOperationContext context, string name) {
            string value = GetInput(context, name);
            return StringEqualsProxy.Q<string, string>("TRUE", value, 877, 855);
        }

        public static bool RequiresHeader(IOperationContext context) {
            return IsTrue(context, "requireheader");
        }

        /// <summary>
        /// Tries two conversions in turn and falls back to the raw string when both throw. Compare
        /// then orders by whichever type both sides end up with.
        /// </summary>
        private static object ParseValue(string value) {
            try {
                return nuk.y<string>(value, 40, 84);
            } catch (Exception) {
                try {
                    return RdR.j<string>(value, 655, 738);
                } catch (Exception) {
                    return value;
                }
            }
        }

        /// <summary>
        /// A null left value sorts before a non-null right value, and two nulls compare as 0.
        /// Otherwise, both values are compared as doubles when both parse to double, as dates when
        /// both parse to DateTime, and as strings in every other case. Parsed values are stored in
        /// the cache under their raw strings, so repeated comparisons during one sort reuse them.
        /// </summary>
        public static int Compare(string left, string right, nk cache) {
            int result = 0;

            if (left == null) {
                if (right != null) {
                    result = -1;
                }
            } else {

                var leftValue = OrdinalKeyList.b<object, Hashtable>(cache, left, 509, 'ǹ') ? cache.K(left) : ParseValue(left);
                var rightValue = OrdinalKeyList.b<object, Hashtable>(cache, right, 500, 'ǰ') ? cache.K(right) : ParseValue(right);

                if (leftValue is double && rightValue is double) {
                    result = ((double)leftValue).CompareTo((double)rightValue);
                } else if (leftValue is DateTime && rightValue is DateTime) {
                    result = ((DateTime)leftValue).CompareTo((DateTime)rightValue);
                } else {
                    result = HY.f<string, string>(left, right, 296, 'Ē');
                }


                if (!OrdinalKeyList.b<object, Hashtable>(cache, left, 173, '©')) {
                    cache.R(left, leftValue);
                }

                if (!OrdinalKeyList.b<object, Hashtable>(cache, right, 481, 'ǥ')) {
                    cache.R(right, rightValue);
                }
            }

            return result;
        }

        public static string Quote(string value) {
            return Quote(value, ",");
        }

        public static string Quote(string value, string separator) {
            return Quote(value, new[] { separator });
        }

        /// <summary>
        /// The first separator that passes the test wraps the whole value in quotes and doubles
        /// each embedded quote, so a"b becomes "a""b". The loop then stops, so the value is never
        /// wrapped twice. An exactly empty value becomes two quote characters, which keeps it
        /// distinct from a missing field.
        /// </summary>
        public static string Quote(string value, string[] separators) {
            string result = value;
            bool quoted = false;

            foreach (var separator in separators) {
                if (!StringTools.jd(result) && MelmeTro.OdataOps.DeleteTable.t<string, string>(result, separator, 499, 441) > 0) {
                    quoted = true;
                    var builder = new EF(aR.h<string>(result, 'Ϡ', '΅'));

                    builder.l("\"");

                    for (int index = 0; index < aR.h<string>(result, 'Ƃ', 'ǧ'); index++) {
                        var current = RBg.m<string>(result, index, 'Ȑ', 'Ȝ');

                        if (current == '"') {
                            builder.l("\"\"");
                        } else {
                            builder.l(current);
                        }
                    }

                    builder.l("\"");
                    result = nXk.Y<object>(builder, 509, 'ư');

                    if (quoted) {
                        break;
                    }
                } else if (StringEqualsProxy.Q<string, string>("", result, 131, 185)) {
                    result = "\"\"";
                }
            }
            return result;
        }

        /// <summary>
        /// Shared by GetData and WriteData, so files are read with the same encoding they were
        /// written in.
        /// </summary>
        private static readonly Encoding FileEncoding = RiZ.y(254, '¯');
    }
}
