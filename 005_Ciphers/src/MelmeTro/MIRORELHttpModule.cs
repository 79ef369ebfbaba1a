/*
 * An IHttpModule whose Init subscribes to no events, so it adds no request handling.
 */
using System.Web;

namespace MelmeTro
{
    public partial class MIRORELHttpModule : IHttpModule
    {
        public MIRORELHttpModule()
        {
        }

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
        }
    }
}
