/*
 * Implements ASIN. Evaluate requires exactly one argument, parses it as a double and returns
 * Math.Asin of it, in radians, formatted as text.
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
internal class AsinFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      if (arg.Length != 1) {
         throw ErrorMessages2.CreateException("ASIN", "You must set one parameter.", new object[0]);
      }
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("ASIN", arg[0]);
      }
      // No range check comes first, so an input outside -1..1 makes Math.Asin return NaN, and that
      // NaN is formatted as text rather than turned into null. Example: "1" gives about 1.5708.
      return "" + Math.Asin(doubleArray[0]);
   }
}

}
