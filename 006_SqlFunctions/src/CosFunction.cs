/*
 * Implements COS. Evaluate parses its first argument as a double angle in radians and returns
 * Math.Cos of it as text.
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
internal class CosFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      // Only zero arguments are rejected, and extra arguments beyond the first are ignored.
      if (arg.Length < 1)
         throw ErrorMessages2.CreateException("COS", "You must set one parameter.", new object[0]);
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("COS", arg[0]);
      }
      // The result lies in -1..1. For example "0" gives "1", and an infinite parsed value makes
      // Math.Cos return NaN.
      return "" + Math.Cos(doubleArray[0]);
   }
}

}
