/*
 * Declares callbacks for an object with four strings, name-value pairs, errors, text, and a
 * start-end range with a name and a value.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IEntryWriter
    {
        void OnObject(object item, string name, string value, string type, string extra);
        void OnPair(string name, string value);
        void OnError(int code, string message);
        void OnText(string text);
        void OnRange(int start, int end, string name, string value);
    }
}
