using System;
using System.Globalization;

namespace kwo170n
{
	/// <summary>
	/// Converts a SQL function argument to the type a function needs; null gives the caller's
	/// default, text is read with the invariant culture, DateTime and TimeSpan go by their ticks.
	/// </summary>
	public class nvV
	{
		public double g(object value, double nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is string)
				return double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (value is DateTime)
				return ((DateTime)value).Ticks;
			if (value is TimeSpan)
				return ((TimeSpan)value).Ticks;
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public float m(object value, float nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is string)
				return float.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (value is DateTime)
				return ((DateTime)value).Ticks;
			if (value is TimeSpan)
				return ((TimeSpan)value).Ticks;
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		public int T(object value, int nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is string)
				return int.Parse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
			if (value is DateTime)
				return (int)((DateTime)value).Ticks;
			if (value is TimeSpan)
				return (int)((TimeSpan)value).Ticks;
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public long H(object value, long nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is string)
				return long.Parse(((string)value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
			if (value is DateTime)
				return ((DateTime)value).Ticks;
			if (value is TimeSpan)
				return ((TimeSpan)value).Ticks;
			return Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public string w(object value, string nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A date value: a date passes as is, a DateTime is wrapped, text is parsed in the date
		/// formats EHa knows.
		/// </summary>
		public EHa C(object value, EHa nullValue)
		{
			if (value == null)
				return nullValue;
			if (value is EHa)
				return (EHa)value;
			if (value is DateTime)
				return new EHa((DateTime)value);
			if (value is string)
				return EHa.f((string)value);
			return new EHa(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
		}
	}
}
