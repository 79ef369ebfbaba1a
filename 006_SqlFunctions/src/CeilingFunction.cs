/*
 * Implements CEILING. Evaluate parses its first argument as a double and returns the result of
 * NumericHelper.Ceiling on it, formatted as text.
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
internal class CeilingFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      // Only a missing argument is rejected. When more than one is passed, the extras are ignored
      // and only the first is used.
      if (arg.Length < 1)
         throw ErrorMessages2.CreateException("CEILING", "At least one parameter is required.", new object[0]);
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("CEILING", arg[0]);
      }
      // Rounding goes through NumericHelper.Ceiling, so the result's form and its edge behaviour
      // follow that helper.
      return "" + NumericHelper.Ceiling(doubleArray[0]);
   }
}

}
