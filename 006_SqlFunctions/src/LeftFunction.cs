/*
 * Implements LEFT: returns the first n characters of a string, with n clamped to the string's
 * length.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the leftmost characters of a string.</summary>
internal class LeftFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  string result;
  if (array.Length != 2) {
   throw ErrorMessages2.CreateException( "left", "Two parameters are required.", new object[0]);
  }
  // A null string yields null without checking the count.
  if (array[0] == null) {
   result = null;
  } else {
   string text = array[0];
   // A count that does not parse stays at -1 and is rejected with the negative counts. A count of
   // 0 is allowed and yields an empty string.
   int num = -1;
   try {
    num = int.Parse( array[1]);
   } catch (Exception) {
   }
   if (num < 0) {
    throw ErrorMessages2.CreateException( "left", "The count value requires a positive number.", new object[0]);
   }
   // The count is clamped, so LEFT('abc', 5) returns 'abc'.
   result = StringUtil.Substring( text, 0, Math.Min( text.Length, num));
  }
  return result;
 }

}
}
