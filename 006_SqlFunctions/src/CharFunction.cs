/*
 * Implements CHAR. Evaluate turns one integer argument from 0 to 255 into the matching character,
 * and returns null for anything outside that range or not an integer.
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
internal class CharFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      if (arg.Length != 1) {
         throw new NamedException("CHAR", ErrorMessages2.Format("You must set one parameter.", new object[0]));
      }
      // A null argument yields a one-character string holding the NUL character, not null.
      if (arg[0] == null) {
         return "" + '\0';
      }
      int ival = -1;
      // Parse failures are swallowed and leave ival at -1, so text like "abc" falls through to the
      // null result.
      try {
         ival = int.Parse(arg[0]);
      } catch (Exception) { }
      // Example: "65" returns "A", and "256" returns null.
      if (ival >= 0 && ival <= 255) {
         return "" + (char)ival;
      }
      return null;
   }
}

}
