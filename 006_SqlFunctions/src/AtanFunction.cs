/*
 * Implements ATAN. Evaluate requires exactly one argument, parses it as a double and returns its
 * arc tangent in radians as text.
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
internal class AtanFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      if (arg.Length != 1)
         throw ErrorMessages2.CreateException("ATAN", "You must set one parameter.", new object[0]);
      double[] doubleArray = new double[1];
      if (!NumericHelper.TryParseDouble(arg[0], doubleArray)) {
         NumericHelper.ThrowCastNumber("ATAN", arg[0]);
      }
      // Any finite input is valid, and the result then lies strictly between -pi/2 and pi/2. For
      // example "1" gives about 0.7854, and an unparseable argument reaches ThrowCastNumber first.
      return "" + Math.Atan(doubleArray[0]);
   }
}

}
