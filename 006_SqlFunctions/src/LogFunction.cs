/*
 * Implements LOG: the natural logarithm of the first argument, or its logarithm to the base given
 * as an optional second argument.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the logarithm of a number.</summary>
internal class LogFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  if (array.Length < 1) {
   throw ErrorMessages2.CreateException( "LOG", "At least one parameter is required.", new object[0]);
  }
  // One array is reused for both parses; the first value is copied to num before the base is
  // parsed into it.
  double[] array2 = new double[1];
  if (!NumericHelper.TryParseDouble( array[0], array2)) {
   NumericHelper.ThrowCastNumber( "LOG", array[0]);
  }
  double num = array2[0];
  // e, the natural-log base, used when no second argument is given.
  double num2 = 2.718281828459045;
  if (array.Length > 1) {
   if (!NumericHelper.TryParseDouble( array[1], array2)) {
    NumericHelper.ThrowCastNumber( "LOG", array[1]);
   }
   num2 = array2[0];
  }
  // Change of base, ln(x) / ln(base), so LOG(8, 2) gives 3.
  return ((Math.Log( num) / Math.Log( num2)).ToString()) ;
 }

}
}
