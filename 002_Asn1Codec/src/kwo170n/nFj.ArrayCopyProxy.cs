using System;

namespace kwo170n
{
  internal sealed partial class nFj
  {
    internal static void x<T0, T1>(T0 source, int sourceIndex, T1 target, int targetIndex, int count, int key, int check)
    {
      Array.Copy((Array)(object)source, sourceIndex, (Array)(object)target, targetIndex, count);
    }
  }
}
