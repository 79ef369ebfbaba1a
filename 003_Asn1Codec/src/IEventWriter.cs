/*
 * Declares a short event call that takes a code and a message, and a detailed one that adds a
 * level, a source and an error flag.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IEventWriter
    {
        void WriteEvent(int code, string message);
        void WriteDetailedEvent(int code, string message, int level, string source, bool isError);
    }
}
