using System.Security.Cryptography;
using System.Windows.Forms;
using MelmeTro;

namespace Asn1Codec
{
  public partial class CacheEntry4
  {
      private int timeoutSeconds;
      private unauth_rst.TickHolder created = new unauth_rst.TickHolder();
      public CacheEntry4(int seconds)
      {
          this.created.Ticks = Clock.GetTicks();
          timeoutSeconds = seconds;
      }
      /// <summary>
      /// A timeout of -1 means the entry never expires. Otherwise the elapsed clock ticks are
      /// compared with seconds * 1000, e.g. 30 seconds gives a threshold of 30000.
      /// </summary>
      public bool IsExpired()
      {
          if (timeoutSeconds == -1)
          {
              return false;
          }
          long elapsed = Clock.GetTicks() - created.Ticks;
          return elapsed > timeoutSeconds * 1000;
      }
      /// <summary>
      /// Same test as IsExpired but with a caller-supplied timeout; -1 again means never.
      /// </summary>
      public bool IsExpiredAfter(int seconds)
      {
          if (seconds == -1)
          {
              return false;
          }
          long elapsed = Clock.GetTicks() - created.Ticks;
          return elapsed > seconds * 1000;
      }

      internal static int TransformBlocks<T0>(T0 algorithm, byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, char key, int seed) where T0 : HashAlgorithm
      {
          return algorithm.TransformBlock(input, inputOffset, inputCount, output, outputOffset);
      }
      internal static bool WaitAllHandles(System.Threading.WaitHandle[] handles, int seed, char key)
      {
          return System.Threading.WaitHandle.WaitAll(handles);
      }
      internal static void SetPasswordChar<T0>(T0 textBox, char passwordChar, short seed, char key) where T0 : TextBox
      {
          textBox.PasswordChar = passwordChar;
      }
  }
}
