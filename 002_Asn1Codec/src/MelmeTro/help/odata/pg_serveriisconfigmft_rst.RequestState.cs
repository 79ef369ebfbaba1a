using System.Collections;
using System.Web;

namespace MelmeTro.help.odata
{
    internal sealed partial class pg_serveriisconfigmft_rst
    {
        /// <summary>
        /// Holds a request and a list of items. Both are null after construction until a caller
        /// sets them.
        /// </summary>
        internal sealed class RequestState {
            internal HttpRequest request;
            internal ArrayList items;
            internal RequestState() {
            }
        }
    }
}
