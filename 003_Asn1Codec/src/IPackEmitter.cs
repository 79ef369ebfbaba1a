/*
 * Extends IHintSink and IBaseSink with headers that carry extra values, text, and transfer
 * progress.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IPackEmitter : IHintSink, IBaseSink
    {
        void OnHeaders(string name, string value, string[] values);
        void OnText(string text);
        void OnTransfer(long position, int percent);
    }
}
