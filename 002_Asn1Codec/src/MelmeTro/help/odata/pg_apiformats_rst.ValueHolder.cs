namespace MelmeTro.help.odata
{
    partial class pg_apiformats_rst
    {
        /// <summary>The listener of Asn1Codec.SyslogForwarder.</summary>
        internal struct ValueHolder
        {
            internal Asn1Codec.EventSinkBase2 Value;
        }
    }
}
