using System;
using System.Data;
using Asn1Codec;

namespace EvdeFen.Functions
{
	/// <summary>
	/// 
	/// <para>The SUBSTRING function returns string from the given string, starting at the specified position (include this character) </para>
	/// <para>and ending at a specified length in characters. The function accepts the following parameter types: string.</para>
	/// <para>1. String.</para>
	/// <para>2. Integer.</para>
	/// <para>3. Integer.</para>
	/// To use the SUBSTRING in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = SUBSTRING('DataDirect', 0, 5)
	/// </code>
	/// </summary>
	public class SUBSTRING : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SUBSTRING</b>.
		/// </summary>
		public SUBSTRING() : base("SUBSTRING", DbType.String, 3, 3) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then returns substring of the given string.
		/// <para>The number of parameters for SUBSTRING function usually is "3".</para>
		/// <para>1 parameter is a string, which need to substring.</para>
		/// <para>2 parameter is startPosition for substring.</para>
		/// <para>3 parameter is length of substring.</para>
		/// The example of parameters is ('DateDirect', 0, 5).
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>Substring.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);
			if (parameters[0] == null)
				return null;
			var value = Converter.GetValueAsString(parameters[0], null);


			int position = -1;

			// The position is one-based; zero or negative positions are clamped to the first
			// character.
			position = Converter.GetValueAsInt(parameters[1],0) - 1;
			if (position < 0)
			{
				position = 0;
			}

			// A start past the end yields an empty string, checked before the length is validated.
			if (position >= value.Length)
				return "";

			int length = -1;
			length = Converter.GetValueAsInt(parameters[2],0);
			if (length < 0)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must specify a positive number for the length."));
			}
			// The third argument here is an end index, not a count, clipped to the string length.
			return ByteConverter.Substring(value, position, Math.Min(value.Length, position + length));
		} // Evaluate
	} // SUBSTRING
}
