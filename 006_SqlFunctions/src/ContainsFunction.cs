/*
 * Implements CONTAINS. Evaluate requires exactly two arguments, hands them to a shared
 * ContainsEvaluator and returns its result string unchanged.
 */
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;
using EvdeFen.Sql.FEC;
using EvdeFen.Sql.Adapters.InMemory;

namespace SqlFunctions {
internal class ContainsFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
   }
   /// <summary>
   /// One static evaluator instance is shared by all ContainsFunction objects.
   /// </summary>
   private static ContainsEvaluator contains = new ContainsEvaluator();

   public override string Evaluate(string[] arg) {
      if (arg.Length != 2) {
         throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Two parameters are required.", new object[0]);
      }
      // The searched text goes first. The text to find leads the array, followed by the literals
      // "1" and "0", which are the two results the Info metadata documents for found and not
      // found.
      return (contains.jr(arg[0], new string[] { arg[1], "1", "0" }));
   }
}

}
