using System;
using System.Data;
using Asn1Codec;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The STRTODATE function returns the datetime interpretation of the specified string. The function accepts the following parameter type:</para>
	/// <para>1. String.</para>
	/// <para>2. Date-Format.</para>
	/// To use the STRTODATE function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE  Birthday = STRTODATE('01.08.2017', 'MM.dd.yyyy')
	/// </code>
	/// </summary>
	public partial class STRTODATE : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>STRTODATE</b>.
		/// </summary>
		public STRTODATE() : base("STRTODATE", DbType.DateTime, 2, 2) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then convert string to date.
		/// <para>The number of parameters usually is "2".</para>
		/// <para>1 parameter is the value that you want to convert.</para>
		/// <para>2 parameter is the format of Date.</para>
		/// <para>Both parameters are required params.</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>DateTime.</returns>
		public override object Evaluate(object[] parameters)
		{
			object value;
			base.CheckParameters(parameters);

			// Only a null source is rejected up front; a null format becomes an empty string and
			// fails inside ParseExact.
			if (parameters[0] == null)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Convert String to Date fail."));
			}

			var source = Converter.GetValueAsString(parameters[0],"");
			var format = Converter.GetValueAsString(parameters[1],"");
			// Any parse failure is reported with the same message, and the cause is dropped.
			try
			{
				value = FlexDate.ParseExact(source, format);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Convert String to Date fail."));
			}

			return value;
		} // Evaluate
	} // STRTODATE
}
