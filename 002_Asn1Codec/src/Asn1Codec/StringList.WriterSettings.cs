using System.Text;

namespace Asn1Codec
{
    public partial class StringList
    {
        /// <summary>Output state of the JSON stream writer.</summary>
        internal struct WriterSettings
        {
            internal string J;
            internal StringBuilder d;
            internal string w;
            internal bool k;
            internal bool b;
            internal bool L;
            internal bool S;
            internal string I;
            internal StreamAdapter Q;
            internal StreamAdapter o;
            internal IFooterSink c;
        }
    }
}
