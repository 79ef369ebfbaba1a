/*
 * Extends IFileSink with log, header, field, attribute, error and status callbacks, listing
 * entries and details, and id-tagged begin, progress and end. It also covers a prompt with a
 * cancel array.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordBuilder : IFileSink
    {
        void OnLog(string source, int level, string message);
        void OnHeader(string name, string value);
        void OnField(string name, string value, string type);
        void OnAttribute(string element, string name, string value);
        void OnEntry(string name, string path, string type, string time, string permissions, long size);
        /// <summary>
        /// Unlike OnEntry, OnDetail carries the size as a long, plus separate owner, group and link
        /// strings.
        /// </summary>
        void OnDetail(string name, long size, string type, string time, string owner, string group, string permissions, string link, string path);
        void OnError(int code, string message);
        void OnBegin(int id);
        void OnProgress(int id, long position, int percent, string text);
        void OnEnd(int id);
        void OnStatus(int code, string message);
        void OnPrompt(string text, bool[] cancel);
    }
}
