/*
 * Declares a name-value setter and a call that writes one indexed field described by nine strings.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IFieldWriter
    {
        void SetField(string name, string value);
        void WriteFields(int index, string name, string value, string type, string encoding, string disposition, string fileName, string contentType, string headers, string extra);
    }
}
