using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/ms174420.aspx">DEGREES</see> function returns the degrees equivalent of the argument.
	/// <para>Usage</para>
	/// <code>
	/// » DEGREES ( number )
	/// </code>
	/// </summary>
	public class DEGREES: DbFunction
	{
		/// <summary>
		/// Takes exactly one numeric argument.
		/// </summary>
		public DEGREES() : 
				base(@"DEGREES", 8, 1, 1)
		{
		}

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			// A value that cannot be read as a number falls back to 0, giving 0 degrees.
			double number = Converter.GetValueAsDouble(parameters[0], default(double));
			// The radians value is scaled by 180/π. For example, 3.14159 gives about 180.
			double result = number * (180 / Math.PI);
			return result;
		}
	}
}
