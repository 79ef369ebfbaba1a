/*
 * Implements LOWER: converts one string to lowercase and passes null through unchanged.
 */
using System;

namespace SqlFunctions {


///<summary>This will return a string in lowercase.</summary>
internal class LowerFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  string result;
  // Exactly one argument is accepted; any other count throws.
  if (array.Length != 1) {
   throw ErrorMessages2.CreateException( "lower", "You must set one parameter.", new object[0]);
  }
  if (array[0] == null) {
   result = null;
  } else {
   // string.ToLower applies the current culture's casing rules.
   result = array[0].ToLower();
  }
  return result;
 }

}
}
