/*
 * Implements the ABS SQL function. Info returns a descriptive metadata string, and Evaluate takes
 * exactly one string argument, parses it as a double and returns its absolute value as text.
 */
using System;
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
internal class AbsFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      // Any count other than one, including zero, raises the named exception before any parsing.
      if (arg.Length != 1)
         throw ErrorMessages2.CreateException("ABS", "You must set one parameter.", new object[0]);
      double[] doubleArray = new double[1];
      // The parse helper writes into the one-element array, and a value that does not parse goes
      // to ThrowCastNumber. Example: "-3.5" yields "3.5".
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("ABS", arg[0]);
      }
      return "" + Math.Abs(doubleArray[0]);
   }
}

}
