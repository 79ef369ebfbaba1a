/*
 * Base class for the SQL functions. Format merges two argument arrays into one list, converts it
 * to a string array and hands it to the subclass's Evaluate.
 */
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;
using System.Xml.Serialization;

namespace SqlFunctions {
internal abstract class FunctionBase  {
   public string Format(string[] c, string[] e) {
      ExpressionList<string> args = new ExpressionList<string>();
      if (c != null && c.Length > 0) {
         foreach (string s in c) {
            args.Add(s);
         }
      }

      // c may be null, but e is read without a null check and must be non-null. Its values come
      // after those of c, so Evaluate sees c's entries first.
      if (e.Length > 0) {
         foreach (string s in e) {
            args.Add(s);
         }
      }

      string[] myArgs = new string[0];
      myArgs = args.ToTypedArray(typeof(string));
      return Evaluate(myArgs);
   }

   public abstract string Evaluate(string[] arg);

}

}
