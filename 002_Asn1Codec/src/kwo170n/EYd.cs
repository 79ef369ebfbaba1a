using kwo170n;
using MelmeTro;
using System.Security.Principal;
using System.Data.SqlTypes;

namespace kwo170n 
{
    internal class EYd: EYg
    {
        public EYd() : this((nXu) null) { }

        public EYd(nXu b) : base((nXi) b) {
        }

        public void w(string b)
        {
            this.f(b);
            this.xg();
        }
    }
}
