/*
 * Data error that passes an empty code to MIRORELException. Its message is either given directly
 * or taken from a wrapped exception, which is kept as the inner exception.
 */
using System;
using MelmeTro;

namespace Ciphers
{
   internal class DataException : MIRORELException
   {
      public DataException(string message) : base("", message)
      {
      }

      public DataException(Exception ex) : base("", Cipher64Algorithm.GetExceptionMessage(ex, 'ȯ', 635), ex)
      {
      }

      internal sealed class ErrorInfo
      {
         internal int Code;

         internal int Position;

         internal char Symbol;
      }
   }
}
