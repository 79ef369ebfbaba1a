/*
 * Declares one callback that reports a read position as a long and a percent as an int.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ICountReader
    {
        void OnReadProgress(long position, int percent);
    }
}
