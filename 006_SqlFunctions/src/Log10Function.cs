/*
 * Implements LOG10: parses the argument as a double and returns its base-10 logarithm as a string.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the base-10 logarithm of a number.</summary>
internal class Log10Function : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  if (array.Length < 1) {
   throw ErrorMessages2.CreateException( "LOG10", "You must set one parameter.", new object[0]);
  }
  double[] array2 = new double[1];
  // TryParseDouble writes into the one-element array. On failure, ThrowCastNumber throws, so the
  // return only runs with a parsed value.
  if (!NumericHelper.TryParseDouble( array[0], array2)) {
   NumericHelper.ThrowCastNumber( "LOG10", array[0]);
  }
  // Math.Log10 gives NaN for negatives and negative infinity for zero, returned in their string
  // forms.
  return (Math.Log10( array2[0])).ToString();
 }

}
}
