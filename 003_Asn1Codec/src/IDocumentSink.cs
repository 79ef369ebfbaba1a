/*
 * Extends IFileSink with the callbacks of a session: log, error, status, warning and reply
 * messages, begin and end markers, connection details, listed items, prompts, verification,
 * counts, message summaries, transfers and results.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IDocumentSink : IFileSink
    {
        void OnLog(string source, int level, string message);
        void OnError(int code, string message);
        void OnStatus(int code, string message);
        void OnBegin();
        void OnWarning(int code, string message);
        void OnReply(int code, string message);
        void OnConnection(string name, string value, string type, string path, int port, string host, string user, string password, string remotePath, string options);
        void OnItem(string name, string value, string type, int size, string extra);
        void OnPrompt(string name, string value, bool[] cancel);
        /// <summary>
        /// The handler can write into accept, and the caller reads that answer back after the call
        /// returns; the cancel arrays in OnPrompt, OnMessageInfo and OnTransfer work the same way.
        /// </summary>
        void OnVerify(string name, string value, string type, string extra, bool[] accept);
        void OnEnd();
        void OnCount(int count);
        void OnMessageInfo(int id, string from, string to, string subject, string date, string[] headers, string body, long size, bool[] cancel);
        void OnTransfer(int id, string name, string path, long position, int percent, byte[] data, bool[] cancel);
        void OnResult(int code, string name, string value, bool success);
    }
}
