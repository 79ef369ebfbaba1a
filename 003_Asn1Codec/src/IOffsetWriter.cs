/*
 * Declares callbacks for errors and for progress given as a position and a percent.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IOffsetWriter
    {
        void OnError(int code, string message);
        void OnProgress(long position, int percent);
    }
}
