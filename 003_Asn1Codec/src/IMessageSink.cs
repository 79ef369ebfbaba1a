/*
 * Declares forwarding calls for entity, doctype, comment and EvdeFen text, plus a report of a
 * coded message.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IMessageSink
    {
        void ForwardEntity(string text);
        void ForwardDoctype(string text);
        void ReportMessage(int code, string message);
        void ForwardComment(string text);
        void ForwardEvdeFen(string text);
    }
}
