/*
 * Implements CHARINDEX on top of a shared IndexOfFormatter. Evaluate checks that two or three
 * arguments were given and reorders them so that the text to search comes first, followed by the
 * text to find and the optional start position.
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
internal class CharIndexFunction  : FunctionBase, RssFormatterBase {
   public string Info() {
      return "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
   }
   /// <summary>
   /// A single static formatter instance is shared by every CharIndexFunction.
   /// </summary>
   private static IndexOfFormatter indexOf = new IndexOfFormatter();

   public override string Evaluate(string[] arg) {
      // Both count errors are named after this instance's type name.
      if (arg.Length < 2) {
         throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set at least two parameters.", new object[0]);
      }

      if (arg.Length > 3) {
         throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You can set at most three parameters.", new object[0]);
      }
      // SQL order is find, search, start. The formatter receives the searched text as its first
      // argument and the remaining values as an array, so arg[1] and arg[0] swap places.
      if (arg.Length == 2) {
         return (indexOf.Evaluate(arg[1], new string[] { arg[0] }));

      } else {
         return (indexOf.Evaluate(arg[1], new string[] { arg[0], arg[2] }));
      }
   }
}

}
