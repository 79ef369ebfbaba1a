/*
 * Implements ASCII. Evaluate returns the numeric code of the first character of the first argument
 * as text, or "0" when there is no argument or it is null or empty.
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
internal class AsciiFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
   }

   public override string Evaluate(string[] arg) {
      if (arg.Length < 1 || arg[0] == null || arg[0].Length == 0)
         return "" + 0;
      else {
         // Only the first UTF-16 code unit is read and further arguments are ignored. For "Abc"
         // the result is "65", and codes above 127 are returned as they are.
         char c = arg[0][0];
         return "" + (int)c;
      }
   }
}

}
