using System.Web;

namespace MelmeTro
{
    public class MIRORELHttpModule : IHttpModule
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
