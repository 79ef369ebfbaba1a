/*
 * Implements ATN2. Evaluate requires exactly two arguments, parses each as a non-negative double
 * and returns Math.Atan2 of the first and second values as text.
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
internal class Atan2Function  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      if (arg.Length != 2)
         throw ErrorMessages2.CreateException("ATN2", "Two parameters are required.", new object[0]);
      // One buffer serves both parses, so the first result is copied into x before the second
      // parse overwrites it.
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("ATN2", arg[0]);
      }
      // Negative inputs are rejected through ThrowPositiveRequired, while zero is accepted.
      if (doubleArray[0] < 0) {
         NumericHelper.ThrowPositiveRequired("ATN2", arg[0]);
      }

      double x = doubleArray[0];
      if (!NumericHelper.TryParseDouble(arg[1], doubleArray)) {
         NumericHelper.ThrowCastNumber("ATN2", arg[1]);
      }
      if (doubleArray[0] < 0) {
         NumericHelper.ThrowPositiveRequired("ATN2", arg[1]);
      }

      double y = doubleArray[0];
      // The first argument goes into Math.Atan2's first parameter and the second into its second.
      // Because both are non-negative, the result lies between 0 and pi/2. Example: "1","1" gives
      // about 0.7854.
      return "" + Math.Atan2(x, y);
   }
}

}
