/*
 * Holds one named query parameter with a data type code, a direction and a value, all changeable
 * through setters. GetValueAsString turns the value into text, using the invariant culture unless
 * another culture is given. A null value stays null, strings are returned as they are, and other
 * values go through ConvertToString. That method formats dates with the first preferred date
 * format or a default pattern and writes byte arrays as lower-case hex.
 */
using System;
using System.Globalization;
using SqlFunctions;

namespace EvdeFen.Sql
{

    public class QueryParameter
    {
        public const int DIR_IN    = 0;
        public const int DIR_OUT   = 1;
        public const int DIR_INOUT = 2;

        /// <summary>
        /// Used when no preferred date formats are set or the array is empty; it gives
        /// year-month-day followed by a 24-hour time.
        /// </summary>
        private const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        private string _name;
        private int _dataType;
        private int _direction;
        private object _value;
        private string[] _preferredDateFormats = null;

        public QueryParameter(string name, object value) :
               this(name, ColumnInfo.DATA_TYPE_VARCHAR, DIR_IN, value)
        {}

        public QueryParameter(string name, int dataType, object value) :
               this(name, dataType, DIR_IN, value)
        {}

        public QueryParameter(string name, int dataType, int direction, object value)
        {
            _name = name;
            _dataType = dataType;
            _direction = direction;
            _value = value;
        }

        public string GetName() 
        {
            return _name;
        }

        public void SetName(string val)
        {
            _name = val;
        }

        public int GetDataType()
        {
            return _dataType;
        }

        public void SetDataType(int val)
        {
            _dataType = val;
        }

        public int GetDirection()
        {
            return _direction;
        }

        public object GetOriginalValue()
        {
            return _value;
        }

        public void SetValue(object value)
        {
            _value = value;
        }

        public void SetDirection(int direction)
        {
            _direction = direction;
        }

        public void SetPreferredDateFormats(string[] val)
        {
            _preferredDateFormats = val;
        }

        public string GetValueAsString()
        {
            return GetValueAsString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetValueAsString(System.Globalization.CultureInfo culture)
        {
            if (_value == null)
            {
                return null;
            }
            if (_value is string)
            {
                return (string) _value;
            }
            // Only the first preferred format is used; for example, formats {"dd.MM.yyyy",
            // "yyyy-MM-dd"} format dates with "dd.MM.yyyy".
            return ConvertToString(_value, culture, (_preferredDateFormats != null && _preferredDateFormats.Length > 0)? _preferredDateFormats[0] : DEFAULT_DATE_FORMAT);
        }

        /// <summary>
        /// Copies the name, data type, direction and value. The preferred date formats are not
        /// passed on, so the copy uses the default pattern until SetPreferredDateFormats is called
        /// on it.
        /// </summary>
        public object Clone()
        {
            return new QueryParameter(_name, _dataType, _direction, _value);
        }

        private static char[] HEX_CODE = 
            { '0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f' };

        /// <summary>
        /// DateTime implements IFormattable, so it must be tested before the IFormattable branch;
        /// otherwise it would get the general format instead of the date pattern.
        /// </summary>
        private static string ConvertToString(Object obj, System.Globalization.CultureInfo culture, string dateFormats)
        {
            if (obj == null)
            {
                return "";
            }
            if (obj is DateValue)
            {
                return ((DateValue) obj).Format(dateFormats);
            }
            if (obj is DateTime)
            {
                return ((DateTime) obj).ToString(dateFormats, culture);
            }
            if (obj is System.IFormattable)
            {
                // Numbers and other formattable values use the culture's general format; with the
                // invariant culture, 1.5m becomes "1.5".
                return ((System.IFormattable) obj).ToString(null, culture);
            }
            if (obj is byte[])
            {
                return BytesToHex((byte[]) obj);
            }
            return obj.ToString();
        }

        /// <summary>
        /// Writes two lower-case hex digits per byte, high nibble first: {0x0F, 0xA0} becomes
        /// "0fa0", and an empty array gives an empty string.
        /// </summary>
        private static string BytesToHex(byte[] data)
        {
            if (data == null)
            {
                return "";
            }
            TextBuilder sb = new TextBuilder();
            for (int i = 0 ; i < data.Length ; i++)
            {
                sb.Append(HEX_CODE[(data[i] & 0xF0) >> 4]);
                sb.Append(HEX_CODE[data[i] & 0x0F]);
            }
            return sb.ToString();
        }
    }
}
