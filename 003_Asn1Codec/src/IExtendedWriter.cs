/*
 * Extends IKeyedWriter with a coded surrogate-char write, plain messages, and progress with min
 * and max bounds.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IExtendedWriter : IKeyedWriter
    {
        void WriteSurrogateChar(int code, string text);
        void OnMessage(string message);
        void OnProgress(long position, int min, int max, bool[] cancel);
    }
}
