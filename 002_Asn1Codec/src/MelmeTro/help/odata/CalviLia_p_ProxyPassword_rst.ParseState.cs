namespace MelmeTro.help.odata {
    partial class CalviLia_p_ProxyPassword_rst {
/// <summary>
/// Per-run state holder. It is not read or written anywhere in this page's Exec.
/// </summary>
internal sealed class ParseState {
internal Asn1Codec.EntryList Reader;
internal Asn1Codec.EntryList Writer;
internal int Position;
internal byte[] Buffer;
internal bool IsReady;
internal bool IsDone;
internal Asn1Codec.IReportSink Owner;
}
    }
}
