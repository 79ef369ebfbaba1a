/*
 * Declares callbacks for a byte range with a name, type and encoding, signed data with a validity
 * flag, logs with a code, errors and text.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IPayloadWriter
    {
        void OnPayload(byte[] data, string name, string type, string encoding, int offset, int count);
        void OnSigned(byte[] data, string name, string type, string encoding, bool isValid);
        void OnLog(string source, int level, string message, int code);
        void OnError(int code, string message);
        void OnText(string text);
    }
}
