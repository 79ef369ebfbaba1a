/*
 * Implements CONCAT. Evaluate joins all of its arguments, in order, with an empty separator
 * through Utilities.JoinStrings and returns the combined string.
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
internal class ConcatFunction  : FunctionBase, RssFormatterBase {

   public string Info() {
      return "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
   }
   public override string Evaluate(string[] arg) {
      // No argument count is checked here, so a single argument or none is passed straight to
      // JoinStrings. For "ab", "cd", "e" the result is "abcde".
      return Utilities.JoinStrings("", arg);
   }
}

}
