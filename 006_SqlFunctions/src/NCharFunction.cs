/*
 * Implements NCHAR: converts an integer code to the single character with that code.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the Unicode character for a given integer code.</summary>
internal class NCharFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  string result;
  if (array.Length != 1) {
   throw ErrorMessages2.CreateException( Utilities.GetTypeName( this), "You must set one parameter.", new object[0]);
  }
  if (array[0] == null) {
   // A null argument gives the NUL character rather than null.
   result = '\0'.ToString();
  } else {
   int num = -1;
   try {
    // An unparseable value leaves num at -1, which falls outside the range below and yields null.
    num = int.Parse( array[0]);
   } catch (Exception) {
   }
   // Every UTF-16 code unit from 0 to 65535 is accepted, so '65' gives 'A'.
   if (num >= 0 && num <= 65535) {
    result = ((char)num).ToString();
   } else {
    result = null;
   }
  }
  return result;
 }

}
}
