namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Adds header and transfer callbacks to ITimeSink.
    /// </summary>
    internal interface IFrameWriter : ITimeSink, IBaseSink
    {
        void OnHeaders(string name, string value, string[] values);
        void OnText(string text);
        /// <summary>
        /// percent gives completion.
        /// </summary>
        void OnTransfer(long position, int percent);
    }
}
