#pragma warning disable 1718
namespace Ciphers { 
using System;

internal sealed class EndOfSequenceException:Exception {
   internal EndOfSequenceException():base("No more elements.") {
   }
   internal static Exception GetRootCause<T0>(T0 exception,short check1,int check2) where T0:Exception {
      Exception cause=exception.GetBaseException();
      return cause;
   }
}
}
