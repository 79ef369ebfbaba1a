/*
 * Extends IGroupBase with error, log, status and warning callbacks, and named begin, data and end.
 * It also covers keys and text, and verify and sign checks that each take an accept array the
 * handler can write into.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IGroupWriter : IGroupBase
    {
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnStatus(int code, string message);
        void OnWarning(int code, string message);
        void OnBegin(string name);
        void OnData(string name, byte[] data);
        void OnVerify(string name, string value, byte[] data, bool[] accept);
        void OnEnd(string name);
        void OnSign(string name, string value, byte[] data, bool[] accept);
        void OnKey(string name, string value, byte[] data);
        void OnText(string text);
    }
}
