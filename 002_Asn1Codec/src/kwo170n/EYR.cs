using kwo170n;
using MelmeTro;
using System.Security.Principal;
using System.Data.SqlTypes;

namespace kwo170n
{
    internal partial class EYR : EYE
    {
        public EYR() : this((EYi)null) { }

        public EYR(EYi c) : base((EYC)c) {
        }
        
    }
}
