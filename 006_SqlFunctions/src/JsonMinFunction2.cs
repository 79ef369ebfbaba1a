/*
 * Implements JSON_MIN: collects the values selected by the path through
 * JsonSumFunction2.ExtractValues and returns the smallest as a number string.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the minimum of items.</summary>
internal class JsonMinFunction2 : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='JSON_MIN(json, jsonpath)' desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  string result;
  // Only the document is required; without a path, ExtractValues selects every child under the
  // root.
  if (array.Length < 1) {
   throw ErrorMessages2.CreateException( "JSON_MIN", "You must set at least one parameter.", new object[0]);
  }
  if (array[0] == null) {
   result = null;
  } else {
   ObjectList values = JsonSumFunction2.ExtractValues( array);
   // Starts at double.MaxValue, so if every selected value is null or empty, the result is the
   // string form of that maximum.
   double num = 1.7976931348623157E+308;
   foreach (object current in values) {
    string text = (string)current;
    // Null or empty values are skipped, so "3", "", "7" gives 3.
    if (!Utilities.IsNullOrEmpty( text)) {
     try {
      double num2 = Utilities.ParseDouble( text, 0.0);
      if (num2 < num) {
       num = num2;
      }
     } catch (Exception) {
      throw new LocalizedFailure( "The value " + current + " is not a numeric.");
     }
    }
   }
   result = Utilities.DoubleToString( num);
  }
  return result;
 }

}
}
