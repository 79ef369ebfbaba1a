/*
 * Declares callbacks for errors and for indexed items that carry a name, a value and a size.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IChunkSource
    {
        void OnError(int code, string message);
        void OnItem(int index, string name, string value, int size);
    }
}
