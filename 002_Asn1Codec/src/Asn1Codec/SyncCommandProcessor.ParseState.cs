using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    public partial class SyncCommandProcessor
    {
        internal sealed class ParseState
        {
            internal string Text;

            internal string Name;

            internal string Value;

            internal ObjectStack2 Formatter;

            internal IConnectionHost Context;

            internal bool IsOpen;

            internal ParseState()
            {
            }
        }
    }
}
