/*
 * Extends IOptionSink and IBaseSink with headers, text, transfer progress, name-value pairs,
 * triples and named counts.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IPackWriter : IOptionSink, IBaseSink
    {
        void OnHeaders(string name, string value, string[] values);
        void OnText(string text);
        void OnTransfer(long position, int percent);
        void OnPair(string name, string value);
        void OnTriple(string name, string value, string type);
        void OnCount(string name, int count);
    }
}
