/*
 * Implements LTRIM by passing its single argument to a shared static TrimStartFormatter and
 * returning that formatter's result.
 */
using System;

namespace SqlFunctions {


///<summary>This will remove any leading blanks from a string.</summary>
internal class LTrimFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  // Exactly one argument is accepted; any other count throws before formatting.
  if (array.Length != 1) {
   throw ErrorMessages2.CreateException( Utilities.GetTypeName( this), "You must set one parameter.", new object[0]);
  }
  return trimFormatter.Format( array[0], new string[0]);
 }
 /// <summary>
 /// Created once and shared by every instance and call.
 /// </summary>
 private static TrimStartFormatter trimFormatter = new TrimStartFormatter();

}
}
