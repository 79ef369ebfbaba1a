/*
 * Declares callbacks for errors, named marks with a value and an int position, and name-value
 * pairs.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IMarkReader
    {
        void OnError(int code, string message);
        void OnMark(string name, string value, int position);
        void OnPair(string name, string value);
    }
}
