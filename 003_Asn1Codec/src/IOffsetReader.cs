/*
 * Declares one callback that reports a written count as a long.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IOffsetReader
    {
        void ReportWritten(long count);
    }
}
