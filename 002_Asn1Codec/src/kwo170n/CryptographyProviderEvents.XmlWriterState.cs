using System;

namespace kwo170n
{
    internal abstract partial class CryptographyProviderEvents
    {
        /// <summary>
        /// With auto layout the runtime may reorder the fields, so this struct must not be passed
        /// to native code or read by memory offset.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct t {
            
            internal System.String K;
            
            internal System.Boolean x;
            
            internal System.Boolean q;
            
            internal System.Boolean h;
            
            internal System.String m;
            
            internal System.String f;
            
            internal System.String C;
            
            internal System.Boolean S;
            
            internal System.Boolean R;
            
            internal System.Int32 v;
            
            internal System.Int32 O;
            
            internal Asn1Codec.TextBuilder2 L;
            
            internal System.Boolean n;
            
            internal IXmlParseListener p;
            
            internal System.Boolean i;
            
            internal System.Boolean g;
            
            internal System.Boolean B;
            
            internal System.Collections.Generic.Stack<Asn1Codec.XmlName> u;
        }
    }
}
