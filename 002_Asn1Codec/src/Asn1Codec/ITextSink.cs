namespace Asn1Codec {
    /// <summary>
    /// Shares WriteText, WriteRaw and OnErrorReported with IPathSink. One public method in a class
    /// serves both unless it is implemented explicitly.
    /// </summary>
    public interface ITextSink {
        void WriteText(string p0);
        void WriteLine(string p0);
        void OnErrorReported(int p0, string p1);
        void WriteRaw(string p0);
        void WriteQuoted(string p0);
    }
}
