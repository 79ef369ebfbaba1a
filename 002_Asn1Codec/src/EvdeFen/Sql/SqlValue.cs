using System;
using System.Globalization;

namespace EvdeFen.Sql
{
	public enum SqlValueType
	{
		UNKNOWN,
		NULL,
		STRING,
		NUMBER,
		INT,
		INTEGER,
		BOOLEAN,
		DATE,
		TIME,
		TIMESTAMP,
		DATETIME
	}

	/// <summary>
	/// A literal of a statement: the text as written (or the value given) and its kind. The getters
	/// convert it; a null value, or one that does not convert, gives the caller's default.
	/// </summary>
	public class SqlValue : ISqlCloneable
	{
		// The column type codes of ColumnInfo.DATA_TYPE_*.
		internal const int DATA_TYPE_NOT_SPECIFIED = -99;
		internal const int DATA_TYPE_BOOLEAN = 3;
		internal const int DATA_TYPE_DATE = 5;
		internal const int DATA_TYPE_TIMESTAMP = 6;
		internal const int DATA_TYPE_DECIMAL = 7;
		internal const int DATA_TYPE_DOUBLE = 8;
		internal const int DATA_TYPE_TINYINT = 2;
		internal const int DATA_TYPE_SMALLINT = 10;
		internal const int DATA_TYPE_INTEGER = 11;
		internal const int DATA_TYPE_BIGINT = 12;
		internal const int DATA_TYPE_FLOAT = 15;
		internal const int DATA_TYPE_VARCHAR = 16;
		internal const int DATA_TYPE_TIME = 17;

		private static readonly SqlValue NullValue = new SqlValue(SqlValueType.NULL, (string) null);

		private readonly SqlValueType _type;
		private readonly object _value;
		private readonly int _dataType;
		private readonly IFormatProvider _culture;

		public SqlValue(SqlValueType type, string value) : this(type, value, (CultureInfo) null)
		{
		}

		public SqlValue(SqlValueType type, string value, CultureInfo culture)
		{
			_type = value == null ? SqlValueType.NULL : type;
			_value = value;
			_culture = culture ?? CultureInfo.InvariantCulture;
			_dataType = DataTypeOf(_type, value);
		}

		public SqlValue(int dataType, object value) : this(dataType, value, null)
		{
		}

		/// <summary>
		/// A value of a column type (DATA_TYPE_*). The date format (a string) or formats (a
		/// string[]), when given, are what a date's text is read with.
		/// </summary>
		public SqlValue(int dataType, object value, object dateFormats)
		{
			_dataType = dataType;
			_culture = CultureInfo.InvariantCulture;
			string[] formats = dateFormats is string ? new[] { (string) dateFormats } : dateFormats as string[];
			if (value is string && formats != null && formats.Length > 0 && IsDateType(dataType))
			{
				DateTime parsed;
				if (DateTime.TryParseExact((string) value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
				{
					value = parsed;
				}
			}
			_value = value;
			_type = value == null ? SqlValueType.NULL : TypeOf(dataType);
		}

		public static SqlValue GetNullValueInstance()
		{
			return NullValue;
		}

		public SqlValueType GetValueType()
		{
			return _type;
		}

		public int GetDataType()
		{
			return _dataType;
		}

		public object GetOriginalValue()
		{
			return _value;
		}

		public string GetValueAsString(string nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			if (_value is DateTime)
			{
				return ((DateTime) _value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
			if (_value is bool)
			{
				return (bool) _value ? "true" : "false";
			}
			return Convert.ToString(_value, _culture);
		}

		public bool GetValueAsBool(bool nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			if (_value is bool)
			{
				return (bool) _value;
			}
			string text = GetValueAsString(null).Trim();
			if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1")
			{
				return true;
			}
			if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0")
			{
				return false;
			}
			return nullValue;
		}

		public double GetValueAsDouble(double nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			if (_value is IConvertible && !(_value is string))
			{
				try
				{
					return Convert.ToDouble(_value, _culture);
				}
				catch (Exception)
				{
					return nullValue;
				}
			}
			double result;
			return double.TryParse(GetValueAsString(null), NumberStyles.Float, _culture, out result) ? result : nullValue;
		}

		public int GetValueAsInt(int nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			int result;
			if (int.TryParse(GetValueAsString(null), NumberStyles.Integer, _culture, out result))
			{
				return result;
			}
			double number = GetValueAsDouble(double.NaN);
			return double.IsNaN(number) ? nullValue : (int) number;
		}

		/// <summary>
		/// Whole numbers come back as long, others as double; a value that is no number gives the
		/// default.
		/// </summary>
		public object GetValueAsNumber(object nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			long whole;
			if (long.TryParse(GetValueAsString(null), NumberStyles.Integer, _culture, out whole))
			{
				return whole;
			}
			double number = GetValueAsDouble(double.NaN);
			return double.IsNaN(number) ? nullValue : (object) number;
		}

		public object GetValueAsDate(object nullValue)
		{
			if (_value == null)
			{
				return nullValue;
			}
			if (_value is DateTime)
			{
				return _value;
			}
			DateTime result;
			return DateTime.TryParse(GetValueAsString(null), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? (object) result : nullValue;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return GetValueAsString("NULL");
		}

		private static bool IsDateType(int dataType)
		{
			return dataType == DATA_TYPE_DATE || dataType == DATA_TYPE_TIME || dataType == DATA_TYPE_TIMESTAMP;
		}

		private static SqlValueType TypeOf(int dataType)
		{
			switch (dataType)
			{
				case DATA_TYPE_BOOLEAN:
					return SqlValueType.BOOLEAN;
				case DATA_TYPE_TINYINT:
				case DATA_TYPE_SMALLINT:
				case DATA_TYPE_INTEGER:
				case DATA_TYPE_BIGINT:
				case DATA_TYPE_DECIMAL:
				case DATA_TYPE_DOUBLE:
				case DATA_TYPE_FLOAT:
					return SqlValueType.NUMBER;
				case DATA_TYPE_DATE:
				case DATA_TYPE_TIME:
				case DATA_TYPE_TIMESTAMP:
					return SqlValueType.DATETIME;
				default:
					return SqlValueType.STRING;
			}
		}

		private static int DataTypeOf(SqlValueType type, string text)
		{
			switch (type)
			{
				case SqlValueType.NUMBER:
				case SqlValueType.INT:
				case SqlValueType.INTEGER:
					long whole;
					if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
					{
						return whole >= int.MinValue && whole <= int.MaxValue ? DATA_TYPE_INTEGER : DATA_TYPE_BIGINT;
					}
					return DATA_TYPE_DOUBLE;
				case SqlValueType.BOOLEAN:
					return DATA_TYPE_BOOLEAN;
				case SqlValueType.DATE:
					return DATA_TYPE_DATE;
				case SqlValueType.TIME:
					return DATA_TYPE_TIME;
				case SqlValueType.DATETIME:
				case SqlValueType.TIMESTAMP:
					return DATA_TYPE_TIMESTAMP;
				case SqlValueType.NULL:
				case SqlValueType.UNKNOWN:
					return DATA_TYPE_NOT_SPECIFIED;
				default:
					return DATA_TYPE_VARCHAR;
			}
		}
	}
}
