using System.Text;
using System.Threading;

namespace Ciphers {
  internal sealed partial class FeedFetchState2
  {
    internal static SynchronizationContext GetSyncContext(char b, char e)
    {
      return SynchronizationContext.Current;
    }

    internal static string GetEncodingName<T0>(T0 encoding, int e, int g) where T0 : Encoding
    {
      return encoding.WebName;
    }

    internal static int ComputeHash<T0>(T0 value, int e, char g)
    {
      return ((object)value).GetHashCode();
    }
  }
}
