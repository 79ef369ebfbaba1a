/*
 * Implements LEN by handing its single argument to a shared static LengthFormatter and returning
 * that result.
 */
namespace SqlFunctions {
///<summary>This will return the length of a string.</summary>
internal class LenFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  // Exactly one argument is accepted; any other count throws.
  if (array.Length != 1) {
   throw ErrorMessages2.CreateException( Utilities.GetTypeName( this), "You must set one parameter.", new object[0]);
  }
  return lengthFormatter.Evaluate( array[0], new string[0]);
 }
 /// <summary>
 /// Created once and shared by every instance and call.
 /// </summary>
 private static LengthFormatter lengthFormatter = new LengthFormatter();

}
}
