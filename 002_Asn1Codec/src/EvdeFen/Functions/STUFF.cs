using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The STUFF function inserts a string at a specified location after deleting the specified length of characters. </para>
	/// <para>The function accepts the following parameter types:</para>
	/// <para>1. string.</para>
	/// <para>2. Integer.</para>
	/// <para>3. Integer.</para>
	/// <para>4. string.</para>
	/// To use the STUFF function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = STUFF('DateDirect', 4, 4, 'aff')
	/// </code>
	/// </summary>
	public class STUFF : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>STUFF</b>.
		/// </summary>
		public STUFF() : base("STUFF", DbType.String, 4, 4) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then STUFF a string at a specified location after deleting the specified length of characters.
		/// <para>The number of parameters for STUFF function usually is "4".</para>
		/// <para>1 parameter is a string of characters.</para>
		/// <para>2 parameter is a integer number.</para>
		/// <para>3 parameter is a integer number.</para>
		/// <para>4 parameter is a string of characters that is going to be inserted.</para>
		/// The example of parameters is ('DateDirect', 4, 4, 'aff').
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>String.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

			if (parameters[0] == null)
				return null;


			// The inserted string is read before validation; a null fourth argument is handled by
			// the converter with a null default.
			var value1 = Converter.GetValueAsString(parameters[0], null);
			var value2 = Converter.GetValueAsString(parameters[3], null);

			int position;
			try
			{
				// The SQL position is one-based and is turned into a zero-based index here.
				position = Converter.GetValueAsInt(parameters[1], 0) - 1;
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must specify an integer for the start position."));
			}

			int length;
			try
			{
				length = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must specify an integer for the length."));
			}

			// An out-of-range start or a negative length yields null instead of an error.
			if (position < 0 || position >= value1.Length || length < 0)
				return null;

			// The deleted span is clipped at the end of the string; STUFF('DateDirect', 4, 4,
			// 'aff') gives "Datafffect".
			return value1.Substring(0, position) + value2 + value1.Substring(Math.Min(value1.Length, position + length));
		} // Evaluate
	} // STUFF
}
