/*
 * Extends IFileSink with the same twelve callbacks as IRecordEditor and IRecordSink, in another
 * order. These are errors, logs, status, warnings, notices, headers, coded messages, prompts,
 * directory-style entries, and id-tagged begin, data and end.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordEmitter : IFileSink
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
        void OnEnd(int id);
        void OnNotice(string source, int level, string message);
        void OnData(int id, long position, int percent, byte[] data);
    }
}
