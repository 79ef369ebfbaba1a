/*
 * Extends IFileSink with the same twelve callbacks as IRecordEmitter, in its own order: errors,
 * logs, status, warnings, notices, headers, coded messages, a prompt with a cancel array,
 * directory-style entries, and id-tagged begin, data and end.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordSink : IFileSink
    {
        void OnError(int code, string message);
        void OnLog(string source, int level, string message);
        void OnStatus(int code, string message);
        void OnBegin(int id);
        void OnWarning(int code, string message);
        void OnHeader(string name, string value);
        void OnMessage(int code, string name, string value);
        void OnPrompt(string text, bool[] cancel);
        void OnEntry(string name, string path, string size, string time, string permissions, bool isDirectory);
        void OnNotice(string source, int level, string message);
        void OnEnd(int id);
        void OnData(int id, long position, int percent, byte[] data);
    }
}
