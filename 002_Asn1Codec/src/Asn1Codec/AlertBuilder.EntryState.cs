namespace Asn1Codec
{
    internal sealed partial class AlertBuilder
    {
        /// <summary>The state of an ODataEntry: which source it reads (f: the JSON tree Q, else the Atom node), its raw text N, base path P and request context J.</summary>
        internal sealed class EntryState
        {
            internal bool f;
            internal PathNode Q;
            internal string N;
            internal string P;
            internal string J;
        }
    }
}
