/*
 * Implements MONTH by passing its single argument to a shared static MonthFormatter and returning
 * that formatter's result.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the month of a date.</summary>
internal class MonthFunction : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  // Exactly one argument is accepted; any other count throws.
  if (array.Length != 1) {
   throw ErrorMessages2.CreateException( "MONTH", "You must set one parameter.", new object[0]);
  }
  return monthFormatter.Format( array[0], new string[0]);
 }
 /// <summary>
 /// Created once and shared by every instance and call.
 /// </summary>
 private static MonthFormatter monthFormatter = new MonthFormatter();

}
}
