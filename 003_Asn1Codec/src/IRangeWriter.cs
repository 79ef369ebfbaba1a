/*
 * Declares callbacks for indexed entries with a cancel array, and for named progress with a
 * position and a percent.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRangeWriter
    {
        void OnEntry(string name, int index, int count, string value, bool[] cancel);
        void OnProgress(string name, long position, int percent);
    }
}
