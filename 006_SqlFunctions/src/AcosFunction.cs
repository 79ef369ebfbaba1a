/*
 * Implements ACOS. Evaluate requires exactly one argument, parses it as a float and returns the
 * arc cosine in radians as text, or null when the value lies outside the cosine range.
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
internal class AcosFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {

      if (arg.Length != 1)
         throw ErrorMessages2.CreateException("ACOS", "You must set one parameter.", new object[0]);
      // Parsing is done as float, not double, so the input is rounded to single precision before
      // Math.Acos widens it again.
      float[] floatArray = new float[1];
      if (!NumericHelper.TryParseFloat(arg[0], floatArray)) {
         NumericHelper.ThrowCastFloat("ACOS", arg[0]);
      }

      // Values outside -1..1 return null instead of reaching Math.Acos. For example "1.5" gives
      // null, while "1" gives "0".
      if (floatArray[0] < -1 || floatArray[0] > 1) {
         return null;
      }

      return "" + Math.Acos(floatArray[0]);
   }
}

}
