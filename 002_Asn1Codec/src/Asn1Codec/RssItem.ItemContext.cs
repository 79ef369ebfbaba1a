namespace Asn1Codec
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class RssItem
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct ItemContext
        {
            internal bool IsEnabled;
            internal MelmeTro.MIRORELTemplatePanel.Arg[] Args;
            internal EventHandler<MelmeTro.MIRORELItemEventArgs> Handler;
        }
    }
}
