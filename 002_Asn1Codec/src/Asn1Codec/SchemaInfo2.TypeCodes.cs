namespace Asn1Codec {
    /// <summary>
    /// Type codes: their runtime types and the precision a size gives.
    /// </summary>
    public partial class SchemaInfo2 {
        /// <summary>
        /// Maps the numeric type codes used throughout this class to runtime types; codes 5 and 6
        /// both map to DateTime, and any code not listed throws, so a new type code has to be added
        /// here before it can reach a schema table.
        /// </summary>
        public static System.Type ToClrType(int dataType) {
            switch (dataType) {
                case -99:
                    return typeof(object);
                case 9:
                    return typeof(System.Guid);
                case 17:
                    return typeof(System.TimeSpan);
                case 3:
                    return typeof(bool);
                case 10:
                    return typeof(short);
                case 11:
                    return typeof(int);
                case 12:
                    return typeof(long);
                case 15:
                    return typeof(float);
                case 8:
                    return typeof(double);
                case 2:
                    return typeof(byte);
                case 7:
                    return typeof(decimal);
                case 6:
                    return typeof(System.DateTime);
                case 5:
                    return typeof(System.DateTime);
                case 16:
                    return typeof(string);
                case 1:
                    return typeof(byte[]);
                case 1001:
                    return typeof(System.Type);
                default:
                    throw new System.SystemException(ErrorFactory2.Format("Invalid data type", new object[0]));
            }
        }
        public static int AdjustForLength(int dataType, int size) {
            switch (dataType) {
                case 10:
                case 11:
                case 12:
                    return size - 1;
                default:
                    return size;
            }
        }
    }
}
