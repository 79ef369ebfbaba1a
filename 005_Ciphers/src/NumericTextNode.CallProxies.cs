using System;

namespace Ciphers {
    internal sealed partial class NumericTextNode {
  internal static void ApplyDetails<T0, T1>(T0 exception, T1 details, int keyA, char keyB) where T0 : MelmeTro.MIRORELException where T1 : class
  {
   exception.SetDetails((string)(object)details);
  }
    }
}
