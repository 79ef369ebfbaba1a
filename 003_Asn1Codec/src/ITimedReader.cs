/*
 * Declares callbacks for errors and for progress given as a long position and an int percent.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ITimedReader
    {
        void OnError(int code, string message);
        void OnProgress(long position, int percent);
    }
}
