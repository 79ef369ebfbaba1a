using System.Data.Common;
using System.Web;

namespace Ciphers
{
	sealed partial class ContentWrapper
	{
    internal static HttpContext GetCurrentContext(short unusedA, char unusedB)
    {
      return HttpContext.Current;
    }
	}
}
