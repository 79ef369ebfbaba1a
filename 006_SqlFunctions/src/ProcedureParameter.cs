/*
 * Describes one stored-procedure parameter: its name, direction code, SQL type code, type name,
 * unsigned flag, optional size, precision and scale text, and value. The first constructor takes a
 * ready type code and a value and fixes the type name as VARCHAR. The second has no value and
 * derives the type code from a parsed type name and the unsigned flag through
 * PacketHelpers.GetColumnType.
 */
using System;

namespace SqlFunctions
{
    internal class ProcedureParameter
    {
        private int direction;
        private bool isNull;
        private String size;
        private String precision;
        private String scale;
        private int sqlType;
        private String typeName;
        private bool isUnsigned;
        private String name;
        private String value;

        public ProcedureParameter(String parameterName, int parameterDirection, int parameterType,
                   String parameterValue) {
            name = parameterName;
            direction = parameterDirection;
            sqlType = parameterType;
            typeName = "VARCHAR";
            isUnsigned = false;
            size = null;
            precision = null;
            scale = null;
            value = parameterValue;
        }

        public ProcedureParameter(String parameterName, int parameterDirection, String parameterTypeName, bool unsignedType,
                   String parameterSize, String parameterPrecision,
                   String parameterScale) {
            name = parameterName;
            direction = parameterDirection;
            sqlType = PacketHelpers.GetColumnType(parameterTypeName, unsignedType);
            typeName = parameterTypeName;
            isUnsigned = unsignedType;
            size = parameterSize;
            precision = parameterPrecision;
            scale = parameterScale;
        }

        public String GetName() {
            return name;
        }

        /// <summary>
        /// Returns the direction code passed to the constructor, as produced by ParseDirection.
        /// </summary>
        public int GetNativeType() {
            return direction;
        }

        public int GetSqlType() {
            return sqlType;
        }

        public String GetTypeName() {
            return typeName;
        }

        public String GetLength() {
            return size;
        }

        public String GetPrecision() {
            return precision;
        }

        /// <summary>
        /// Returns the scale text passed to the second constructor, or null for the first
        /// constructor.
        /// </summary>
        public String GetDefaultValue() {
            return scale;
        }

        /// <summary>
        /// When isNull is true, the literal NULL is returned instead of the stored value.
        /// </summary>
        public String GetValueText() {
            if (isNull) {
                return "NULL";
            }
            return value;
        }

        /// <summary>
        /// True when the direction is 2, which is the code ParseDirection gives for OUT.
        /// </summary>
        public bool IsShortType() {
            return direction == 2;
        }

        public bool IsStringType() {
            // A parameter flagged as null is never reported as a string, whatever its type code.
            if (isNull) {
                return false;
            }
            // Only the listed type codes count as strings; every other code returns false.
            switch (sqlType) {
            case 11:
            case 15:
            case 19:
            case 247:
            case 248:
            case 253:
            case 254:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other text, including a lower-case "in", falls
        /// back to 1, the IN code. A null text throws, because Equals is called on it.
        /// </summary>
        public static int ParseDirection(string text) {
            if (text.Equals("IN")) {
                return 1;
            }
            if (text.Equals("OUT")) {
                return 2;
            }
            if (text.Equals("INOUT")) {
                return 3;
            }
            return 1;
        }
    }
}
