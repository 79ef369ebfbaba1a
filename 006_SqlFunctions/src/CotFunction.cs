/*
 * Implements COT. Evaluate parses its first argument as a double angle in radians and returns the
 * cotangent, computed as cosine over sine, as text.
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
internal class CotFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      // Only zero arguments are rejected, and arguments after the first are ignored.
      if (arg.Length < 1)
         throw ErrorMessages2.CreateException("COT", "You must set one parameter.", new object[0]);
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("COT", arg[0]);
      }
      // No zero check comes before the division, so double arithmetic decides the edge cases. "0"
      // gives positive infinity because cos 0 is 1 and sin 0 is 0, while "1" gives about 0.6421.
      return "" + (Math.Cos(doubleArray[0]) / Math.Sin(doubleArray[0]));

   }
}

}
