/*
 * Declares one setter that takes a name, an int code and a value.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IKeyedWriter
    {
        void SetKeyInfo(string name, int code, string value);
    }
}
