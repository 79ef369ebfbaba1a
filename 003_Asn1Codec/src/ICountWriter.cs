/*
 * Declares one callback that reports a write position as a long and a percent as an int.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ICountWriter
    {
        void OnWriteProgress(long position, int percent);
    }
}
