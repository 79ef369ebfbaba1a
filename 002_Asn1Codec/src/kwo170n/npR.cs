/*
 * Q runs a switch-based state loop whose later transitions come from shared lookup tables, setting
 * its result either to b or to the pointer read from address b; nested W only holds fields.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace kwo170n {
  internal class npR {
    public const int T = 1;
    public const int q = 512;
    public const int x = 4;

    internal static nint Q(nint b, int c, char e) {
      nint result = default(nint);
      int sum = 0;
      int counter = 0;
      byte[] stateBytes = ETd.gW.DI;
      char[] stateChars = nBY.o;
      byte[] jumpBytes = Mj.Du;
      char[] jumpChars = nnu.DF;
      int state = 6;
      while (true) {
        switch (state) {
          case 0:
            state = sum % 2 != 0 ? jumpChars[437] - 64730 : 5;
            break;
          case 1:
          case 7:
            result = Marshal.ReadIntPtr(b);
            state = 10;
            break;
          case 2:
          case 3:
            result = b;
            state = stateChars[284] - 18378;
            break;
          case 4:
            state = 11;
            break;
          case 5:
            // Only state 5 leaves the loop.
            return result;
          case 6:
            counter = 0;
            state = 11;
            break;
          case 9:
          case 10:
            ++counter;
            sum = e * e;
            sum = e + sum;
            state = jumpBytes[172];
            break;
          case 11:
            // On the first pass counter is 0. So c=10 and e=7 give 10^7=13 and 13-13=0, and a
            // pointer is read at b; c=20 gives 20^7=19, so result is b itself.
            state = ((c ^ e) - 13 ^ counter) == 0 ? 1 : 2;
            break;
          default:
            state = stateBytes[61] - 15;
            break;
        }
      }
    }

    internal sealed class W
    {
      internal RYu d;
      internal string y;
      internal StreamWrapperBase A;
      internal bool der;
      internal int k;
      internal char t;
    }
  }
}
