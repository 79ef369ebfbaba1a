/*
 * Declares callbacks for errors, indexed entries with a name and a size, and index counts with a
 * name.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IIndexWriter
    {
        void OnError(int code, string message);
        void OnEntry(int index, string name, int size);
        void OnIndex(int index, int count, string name);
    }
}
