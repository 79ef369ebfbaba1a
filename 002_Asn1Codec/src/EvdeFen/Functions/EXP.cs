using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/ms174420.aspx">EXP</see> function returns the exponential value.
	/// <para>Usage</para>
	/// <code>
	/// » EXP ( number )
	/// </code>
	/// <para>Exceptions</para>
	/// <list type="bullet">
	/// <item>
	/// <term>ValidationException</term>
	/// <description>
	/// <para>The number is not valid.</para>
	/// </description>
	/// </item>
	/// </list>
	/// </summary>
	public class EXP: DbFunction
	{
		/// <summary>
		/// Takes exactly one numeric argument.
		/// </summary>
		public EXP() : 
				base(@"EXP", 8, 1, 1)
		{
		}
		
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
            
			// Null is rejected before conversion, so the conversion's 1f fallback never receives a
			// null argument.
			if(parameters[0] == null)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
            
			float number = Converter.GetValueAsFloat(parameters[0], 1f);
			
			// Raises Math.E to the float number. For example, 1 gives about 2.71828.
			object result = Asn1Codec.ResponseAdapter.ComputePower(Math.E, number, 934, 999);

			return result;
		}
	}
}
