/*
 * Declares a check of whether a FileSource matches a pattern string.
 */
namespace Asn1Codec
{
    using System.Dynamic;
    using System.Runtime.CompilerServices;

    internal interface IMatcher
    {
        bool IsMatch(FileSource source, string pattern);
    }
}
