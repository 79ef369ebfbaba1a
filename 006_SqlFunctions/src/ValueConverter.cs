using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Provides methods that convert the values of objects.
	/// </summary>
	class ValueConverter
	{
		/// <summary>
		/// The shared converter is fetched lazily and cached in a static field that is not locked;
		/// concurrent first calls may both assign it.
		/// </summary>
		private static ValueConverter2 GetValueConverter()
		{
			if (valueConverter == null)
				valueConverter = ValueConverter2.Instance;
			return valueConverter;
		}
		
		/// <summary>
		/// Converts an Object type into System.Double value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.Double value.</returns>
		public double ToDouble(object obj, double valueIfError)
		{
			// valueIfError is returned only for null input; every other value is converted or
			// makes the conversion throw.
			if (obj == null)
        	    return valueIfError;
    		if (obj is string)
        	    return (double)GetValueConverter().ConvertValue(obj.ToString(), 8, 0);
    		// DateValue, DateTime and TimeSpan all convert as their tick counts, so a date becomes
    		// a very large number rather than a calendar value.
    		if (obj is DateValue)
        	    return ((DateValue)obj).Ticks();
    		if (obj is DateTime)
        	    return System.Convert.ToDouble(((DateTime)obj).Ticks);
    	    if (obj is TimeSpan)
        	    return System.Convert.ToDouble(((TimeSpan)obj).Ticks);
    	    return System.Convert.ToDouble(obj);
		}
		
		/// <summary>
		/// Converts an Object type into System.Single value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.Single value.</returns>
		public float ToSingle(object obj, float valueIfError)
		{
			if (obj == null)
        	    return valueIfError;
    		if (obj is string)
        	    return (float)GetValueConverter().ConvertValue(obj.ToString(), 15, 0);
    		if (obj is DateValue)
        	    return ((DateValue)obj).Ticks();
    		if (obj is DateTime)
        	    return System.Convert.ToSingle(((DateTime)obj).Ticks);
    	    if (obj is TimeSpan)
        	    return System.Convert.ToSingle(((TimeSpan)obj).Ticks);
    	    return System.Convert.ToSingle(obj);
		}
		
		/// <summary>
		/// Converts an Object type into System.Int32 value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.Int32 value.</returns>
		public int ToInt32(object obj, int valueIfError)
		{
			if (obj == null)
        	    return valueIfError;
    		if (obj is string)
        	    return (int)GetValueConverter().ConvertValue(obj.ToString(), 11, 0);
    		if (obj is DateValue)
        	    return System.Convert.ToInt32(((DateValue)obj).Ticks());
    		if (obj is DateTime)
        	    return System.Convert.ToInt32(((DateTime)obj).Ticks);
    	    if (obj is TimeSpan)
        	    return System.Convert.ToInt32(((TimeSpan)obj).Ticks);
    	    return System.Convert.ToInt32(obj);
		}
		
		/// <summary>
		/// Converts an Object type into System.Int64 value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.Int64 value.</returns>
		public long ToInt64(object obj, long valueIfError)
		{
			if (obj == null)
        	    return valueIfError;
    		if (obj is string)
        	    return (long)GetValueConverter().ConvertValue(obj.ToString(), 12, 0);
    		if (obj is DateValue)
        	    return ((DateValue)obj).Ticks();
    		if (obj is DateTime)
        	    return System.Convert.ToInt64(((DateTime)obj).Ticks);
    	    if (obj is TimeSpan)
        	    return System.Convert.ToInt64(((TimeSpan)obj).Ticks);
    	    return System.Convert.ToInt64(obj);
		}
		
		/// <summary>
		/// Converts an Object type into System.Boolean value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.Boolean value.</returns>
		public bool ToBoolean(object obj, bool valueIfError)
		{
			if (obj == null)
        	    return valueIfError;
    		if (obj is string)
        	    return (bool)GetValueConverter().ConvertValue(obj.ToString(), 3, 0);
    		if (obj is DateValue)
			{
				// A DateValue counts as true whenever its tick count is non-zero.
				long lngValue = ((DateValue)obj).Ticks();
        	    return (lngValue == 0) ? false : true;
			}
    		if (obj is DateTime)
        	    return System.Convert.ToBoolean(((DateTime)obj).Ticks);
    	    if (obj is TimeSpan)
        	    return System.Convert.ToBoolean(((TimeSpan)obj).Ticks);
    	    return System.Convert.ToBoolean(obj);
		}

		/// <summary>
		/// Converts an Object type into DateExpr type value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A DateExpr type value.</returns>
		public DateValue ToValue(object obj, DateValue valueIfError)
		{
    		if (obj == null)
    		    return valueIfError;
			if (obj is string)
        	    return DateValue.Parse(ToText(obj, ""));
    		if (obj is DateValue)
        	    return (DateValue)obj;
			// Numbers are read as ticks; float and double go through ToInt64 first, so the
			// System.Convert rounding applies before the DateValue is built.
			if (obj is float || obj is double || obj is int || obj is short || obj is byte || obj is long)
			{
				long lVal = ToInt64(obj, 0);
        	    return new DateValue(lVal);
			}
    	    if (obj is TimeSpan)
				return new DateValue(((TimeSpan)obj).Ticks);
    	    if (obj is DateTime)
				return new DateValue((DateTime)obj);
			// Types with no branch here raise an error rather than returning valueIfError.
			throw ErrorMessages.CreateError("Function", ErrorMessages.Format("It doesn't support to convert the '{0}' to '{1}'.", obj.GetType().ToString(), "Date"));
		}

		/// <summary>
		/// Converts an Object type into System.String value.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <param name="valueIfError">A default value.</param>
		/// <returns>A System.String value.</returns>
		public string ToText(object obj, string valueIfError)
		{
    		// Null becomes an empty string whatever valueIfError holds.
    		if (obj == null)
        	    return "";
			return GetValueConverter().FormatValue(obj);
		}
		private static ValueConverter2 valueConverter = null;
	}
}
