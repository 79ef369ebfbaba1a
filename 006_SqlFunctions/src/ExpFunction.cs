/*
 * Implements EXP by parsing its single argument as a float and raising Euler's number to that
 * power, returning the result as text.
 */
using System;
namespace SqlFunctions
{
	internal class ExpFunction : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException("EXP", "You must set one parameter.", new object[0]);
			}
			// The one-element array is the output slot for TryParseFloat. The value is read as a
			// float, so precision is cut before it is widened to double for Math.Pow.
			float[] array = new float[1];
			flag = !NumericHelper.TryParseFloat(args[0], array);
			if (flag)
			{
				NumericHelper.ThrowCastFloat("EXP", args[0]);
			}
			return string.Concat(Math.Pow(2.7182818284590451, (double)array[0]));
		}
	}
}
